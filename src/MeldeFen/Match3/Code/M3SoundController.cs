/*
 * Plays sound effects through the UI controller at 60% of the requested volume, dropping a repeat
 * of the same clip within 800000 ticks (80 ms) of its last play; PlayPop picks the explosion clip
 * for bombs and the pop clip otherwise.
 */
using System;
using System.Collections.Generic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code {

    public class M3SoundController : MonoBehaviour {
        public AudioSource Source;

        private readonly Dictionary<AudioClip, long> _timers = new Dictionary<AudioClip, long>();

        public void Play(AudioClip audioClip, float volume = 1) {
            var time = DateTime.Now.Ticks;
            // A clip never played leaves lastTime at 0, so its first call always plays.
            _timers.TryGetValue(audioClip, out long lastTime);
            if(time - lastTime < 800000) {
                return;
            }
            M3Core.Instance.UIController.PlayOneShot(audioClip, volume * 0.6f,0);
            _timers[audioClip] = time;
        }

        public void PlayPop(AbstractToken first) {
            if (first.IsBomb) {
                Play(CellMechanicNode.Instance.Explosion);
                return;
            }
            Play(CellMechanicNode.Instance.TokenPopSound);
        }
    }
}
