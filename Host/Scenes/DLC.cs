// DLC, the content packs' download screen, reached from TreeView.ShowNewDataMessage: DLCBehaviour lists the
// known packs and hands the queue to WebRequestBehaviour, which shows the progress and goes back to the tree.
// The packs come from Host/web (built into zip files by Host.csproj); RegisterPacks makes the prefabs they hold.
using System;
using System.Linq;
using Assets.Scripts.View;
using TMPro;
using Tree;
using Tree.DLC;
using Tree.Tasks;
using UnityEngine;

namespace Host.Scenes
{
    public static class DLC
    {
        public static void Build()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();

            // A row of the pack list: the pack's name and whether its current version is cached.
            Driver.RegisterPrefab("DLCItem", root =>
            {
                var item = root.AddComponent<DLCItem>();
                item.Name = ViewBuilder.Child(root.transform, "Name").AddComponent<TextMeshPro>();
                item.Status = ViewBuilder.Child(root.transform, "Status").AddComponent<TextMeshPro>();
            });
            // Items (the list), webRequestBehaviour (its percentText and partText) on children of their field names.
            var dlc = new GameObject("DLC").AddComponent<DLCBehaviour>();
            ViewBuilder.Fill(dlc);
            ViewBuilder.Fill(dlc.webRequestBehaviour);
            dlc.Items.Prefab = Driver.Prefab("DLCItem").GetComponent<DLCItem>();
            ViewBuilder.View<MessageViewHandler>(typeof(MessageView), false); // no connection, download failed
        }

        // What the packs hold, as the asset bundle stand-in finds it ("AssetBundles/<pack>/<entry>"): the room nodes of
        // trees 2 to 5 (AbstractTreeNode) and the quest nodes (TreeView.LoadQuestsFromBundle). The hop-over pack's
        // entries are its scenes, registered as scenes. Called by the scenes that load from the packs.
        public static void RegisterPacks(Action<GameObject, Type> node)
        {
            for (int tree = 1; tree < TreeDescriptors.Trees.Length; tree++)
                foreach (var type in TreeDescriptors.Trees[tree].FLOORS.SelectMany(NodeTypes))
                    Driver.RegisterPrefab("AssetBundles/tree" + (tree + 1) + "/" + type.Name, go => node(go, type));
            foreach (var quest in new[] { NYQuest.NewYearQuest }.Concat(Quests.Pack1))
                Driver.RegisterPrefab("AssetBundles/treequests/" + quest.NodeType.Name, go => node(go, quest.NodeType));
        }

        // A floor's two room nodes, by the name TreeDescriptors gives them: "<floor>GoodMechanicNode", "<floor>BadMechanicNode".
        public static Type[] NodeTypes(string floor) => new[] { "Good", "Bad" }
            .Select(k => typeof(TreeView).Assembly.GetTypes().First(t => t.Name == floor + k + "MechanicNode")).ToArray();
    }
}
