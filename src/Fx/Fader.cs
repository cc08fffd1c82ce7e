using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fx
{
    /// <summary>
    /// Covers the screen, runs a change behind the cover and uncovers it again, on the game clock.
    /// It lives across scene loads. A new fade takes over from one still running, whose callback is
    /// then dropped.
    /// </summary>
    public class Fader : MonoBehaviour
    {
        private const float FadeTime = 0.3f;

        private static Fader _instance;

        /// <summary>
        /// 0 when the screen is clear, 1 when it is covered.
        /// </summary>
        private float _cover;

        private int _fade;

        public static Fader Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("Fader").AddComponent<Fader>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        public void LoadScene(string sceneName)
        {
            LoadScene(sceneName, null);
        }

        /// <summary>
        /// onLoaded runs behind the cover once the load has been asked for.
        /// </summary>
        public void LoadScene(string sceneName, Action onLoaded)
        {
            FadeIn(() =>
            {
                SceneManager.LoadScene(sceneName);
                if (onLoaded != null)
                {
                    onLoaded();
                }
                FadeOut();
            });
        }

        /// <summary>
        /// Covers the screen, then calls onCovered.
        /// </summary>
        public void FadeIn(Action onCovered)
        {
            StartCoroutine(Fade(1f, FadeTime, onCovered));
        }

        public void FadeOut()
        {
            StartCoroutine(Fade(0f, FadeTime, null));
        }

        /// <summary>
        /// Covers in the first half of duration, calls atMiddle and uncovers in the second half.
        /// </summary>
        public void FadeInOut(Action atMiddle, float duration)
        {
            StartCoroutine(Fade(1f, duration / 2, () =>
            {
                atMiddle();
                StartCoroutine(Fade(0f, duration / 2, null));
            }));
        }

        private IEnumerator Fade(float to, float duration, Action onDone)
        {
            var fade = ++_fade;
            var from = _cover;
            for (var time = 0f; time < duration; time += Time.deltaTime)
            {
                _cover = Mathf.Lerp(from, to, time / duration);
                yield return null;
                if (fade != _fade)
                {
                    yield break;
                }
            }
            _cover = to;
            if (onDone != null)
            {
                onDone();
            }
        }
    }
}
