// LandscapeTest, opened from the Dev screen: LandscapeView turns the screen to landscape until Back.
using Tree.Dev;
using UnityEngine;

namespace Host.Scenes
{
    public static class LandscapeTest
    {
        public static void Build()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
            ViewBuilder.Fill(new GameObject("LandscapeView").AddComponent<LandscapeView>());
        }
    }
}
