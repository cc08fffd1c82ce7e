/*
 * Plays short pooled tween effects: floating text that pops in, rises and fades, and a burst of
 * coins that scatter around a point and then fly to a target. Each effect spawns its objects from
 * the shared pool on M3Core and builds a DOTween sequence whose kill or completion handler returns
 * them to that pool, so callers only start an effect and never clean up after it.
 */
using UnityEngine;
using DG.Tweening;
using System;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Pool;
using DG.Tweening.Core;
using Gamelogic.Extensions;
using TMPro;

namespace Assets.MeldeFen.Match3 {
  public static class FxUtils {

    /// <summary>
    /// Uses the world origin as the position and the Text prefab of the CellMechanicNode instance,
    /// through the overloads below.
    /// </summary>
    public static void ShowFloatingText(string text) {
      ShowFloatingText(text, Vector3.zero);
    }

    public static void ShowFloatingText(string text, Vector3 initPos) {
      ShowFloatingText(text, initPos, AbstractMechanicNode<CellMechanicNode>.Instance.Text);
    }
    
    public static void ShowFloatingText(string text, Vector3 initPos, Transform prefab) {

      // Returning here spawns nothing, so nothing has to be despawned later.
      if (M3Core.Instance.hideFloadingText) {
        return;
      }

      IPool pool = M3Core.Instance.Pool;
      Transform tr = pool.Spawn(prefab);
      var meshPro = tr.GetComponentInChildren<TextMeshPro>();
      meshPro.text = text;
      tr.position = initPos;
      float endY = initPos.y;


      // Timeline, about 2.2 s in all: when it starts, the text is set to local z -50, scale 15 and
      // alpha 0. For 0.1 s it grows to scale 18 while fading in, then rises 100 units over 1.5 s,
      // then fades out over 0.6 s.
      Sequence seq = DOTween.Sequence();
      seq.OnStart(() => {
        tr.SetLocalZ(-50);
        meshPro.transform.localScale = new Vector3(15f, 15f, 1);
        meshPro.alpha = 0;
      });
      seq.Append(DOTween.To(() => meshPro.transform.localScale, value => {
        meshPro.transform.localScale = value;
      }, new Vector3(18f, 18f, 1), 0.1f));
      seq.Join(meshPro.DOFade(1, 0.1f));
      seq.Append(tr.DOMoveY(endY + 100, 1.5f));
      seq.Append(meshPro.DOFade(0, 0.6f));
      // The pooled object goes back to the pool when the sequence is killed, so the despawn also
      // happens if the sequence is killed early.
      seq.OnKill(() => {
        pool.Despawn(tr);
      });
    }
    
    /// <summary>
    /// Color is a struct, so it is copied, changed and assigned back; setting the alpha field on
    /// the returned copy would not change the sprite.
    /// </summary>
    public static void SetAlpha(this tk2dBaseSprite sprite, float value) {
      Color c = sprite.color;
      c.a = value;
      sprite.color = c;
    }
    public static void SetAlpha(this SpriteRenderer sprite, float value) {
      Color c = sprite.color;
      c.a = value;
      sprite.color = c;
    }

    public static void CreateRippleFx(Vector3 targetPos) {
    }

    public static void CreateCoins(Transform prefab, Vector3 initPos, Vector3 targetPosition, int amount, bool isSoundOff = false, bool isInShopView = false, Action callback = null, Action innerCallback = null) {

      var timeStep = 100;

      IPool pool = M3Core.Instance.Pool;

      var count = amount;
      // At most 30 coins are spawned, whatever amount is asked for; a negative amount spawns none.
      amount = Mathf.Clamp(amount, 0, 30);

      Vector3 endPos = targetPosition;
      float moveSpeed = 544;

      float z = -90;
      // Both ends of the flight share z = -90, so coins stay on one depth plane while they move.
      initPos.z = z;
      endPos.z = z;
      


      Sequence s = DOTween.Sequence();

      for (int i = 0; i < amount; i++) {

        Transform tr = pool.Spawn(prefab.transform);

        tr.transform.position = initPos;

        // Spreads the coins 100 degrees apart, centred on 0. For amount 3 the offset is 3*100/2 -
        // 100/2 = 100, so the angles are -100, 0 and 100.
        int angle = i * timeStep - (amount * timeStep / 2 - timeStep / 2);

        // Scatter point: 150 units from the start in the angle's direction, plus a random 10 to 40
        // units on each axis, because Random.Range(1, 5) with ints returns 1 to 4.
        Vector3 endPos1 = new Vector3(Mathf.Sin(angle * Mathf.PI / 180) * 150 + 10 * UnityEngine.Random.Range(1, 5),
          Mathf.Cos(angle * Mathf.PI / 180) * 150 + 10 * UnityEngine.Random.Range(1, 5));
        endPos1 += initPos;

        Sequence a = DOTween.Sequence();

        a.Append(tr.DOMove(endPos1, 0.3f).SetEase(Ease.OutSine).OnComplete(() => {
        }));
      
        // The second leg to the target takes 0.9 to 1.2 s, so the coins arrive one after another.
        a.Append(tr.DOMove(new Vector3(endPos.x , endPos.y, endPos.z), 0.8f + 0.1f * UnityEngine.Random.Range(1, 5)).SetEase(Ease.InSine).OnComplete(() => {
        }));
        // Kill and completion can both fire for one coin. Setting tr to null after the first
        // despawn keeps the second handler from despawning it again.
        a.OnKill(() => {
          if (tr != null) {
            pool.Despawn(tr);
            tr = null;
          }
        });
        a.OnComplete(() => {
          if (innerCallback != null) {
            innerCallback();
          }
          if (tr != null) {
            pool.Despawn(tr);
            tr = null;
          }
        });
        // Join starts every coin at once, so the outer sequence ends with the slowest coin, and
        // only then does callback run. innerCallback runs once for each coin.
        s.Join(a);
      }
      s.OnComplete(() => {
      if (callback != null) {
          callback();
        }
      });
    }

  }

}
