/*
 * Builds the language picker. Open binds Back, empties the language list and adds one item for
 * each localization language whose name starts with an uppercase letter, using that name as the
 * sprite and the dictionary entry as the label. Clicking an item switches the current language,
 * stores it in the save, writes the save, then closes this view and opens settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using MeldeFen.TK2DEasyBinding.MonoView;
using I2.Loc;
using State;
using View;

namespace View
{
    [BindingValue("PauseView")]
    public class LanguageSelectViewHandler : MyViewHandler<LanguageSelectViewHandler>
    {
        /// <summary>
        /// Maps the language names from LocalizationManager to their display labels. Every language
        /// that passes the filter in Open needs an entry here, because the indexer throws
        /// KeyNotFoundException for a missing key.
        /// </summary>
        private Dictionary<string, string> languageNames = new Dictionary<string, string>
        {
            {"English", "English"},
            {"Russian", "Русский"},
            {"French", "Française"},
            {"German", "Deutsche"},
            {"Italian", "Italiana"},
            {"Ukrainian", "Українська"},
            {"Spanish", "Española"},
            {"Turkish", "Turco"},
            {"Portuguese", "Portuguesa"}
        };
        protected override Expression<Func<object>> propertyExpression {
            get { return () => LanguageSelectView.IsVisible; }
        }

        public override bool OnBackButton()
        {
            Close();
            return true;
        }

        public override int ZOrder { get { return 2; } }

        public override void Open()
        {
            base.Open();
            binding.SetOnClick(() => LanguageSelectView.Back, () => OnBackButton());
            // The list is emptied before items are added, so each Open rebuilds it from scratch.
            binding.Clear(() => LanguageSelectView.Languages);

            // Keeps languages whose names start with a capital letter; for example, "English" is
            // kept and "english" is dropped.
            var langs = LocalizationManager.GetAllLanguages(true).Where(lng => Char.IsUpper(lng[0]));
            
            foreach (string language in langs)
            {
                // The local copy gives each click lambda its own language value.
                var lng = language;
                binding.AddItem(() => LanguageSelectView.Languages, new LanguageItem()
                {
                    Sprite = lng,
                    Text = languageNames[lng],
                    OnClick = () =>
                    {
                        // The language is applied and saved before the view closes, so settings
                        // opens with the new choice in effect.
                        LocalizationManager.CurrentLanguage = lng;
                        save.Language = lng;
                        StateHolder.Instance.SaveGame();
                        Close();
                        SettingsViewHandler.Instance.Open();
                    }
                });
            }
        }
    }
}
