/*
 * Unlimited-lives product. On Start it shows its duration, Minutes times 60 seconds, in the child
 * label at Counter/Text; Acquire extends or starts the unlimited period.
 */
using MeldeFen.TK2DEasyBinding.MonoView;
using System;
using State;
using Assets.Scripts.Utils;
using TMPro;

namespace View.M3.DLS
{
    public abstract class DLSUnlimitedLives : DLSProduct
    {
        public abstract int Minutes { get; }

        private void Start()
        {
            transform.Find("Counter/Text").GetComponent<TextMeshPro>().text = TimeFormat.Format(Minutes*60);
        }

        public override void Acquire()
        {
            var state = StateHolder.Instance;
            var save = state.Save;

            // An active period is extended from its stored end; otherwise a new one starts from
            // now. Each grant adds Minutes + 1, so a 60-minute grant with 10 minutes left leaves
            // 71.
            save.unlimitedLivesTillDate = save.UnlimitedLivesSecondsLeft() > 0 ? save.unlimitedLivesTillDate.AddMinutes(Minutes + 1) : DateTime.UtcNow.AddMinutes(Minutes + 1);
            
            state.SaveGame();
        }
    }
}
