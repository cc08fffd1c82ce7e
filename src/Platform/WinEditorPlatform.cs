/*
 * Platform variant whose initialization does nothing. The shop shows its remove-ads note, and the
 * settings view exposes a button that loads the Dev scene.
 */
using Fx;
using Gamelogic.Extensions;
using UnityEngine;
using View;

namespace Platform
{
    public class WinEditorPlatform : AbstractPlatform
    {
        public override void Init()
        {

        }

        public override void UpdateShopView()
        {
            MeldeFen.TK2DEasyBinding.MonoView.AbstractMonoView<Assets.Scripts.View.ShopViewHandler>.Instance.EnableRemoveAdsNote();
        }

        public override void OnSettingsOpen_DEV()
        {
            // The button is found by its full hierarchy path; if the object is renamed or moved,
            // Find returns null and the next line throws.
            GameObject devTestButtonObj = GameObject.Find("UI/SettingsView/DevTestButton");
            devTestButtonObj.gameObject.SetActive(true);
            devTestButtonObj.GetComponent<tk2dUIItem>().OnClick += () => { Fader.Instance.LoadScene("Dev", null); };
        }
    }
}
