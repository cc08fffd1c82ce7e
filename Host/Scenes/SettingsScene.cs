// SettingsScene, from the tree's settings button: the settings view with its language list, the cloud-save
// loading spinner and the message popup. SettingsViewHandler opens itself in Start.
using Assets.Scripts.View;
using Assets.TK2DEasyBinding.Bindings;
using UnityEngine;
using View;

namespace Host.Scenes
{
    public static class SettingsScene
    {
        public static void Build()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();

            // Platf.OnSettingsOpen_DEV finds "UI/SettingsView/DevTestButton" for developer accounts and hooks it to the Dev
            // scene. GameObject.Find skips inactive objects, so it is active; with no look and no click for anyone else.
            var ui = new GameObject("UI").transform;
            var settings = ViewBuilder.View<SettingsViewHandler>(typeof(SettingsView), true, ui,
                same: new[] { ("AchievmentButton", "AchievmentsButton") });
            ViewBuilder.Child(settings.transform, "DevTestButton").AddComponent<tk2dUIItem>();
            ViewBuilder.Key(settings.transform, "TitleVM.ShareTheGame"); // the settings' share button shares the title's key

            // Its [BindingValue] reads "PauseView", a label only: the view is found by "LanguageSelectView.IsVisible".
            var languages = ViewBuilder.View<LanguageSelectViewHandler>(typeof(LanguageSelectView), false, ui,
                lists: new[] { ("Languages", LanguageItemPrefab()) });
            languages.name = nameof(LanguageSelectView);
            ViewBuilder.View<LoadingViewHandler>(typeof(LoadingView), false);
            ViewBuilder.View<MessageViewHandler>(typeof(MessageView), false);
        }

        // A row of the language list: the clickable root (OnClick) holding its name (Text) and flag (Sprite).
        static GameObject LanguageItemPrefab()
        {
            Driver.RegisterPrefab("LanguageItem", root =>
            {
                root.AddComponent<tk2dUILayout>();
                root.AddComponent<tk2dOnClickBinding>().Path = nameof(LanguageItem.OnClick);
                root.AddComponent<tk2dUIItem>();
                var text = ViewBuilder.Child(root.transform, nameof(LanguageItem.Text));
                text.AddComponent<tk2dBinding>().Path = nameof(LanguageItem.Text);
                text.AddComponent<tk2dTextMesh>();
                var sprite = ViewBuilder.Child(root.transform, nameof(LanguageItem.Sprite));
                sprite.AddComponent<tk2dBinding>().Path = nameof(LanguageItem.Sprite);
                sprite.AddComponent<tk2dSprite>();
            });
            return Driver.Prefab("LanguageItem");
        }
    }
}
