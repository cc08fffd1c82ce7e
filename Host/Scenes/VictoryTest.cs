// VictoryTest, the victory view's test scene (TestVictory): its button opens the victory view with a
// behaviour that does nothing, so the view's own ending (the save and the cloud save) runs alone.
using System.Linq;
using Assets.Scripts.View;
using UnityEngine;

namespace Host.Scenes
{
    public static class VictoryTest
    {
        public static void Build()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
            var victory = ViewBuilder.View<VictoryViewHandler>(typeof(VictoryView), false);
            victory.BottomParts = new[] { "BottomLeft/Part", "BottomRight/Part" }.Select(p => M3Scene.Paths(victory.transform, p)[0]).ToArray();
            foreach (var part in victory.BottomParts) part.parent.gameObject.AddComponent<tk2dCameraAnchor>();
            ViewBuilder.View<MessageViewHandler>(typeof(MessageView), false);
            ViewBuilder.View<View.LoadingViewHandler>(typeof(View.LoadingView), false);
            ViewBuilder.Fill(new GameObject("TestVictory").AddComponent<TestVictory>());
        }
    }
}
