// Dev, the developer screen reached from the settings' DevTestButton: DevView adds its buttons in Start.
using Assets.Scripts.View;
using Tree.Dev;
using UnityEngine;

namespace Host.Scenes
{
    public static class Dev
    {
        public static void Build()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();

            // One button a tool: a clickable text (DevButton.UIItem and TextMesh on the row itself).
            Driver.RegisterPrefab("DevButton", root =>
            {
                var button = root.AddComponent<DevButton>();
                button.UIItem = root.AddComponent<tk2dUIItem>();
                button.TextMesh = root.AddComponent<tk2dTextMesh>();
            });
            var view = new GameObject("DevView").AddComponent<DevView>();
            ViewBuilder.Fill(view);
            view.GetComponentInChildren<DevButtons>().Prefab = Driver.Prefab("DevButton").GetComponent<DevButton>();
            ViewBuilder.View<MessageViewHandler>(typeof(MessageView), false); // "Save is loaded!"
        }
    }
}
