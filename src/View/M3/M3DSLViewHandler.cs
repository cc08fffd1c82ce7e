using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Assets.Scripts;
using Assets.Scripts.Utils;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using DG.Tweening;
using Gamelogic.Extensions;
using State;
using TMPro;
using UnityEngine;
using View.M3.DLS;
using Random = UnityEngine.Random;

namespace View.M3
{
    /// <summary>
    /// The daily lucky box: once every Constants.FreeDLSEveryHour hours, tapping the chest gives a
    /// prize picked at random from List; until then the view shows the time left.
    /// </summary>
    [BindingValue("M3DSLView")]
    public class M3DSLViewHandler : MyViewHandler<M3DSLViewHandler>
    {
        /// <summary>
        /// Prize prefabs; other views (the special offer) also take their products from here.
        /// </summary>
        public List<DLSProduct> List;
        public DLSChest Chest;
        public tk2dUIItem ChestButton;
        public Transform PrizePivot;
        public TextMeshPro TimeText;

        protected override Expression<Func<object>> propertyExpression
        {
            get { return () => M3DSLView.IsVisible; }
        }

        public override int ZOrder
        {
            get { return 3; }
        }

        public override bool OnBackButton()
        {
            Close();
            return true;
        }

        public override void Open()
        {
            base.Open();
            Constants.ShakeScale(1, gameObject.transform);

            // The prize of an earlier opening is removed and the closed chest shown again.
            PrizePivot.DestroyChildren();
            Chest.gameObject.SetActive(true);
            ChestButton.OnClick -= OpenChest;
            ChestButton.OnClick += OpenChest;
            UpdateTimeText();

            SetOnClick(() => M3DSLView.Back, () => OnBackButton());
        }

        void Update()
        {
            if (IsVisible)
            {
                UpdateTimeText();
            }
        }

        private void UpdateTimeText()
        {
            var isWaiting = !save.IsDLSAvailable();
            TimeText.gameObject.SetActive(isWaiting);
            if (isWaiting)
            {
                TimeText.text = TimeFormat.Format(save.SecondsTillDLS());
            }
        }

        /// <summary>
        /// Gives a random prize and starts the next wait from now. While still waiting the chest
        /// only shakes.
        /// </summary>
        private void OpenChest()
        {
            if (!save.IsDLSAvailable())
            {
                Constants.ShakeScale(1, Chest.transform);
                return;
            }
            ChestButton.OnClick -= OpenChest;

            var prefab = List[Random.Range(0, List.Count)];
            var prize = Instantiate(prefab, PrizePivot);
            prize.transform.ResetLocalPosition();
            prize.Init();
            prize.Acquire();

            save.lastDLSDate = DateTime.UtcNow;
            StateHolder.Instance.SaveGame();
            StateHolder.Instance.UpdateLocalNotification();

            Chest.gameObject.SetActive(false);
            Constants.ShakeScale(1, prize.transform);
            Analytics.GATracker.Instance.LogEvent("UI", "DailyLuckyBox", prefab.name, 1);
        }

        public Sequence Close()
        {
            UnbindAll();
            ChestButton.OnClick -= OpenChest;
            return Constants.ShowCloseAnimation(new List<AnimationBundle>
            {
                new FadeInAnimationBundle {Transform = transform},
                new ScaleAnimationBundle {Transform = transform, Scale = .8f}
            }, () =>
            {
                base.Close();
            }, .45f);
        }
    }
}
