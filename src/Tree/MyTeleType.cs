/*
 * Reveals a TextMeshPro text one character at a time. Update compares the text with a cached copy
 * each frame and restarts the reveal coroutine when it changes. TeletypeDone is cleared on each
 * restart and set once every character shows.
 */
using System.Collections;
using UnityEngine;
using TMPro;


namespace Tree
{
    public class MyTeleType : MonoBehaviour
    {
        private TMP_Text m_textMeshPro;

        private string _cachedText = string.Empty;
        private Coroutine _teletypeRoutine;
        private float _seconds = .025f;
        public bool TeletypeDone;

        void Awake ()
        {
            m_textMeshPro = GetComponent<TMP_Text>();
        }


        void Update ()
        {
            // Any change, even mid-reveal, stops the old coroutine and starts over from zero
            // characters.
            if (!_cachedText.Equals(m_textMeshPro.text))
            {
                if (_teletypeRoutine != null) StopCoroutine(_teletypeRoutine);
                _teletypeRoutine = StartCoroutine(RunTeletype());
                _cachedText = m_textMeshPro.text;
                TeletypeDone = false;
            }
        }


        IEnumerator RunTeletype()
        {
            // Forces layout so characterCount reflects the new text.
            m_textMeshPro.ForceMeshUpdate();

            int totalVisibleCharacters = m_textMeshPro.textInfo.characterCount; // Get # of Visible Character in text object
            int counter = 0;
            int visibleCount = 0;

            while (true)
            {
                // counter never exceeds the total, so this equals counter. With 40 characters the
                // reveal takes about 1 s at 0.025 s each; empty text finishes at once.
                visibleCount = counter % (totalVisibleCharacters + 1);

                m_textMeshPro.maxVisibleCharacters = visibleCount; // How many characters should TextMeshPro display?

                if (visibleCount >= totalVisibleCharacters)
                {
                    TeletypeDone = true;
                    break;
                }

                counter += 1;

                yield return new WaitForSeconds(_seconds);
            }
        }

        public void SpeedUp()
        {
        }
    }
}
