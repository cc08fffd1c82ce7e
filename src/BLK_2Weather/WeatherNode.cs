/*
 * Decides at scene setup whether it rains, and drives the rain's sound and effect. SetWeather
 * checks a remote flag and puzzle progress, then after a three-second delay calls StartRain.
 * StartRain swaps background channel 0 to the rain loop, shows the effect and raises the static
 * RainStartedEvent; StopRain reverses this.
 */
using System;
using DG.Tweening;
using System.Collections.Generic;
using MeldeFen.TK2DEasyBinding.MonoView;
using Tree.Nodes;
using UnityEngine;

namespace BLK_2Weather
{
    public class WeatherNode : AbstractTreeNode<WeatherNode>
    {
        [Range(0,1)]
        public float rainProbability;
        public AudioClip rainLoop;
        public GameObject rainFx;

        private AudioClip _prevClip;
        public static event Action RainStartedEvent;

        private Queue<string> _messages;
        public Queue<string> Messages
        {
            get
            {
                if(_messages == null)
                {
                    _messages = new Queue<string>(new[]
                    {
                        I2.Loc.LocalizationManager.GetTranslation("Tree/love_rain")
                    });
                }
                return _messages;
            }
        }

        public bool IsRaining { get; private set; }

        public void StartRain()
        {
            IsRaining = true;
            // The clip playing before the rain is kept so StopRain can put it back; if no clip was
            // captured, StopRain leaves the channel untouched.
            _prevClip = AudioManager.Instance.GetChannel(0).clip;
            AudioManager.Instance.PlayInBackground(0, rainLoop);
            rainFx.gameObject.SetActive(true);
            OnRainStartedEvent();
        }

        public void StopRain()
        {
            IsRaining = false;
            if (_prevClip != null)
            {
                AudioManager.Instance.PlayInBackground(0, _prevClip);
            }
            rainFx.gameObject.SetActive(false);
        }

        private void OnRainStartedEvent()
        {
            if (RainStartedEvent != null)
            {
                RainStartedEvent();
            }
        }
        public void SetWeather()
        {
            var state = State.StateHolder.Instance;
            var rainEnabled = state.GetConfigBooleanValue(Assets.Scripts.Constants.RemoteKeys.ENABLE_RAIN.ToString());
            print("rain enabled: " + rainEnabled);
            if (!rainEnabled) { return; }
            // Rain is only considered once currentM3Puzzle is 7 or higher.
            if (state.Save.currentM3Puzzle < 7) { return; }
            var rnd = UnityEngine.Random.Range(0f, 1f);
            // The first eligible time forces rnd to 0, so rain starts whenever rainProbability is
            // above 0. The event is saved at once, so this forcing happens only once.
            if (!state.Save.Events.Contains("first_rain"))
            {
                rnd = 0f;
                state.Save.Events.Add("first_rain");
                state.SaveGame();
            }
            print("rain: " + rnd);
            if(rnd < rainProbability)
            {
                DOTween.Sequence().SetDelay(3).AppendCallback(StartRain);
                Analytics.GATracker.Instance.LogEvent("UI", "StartRain", state.Save.GetLevelLabel());
            }
        }
    }
}
