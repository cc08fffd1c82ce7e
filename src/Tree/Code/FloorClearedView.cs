/*
 * Shows the floor-cleared banner with a reward chest and grants one prize when the chest is
 * tapped. Open stores the reward settings, sets the localized text, locks the tree view and runs a
 * tween that punches the text, reveals the chest and grows its background. Tapping the chest picks
 * the big prize or a random one and spawns and acquires it at the chest. Close then unlocks the
 * tree view, may scroll to the active floor for a mascot message, and fades the text before
 * deactivating the object.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions.Algorithms;
using I2.Loc;
using TMPro;
using UnityEngine;
using View.M3.DLS;

namespace Tree.Code
{
    public class FloorClearedView : MonoBehaviour
    {
        public TextMeshPro Text;
        public tk2dUIItem Chest;
        public List<DLSProduct> Prizes;
        public DLSProduct BigPrize;

        private bool _skipNewRoomAvailableMsg;
        public AudioClip HappySound;

        /// <summary>
        /// Set by Open and read by OnClick for getBigPrize; the chest stays hidden until Open's
        /// sequence shows it.
        /// </summary>
        private RewardProps rewardProps;

        private void OnEnable()
        {
            Chest.OnClick += OnClick;
        }

        void OnDisable()
        {
            Chest.OnClick -= OnClick;
        }

        private void OnClick()
        {
            // Unsubscribed at once so a second tap before the object deactivates cannot grant
            // another prize; the later unsubscribe in OnDisable then has nothing to remove.
            Chest.OnClick -= OnClick;
            var prizePrefab = rewardProps.getBigPrize ? BigPrize : Prizes.RandomItem();
            DLSProduct prize = AcquirePrize(prizePrefab, Chest.transform.position);
            prize.transform.FancyFadeUp(2f, 1f);
            Close();
        }

        /// <summary>
        /// Init runs before positioning and Acquire, so the product is set up before it is granted;
        /// the caller gets the live instance back to animate it.
        /// </summary>
        public static DLSProduct AcquirePrize(DLSProduct prizePrefab, Vector3 transformPosition)
        {
            var dLsProduct = Instantiate(prizePrefab);
            dLsProduct.Init();
            dLsProduct.transform.position = transformPosition;
            dLsProduct.Acquire();
            return dLsProduct;
        }

        private void Close()
        {
            // Paired with TreeView.Lock(this) in Open.
            TreeView.Unlock(this);

            if (!_skipNewRoomAvailableMsg)
            {
                TreeView.Instance.ScrollToActiveFloorAndDo(() =>
                {
                    TreeView.Instance.MoveBlackieToActiveRoom();
                    TreeView.Instance.Blackie.Say("well_done");
                }, 6f);
            }

            Chest.gameObject.SetActive(false);
            // The object deactivates only when the fade tween is killed, which normally happens
            // when it completes after 0.45 s.
            Text.DOFade(0f, .45f)
                .OnKill(() => { gameObject.SetActive(false); });
        }

        public void Open(bool skipNewRoomAvailableMsg)
        {
            // No term and no big prize are set, so the default text and a random prize from Prizes
            // are used.
            Open(new FloorClearedView.RewardProps{skipNewRoomAvailableMsg = skipNewRoomAvailableMsg});
        }

        public void Open(RewardProps props)
        {
            rewardProps = props;
            MonoView<AudioManager>.Instance.PlayOneShot(HappySound, .5f);
            _skipNewRoomAvailableMsg = props.skipNewRoomAvailableMsg;

            if (!String.IsNullOrEmpty(props.localizeTerm))
            {
                Text.GetComponent<Localize>().SetTerm(props.localizeTerm);
            }
            else
            {
                Text.GetComponent<Localize>().SetTerm("Tree/floor_cleared");
            }

            // Restores alpha instantly, because an earlier Close left the text faded to zero.
            Text.DOFade(1f, 0f);
            gameObject.SetActive(true);
            var bg = Chest.transform.Find("Bg");
            bg.localScale = Vector3.one * .8f;
            Chest.gameObject.SetActive(false);
            TreeView.Lock(this);

            // The chest appears only after the 1 s punch, then its background grows from 0.8 to
            // 1.5 over another second.
            var seq = DOTween.Sequence();
            seq.Append(Text.transform.DOPunchScale(new Vector3(.3f, 0), 1f));
            seq.AppendCallback(() => { Chest.gameObject.SetActive(true); });
            seq.Append(bg.DOScale(Vector3.one * 1.5f, 1f));
        }

        public class RewardProps
        {
            public bool skipNewRoomAvailableMsg;
            public String localizeTerm;
            public bool getBigPrize;
        }
    }
    
}
