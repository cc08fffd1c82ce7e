/*
 * Exposes an inspector-assigned array of particle systems to other code.
 */
using UnityEngine;

namespace View.M3.ProgressBar
{
    public class ProgressBarController : MonoBehaviour
    {
        public ParticleSystem[] ps;
    }
}
