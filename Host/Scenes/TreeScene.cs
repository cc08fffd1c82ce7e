// TreeScene, the game's first scene: the title view over the tree (issue 10). StateHolder makes itself on first use.
using Assets.Scripts.View;
using UnityEngine;
using View;

namespace Host.Scenes
{
    public static class TreeScene
    {
        public static void Build()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();

            // The tree (TreeView, TreeController, its floors and their views) comes with issue 17, here.

            // The Hopover button is the Play key's object: shown once a level is completed.
            ViewBuilder.View<TitleViewHandler>(typeof(TitleVM), true, same: new[] { ("HopoverPlayButton", "Play") });
            ViewBuilder.View<MessageViewHandler>(typeof(MessageView), false);
        }
    }
}
