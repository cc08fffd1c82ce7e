/*
 * Animates gained resources: pooled sprites burst into a fan around a start point, fly to a
 * target, fade, and go back to the pool. A floating "+amount" label and one sound play per
 * emission, and an optional callback runs once every sprite's sequence has completed. The binding
 * overload takes both positions from the sprites at "Resources/<name>/Sprite" in the bound item
 * and in the shop view.
 */
using System;
using System.Collections.Generic;
using Assets.TK2DEasyBinding.Bindings;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using Random = UnityEngine.Random;

namespace View.MonoView
{
    public class ResourceEmitterView : AbstractMonoView<ResourceEmitterView>
    {
        public tk2dBaseSprite CoinSprite;
        public tk2dBaseSprite HintSprite;
        public tk2dBaseSprite LifeSprite;
        public tk2dBaseSprite MetaStarSprite;

        public AudioClip GetCoinClip;

        public void EmitResources(tk2dItemBinding b, string resource, int amount, bool isSoundOff = false, Action callback = null)
        {
            // For resource "Coins" both lookups use the path "Resources/Coins/Sprite", and the
            // emission is marked as shop-view.
            EmitResources(b.GameObject.transform.Find("Resources/" + resource + "/Sprite").position,
                Assets.Scripts.View.Attribute.Views.Get<Assets.Scripts.View.ShopViewHandler>().gameObject.transform.Find("Resources/" + resource + "/Sprite").position,
                resource, amount, isSoundOff, true, callback);
        }

        public void EmitResources(Vector3 initPos, Vector3 targetPosition, string resource, int amount, bool isSoundOff = false, bool isInShopView = false, Action callback = null)
        {
            // Only "Coins", "Hints" and "Lives" are mapped; any other name makes the dictionary
            // indexer throw KeyNotFoundException.
            var map = new Dictionary<string, tk2dBaseSprite>
            {
                {"Coins", CoinSprite},
                {"Hints", HintSprite},
                {"Lives", LifeSprite},
            };

            var prefab = map[resource];
            CreateCoins(prefab, initPos, targetPosition, amount, isSoundOff, isInShopView, callback);
        }

        public void CreateCoins(tk2dBaseSprite prefab, Vector3 initPos, Vector3 targetPosition, int amount, bool isSoundOff, bool isInShopView, Action callback)
        {
            const int FLARE_SIZE = 100;
            var _pool = Fx.AbstractHolder<Fx.SharedPool>.Instance.Pool;

            // The unclamped amount is kept for the floating label, so 120 coins shows "+120" while
            // flying at most 30 sprites.
            var actualAmount = amount;
            //Amount can't be bigger than 30
            amount = Mathf.Clamp(amount, 0, 30);

            var flarePos = targetPosition;
            const int RIM = 544;
            const int Z = -90;
            // Start and target are both forced to z = -90; the fan points get the same z because
            // they are offset from initPos.
            initPos.z = Z;
            flarePos.z = Z;


            Sequence seq = DOTween.Sequence();
            if (!isSoundOff) {
                AudioManager.Instance.PlayOneShot(GetCoinClip);
            }
            
            if (actualAmount > 0)
            {
                // Zero or negative amounts show no label and, after clamping, spawn no sprites.
                Assets.Scripts.Constants.ShowFloatingText("+" + actualAmount, initPos);
            }

            for (var i = 0; i < amount; i++)
            {
                //Sprite
                Transform tr = _pool.Spawn(prefab.transform);

                //Position
                tr.transform.position = initPos;
                Assets.Scripts.Constants.DOFadeTransform(tr, 1f, 0f, 0f);

                //Spread the sprites in a fan around the start position
                var angle = i*FLARE_SIZE - (amount*FLARE_SIZE/2 - FLARE_SIZE/2);
                var flarePosElement = new Vector3(
                    Mathf.Sin((angle)*Mathf.PI/180)*150 + 10*Random.Range(1,5),
                    Mathf.Cos((angle)*Mathf.PI/180)*150 + 10*Random.Range(1,5));
                flarePosElement += initPos;

                //Animations
                Sequence seqCell = DOTween.Sequence();
                seqCell.Append(tr.DOMove(flarePosElement, 0.3f).SetEase(Ease.OutCirc).OnComplete(() =>
                {
                }));
                // Flight time is 0.9 to 1.2 s, with an ease that accelerates into the target.
                seqCell.Append(tr.DOMove(new Vector3(flarePos.x, flarePos.y, flarePos.z), 0.8f + 0.1f*UnityEngine.Random.Range(1, 5), false).SetEase(Ease.InCubic)
                    .OnComplete(() =>
                    {
                    }));

                if (isInShopView)
                {
                    seqCell.Join(gameObject.transform.DOMoveX(gameObject.transform.position.x, 0.5f).OnComplete(() =>
                    {
                    }));
                }
                
                seqCell.Append(Assets.Scripts.Constants.DOFadeTransform(tr, 0f, 0.2f, 0f));
                
                // Despawning in both OnKill and OnComplete covers killed and finished sequences;
                // nulling tr keeps a sprite from going back to the pool twice when both fire.
                seqCell.OnKill(() =>
                {
                    if (tr != null)
                    {
                        _pool.Despawn(tr);
                        tr = null;
                    }
                });
                
                seqCell.OnComplete(() =>
                {
                    if (tr != null)
                    {
                        _pool.Despawn(tr);
                        tr = null;
                    }
                });
                seq.Join(seqCell);
            }

            seq.OnComplete(() => { callback?.Invoke(); });
        }
    }
}
