/*
 * Shows a short-lived floating text label built from a prefab, animated with DOTween and destroyed
 * when the animation is killed.
 */
using DG.Tweening;
using DG.Tweening.Core;
using Gamelogic.Extensions;
using TMPro;
using UnityEngine;

namespace _3000Packman
{
    public class Utils3000
    {
        public static void ShowFloatingText(string text, Vector3 initPos, Transform prefab)
        {
            var tr = Object.Instantiate(prefab);
            var meshPro = tr.GetComponentInChildren<TextMeshPro>();
            meshPro.text = text;
            tr.position = initPos;
            float initY = initPos.y;
            var seq = DOTween.Sequence();
            // The starting z, scale and alpha are applied when the sequence starts. Over 2.2
            // seconds the label grows from scale 15 to 18 while fading in for 0.1 seconds, rises
            // 100 units in 1.5 seconds, then fades out in 0.6 seconds.
            seq.OnStart(delegate
            {
                tr.SetLocalZ(-50f);
                meshPro.transform.localScale = new Vector3(15,15,1);
                meshPro.alpha = 0f;
            });
            seq.Append(DOTween.To(() => meshPro.transform.localScale, delegate(Vector3 value)
            {
                meshPro.transform.localScale = value;
            }, new Vector3(18,18,1), 0.1f));
            seq.Join(meshPro.DOFade(1f, 0.1f));
            seq.Append(tr.DOMoveY(initY + 100f, 1.5f, false));
            seq.Append(meshPro.DOFade(0, 0.6f));
            seq.OnKill(delegate
            {
                Object.Destroy(tr.gameObject);
            });
        }
    }
}
