using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace MeldeFen.TK2DEasyBinding.MonoView
{
    /// <summary>
    /// Background music on numbered looping channels and one-shot effects, played by AudioSources
    /// on its own object, which survives scene loads. Music and effects follow EnableMusic and
    /// EnableFx, which the game calls with the save's switches (also on OnSetupComplete).
    /// </summary>
    public class AudioManager : AbstractLazySingleton<AudioManager>
    {
        public static event Action OnSetupComplete;

        private readonly List<AudioSource> _channels = new List<AudioSource>();
        private readonly List<Tween> _fades = new List<Tween>();
        private AudioSource _fx;
        private bool _isMusicEnabled = true;
        private bool _isFxEnabled = true;

        protected override void Setup()
        {
            DontDestroyOnLoad(gameObject);
            _fx = gameObject.AddComponent<AudioSource>();
            if (OnSetupComplete != null)
                OnSetupComplete();
        }

        public void EnableMusic(bool isEnabled)
        {
            _isMusicEnabled = isEnabled;
            foreach (var channel in _channels)
                channel.mute = !isEnabled;
        }

        public void EnableFx(bool isEnabled)
        {
            _isFxEnabled = isEnabled;
            _fx.mute = !isEnabled;
        }

        public void PlayOneShot(AudioClip clip, float volume = 1f)
        {
            if (_isFxEnabled && clip != null)
                _fx.PlayOneShot(clip, volume);
        }

        /// <summary>
        /// Loops clip on the channel; the clip already playing there goes on undisturbed.
        /// </summary>
        public void PlayInBackground(int channel, AudioClip clip)
        {
            var source = GetChannel(channel);
            KillFades();
            source.volume = 1f;
            if (source.clip == clip && source.isPlaying)
                return;
            source.clip = clip;
            source.Play();
        }

        public void StopAllMusic()
        {
            KillFades();
            foreach (var channel in _channels)
                channel.Stop();
        }

        /// <summary>
        /// Fades every channel out over a second, then stops it.
        /// </summary>
        public void SmoothStopAllMusic()
        {
            KillFades();
            foreach (var channel in _channels)
            {
                var source = channel;
                _fades.Add(DOTween.To(() => source.volume, value => source.volume = value, 0f, 1f).OnComplete(source.Stop));
            }
        }

        public AudioSource GetChannel(int channel)
        {
            while (_channels.Count <= channel)
            {
                var source = gameObject.AddComponent<AudioSource>();
                source.loop = true;
                source.mute = !_isMusicEnabled;
                _channels.Add(source);
            }
            return _channels[channel];
        }

        private void KillFades()
        {
            foreach (var fade in _fades)
                fade.Kill();
            _fades.Clear();
        }
    }
}
