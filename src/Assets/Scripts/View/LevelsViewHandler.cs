/*
 * Drives the level-selection screen. Start calls Open, which binds the Back and OpenShop buttons,
 * refreshes the resource counters and sets the page controller to the saved current page before
 * initialising it. Update refreshes the free-hint notification every frame. Other code can call
 * PlaySoundscape and PlayConfetti for effects on this screen.
 */
using System;
using System.Linq.Expressions;
using Assets.Scripts.Domain;
using Assets.Scripts.View.Attribute;
using MeldeFen.TK2DEasyBinding.MonoView;
using Fx;
using Gamelogic.Extensions;
using UnityEngine;

namespace Assets.Scripts.View
{
    [BindingValue("LevelsView")]
    public class LevelsViewHandler : MyViewHandler<LevelsViewHandler>
    {
        public AudioClip[] Soundscapes;
        public ParticleSystem Confetti;
        public Texture2D[] Textures;
        public AudioClip GetCoinClip;
        
        

        /// <summary>
        /// Ties this handler's visibility to the LevelsView.IsVisible binding path.
        /// </summary>
        protected override Expression<Func<object>> propertyExpression {
            get { return () => LevelsView.IsVisible; }
        }

        public override bool OnBackButton()
        {
            // Back leaves for "TreeScene" through the fader instead of closing a view.
            Fader.Instance.LoadScene("TreeScene");
            return true;
        }

        private void Start()
        {
            Open();
        }

        public override void Open()
        {
            base.Open();
            binding.SetOnClick(() => LevelsView.Back, () => OnBackButton());
            binding.SetOnClick(() => LevelsView.OpenShop, () => Views.Get<ShopViewHandler>().Open());
            
            Constants.UpdateResourcesView();
            var vc = gameObject.GetComponent<LevelsViewController>();
            
            // The pages are rebuilt first, then the centre page is taken from the save before
            // Init, so Init starts on the saved page.
            vc.UpdatePages();

            var page = save.GetCurrentPage();
            vc.currentPageCenter = page;
            vc.Init();
        }

        private void Update()
        {
            Constants.UpdateFreeHintNotification();
        }

        public void PlaySoundscape(int number)
        {
            // Numbers past the last clip play nothing; with 3 clips, number 3 is ignored.
            if (number >= Soundscapes.Length) return;
            AudioManager.Instance.PlayInBackground(0, Soundscapes[number]);
        }

        public void PlayConfetti()
        {
            Confetti.gameObject.SetActive(true);
            Confetti.transform.SetZ(-55);
            Confetti.Play();
        }
    }
}
