/*
 * Test scene script. On start it hides the banner, calls the victory view's back handler and
 * saves, and a button then opens the victory view with the do-nothing behaviour; Escape quits.
 */
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Ads;
using Assets.Scripts.View;
using Assets.Scripts.View.VictoryViewBehaviour;
using MeldeFen.TK2DEasyBinding.MonoView;
using UnityEngine;

public class TestVictory : MonoBehaviour
{
    public tk2dUIItem btn;
        
    // Use this for initialization
    void Start () {

        SimpleSingleton<AdMob>.Instance.HideBanner();
        AbstractMonoView<VictoryViewHandler>.Instance.OnBackButton();

        AbstractLazySingleton<State.StateHolder>.Instance.SaveGame();

        
        btn.OnClick+= () => {
            // forceCrown sends PrepareStars down the crown path, so the star animation, which
            // would index stars[3], never runs.
            AbstractMonoView<VictoryViewHandler>.Instance.Open(new VictoryViewArgs {
                amount=3,
                currentStar=3,
                forceCrown = true
            }, new DummyVictoryBehaviour());
        };
    }
		
    // Update is called once per frame
    void Update () {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }
}
