/*
 * A card displays up to four dot markers; Init copies the first four counts it is given and shows
 * each marker only when its count is above zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace _1ROYALBLAST {
    public class Card : MonoBehaviour {
        public List<Transform> dots = new List<Transform>();

        private int[] _dots = new int[4];

        public void Init(int[] ints) {
            for (int i = 0; i < 4; i++) {
                _dots[i] = ints[i];
                dots[i].gameObject.SetActive(_dots[i] > 0);
            }
        }
    }
}
