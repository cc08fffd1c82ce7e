/*
 * Logs each rewarded-video callback with a fixed prefix through Unity's print. Only the finished
 * event acts: it tells the match-3 start view that a video was watched, and the amount and name
 * passed in are ignored.
 */
using Assets.MeldeFen.Common.Utils;

namespace View.RewardedVideo
{
    using UnityEngine;

    public class MyRewardedVideoListener : SimpleSingleton<MyRewardedVideoListener>
    {

        public void onRewardedVideoLoaded()
        {
            Print("onRewardedVideoLoaded");
        }

        public void onRewardedVideoFailedToLoad()
        {
            Print("onRewardedVideoFailedToLoad");
        }

        public void onRewardedVideoShown()
        {
            Print("onRewardedVideoShown");
        }

        /// <summary>
        /// The reward amount and name are not used; the start view decides what the reward is.
        /// </summary>
        public void onRewardedVideoFinished(int amount, string name)
        {
            Print("onRewardedFinished");
            Assets.Scripts.View.Attribute.Views.Get<Assets.Scripts.View.M3StartViewHandler>().OnWatchedVideo();
        }

        public void onRewardedVideoClosed()
        {
            Print("onRewardedVideoClosed");
        }

        private void Print(string text)
        {
            UnityEngine.MonoBehaviour.print("UNITY-Blackies: " + text);
        }
    }
}
