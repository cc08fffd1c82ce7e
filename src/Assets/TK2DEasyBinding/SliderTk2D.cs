using UnityEngine;

namespace MeldeFen.TK2DEasyBinding
{
    /// <summary>
    /// A progress bar: Fill is scaled along x to Progress, from 0 (empty) to 1 (full).
    /// </summary>
    public class SliderTk2D : MonoBehaviour
    {
        public Transform Fill;

        private float _progress;

        public float Progress
        {
            get { return _progress; }
            set
            {
                _progress = Mathf.Clamp01(value);
                if (Fill != null)
                    Fill.localScale = new Vector3(_progress, Fill.localScale.y, Fill.localScale.z);
            }
        }
    }
}
