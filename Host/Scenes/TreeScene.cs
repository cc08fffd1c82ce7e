// TreeScene, the game's first scene: the title view over the tree. StateHolder makes itself on
// first use.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Grid;
using Assets.Scripts.LevelsView;
using Assets.Scripts.View;
using BLK_2Weather;
using BLK_3Emotions;
using I2.Loc;
using Items.Common;
using State;
using TMPro;
using Tree;
using Tree.Apparel;
using Tree.Code;
using Tree.Code.Tasks;
using Tree.Conversation;
using Tree.Nodes;
using Tree.Nodes.Quests;
using Tree.Profile;
using Tree.Projects;
using Tree.Tasks;
using UnityEngine;
using View;
using View.M3.DLS;

namespace Host.Scenes
{
    public static class TreeScene
    {
        public static void Build()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();

            BuildTree(camera); // the tree: TreeView, its floors and their views

            // The Hopover button is the Play key's object: shown once a level is completed.
            ViewBuilder.View<TitleViewHandler>(typeof(TitleVM), true, same: new[] { ("HopoverPlayButton", "Play") });
            ViewBuilder.View<DiggerBoardViewHandler>(typeof(DiggerBoardView), false); // the digger button's board
            ViewBuilder.View<MessageViewHandler>(typeof(MessageView), false);
            ViewBuilder.View<LoadingViewHandler>(typeof(LoadingView), false); // the cloud-save sign-in's spinner
            HopoverLevelsScene.Emitter(); // the update reward's hint flies from the emitter
            Shop.Add(); // the shop (a shortfall's message opens it) and the special offer
            Game2048.AddLauncher(); // the 2048 button in the title's challenge row, when its rules hold
            Challenges.Register(); // the mountain event's button in the same row, while it runs
        }

        // ---- The tree ----
        // TreeView over the tree's scroll area. TreeController builds the floors of Tree.TreeDescriptors in its content;
        // their rooms load their Good and Bad layers from the room nodes (tree 1's are Resources prefabs named like their
        // classes, the quest nodes too; trees 2-5's come from their packs). Around it: the resident (Blackies[0]), the task list and quest dialog, the fix, clock,
        // floor-cleared and intro popups, and the apparel, profile and project views.
        static void BuildTree(GameObject camera)
        {
            camera.AddComponent<tk2dCamera>(); // the resident's speech bubble keeps inside its screen extents
            var packed = TreeDescriptors.Trees.Skip(1).SelectMany(tree => tree.FLOORS).SelectMany(DLC.NodeTypes); // trees 2-5's rooms
            foreach (var type in typeof(TreeView).Assembly.GetTypes().Where(IsNode).Except(packed))
                Driver.RegisterPrefab(type.Name, go => Node(go, type));
            DLC.RegisterPacks(Node);

            var view = new GameObject("TreeView").AddComponent<TreeView>();
            var root = view.transform;

            // The scroll area hangs from the screen's top edge; its background (behind all) takes drags and taps.
            var area = ViewBuilder.Child(root, "TreeArea").AddComponent<tk2dUIPageScrollableArea>();
            area.transform.localPosition = new Vector3(0, Screen.height / 2f, 0);
            area.contentContainer = ViewBuilder.Child(area.transform, "Content");
            var background = ViewBuilder.Child(area.transform, "Background");
            background.transform.localPosition = new Vector3(0, -Screen.height / 2f, 10);
            background.AddComponent<BoxCollider2D>().size = new Vector2(Screen.width, Screen.height);
            area.backgroundUIItem = background.AddComponent<tk2dUIItem>();
            area.VisibleAreaLength = Screen.height;
            view.ScrollableArea = area;
            var trees = view.TreeController = ViewBuilder.Child(root, "TreeController").AddComponent<TreeController>();
            trees.scrollableArea = area;
            trees.MaxVisibleItems = (int)Math.Ceiling(Screen.height / trees.FloorHeight) + 1;
            trees.FloorPrefab = Prefab("Tree/Floor", go =>
            {
                Sprite(ViewBuilder.Child(go.transform, "Trunk"), "Trunk");
                ViewBuilder.Child(go.transform.Find("Trunk"), "Hole");
                go.AddComponent<FloorController>().Shadow = Prefab("Tree/Shadow", s => Sprite(s, "RoomShadow"));
            }).GetComponent<FloorController>();

            // The buttons at the top, the play buttons' panels at the bottom (the intro's finger points at M3's).
            var buttons = view.Buttons = ViewBuilder.Child(root, "Buttons").transform;
            buttons.localPosition = new Vector3(0, 800, -20);
            var center = ViewBuilder.Child(buttons, "Center").transform;
            view.TasksButton = Button(center, "TasksButton");
            ViewBuilder.Child(center, "TasksFingerPos");
            view.tasksButtonNotification = Sprite(ViewBuilder.Child(view.TasksButton.transform, "Notification"), "Notification").transform;
            view.SettingsButton = Button(buttons, "SettingsButton");
            view.Tree2Button = Button(buttons, "Tree2Button");
            view.Tree2Button.gameObject.SetActive(false); // shown once a second tree is ready
            view.Stars = Sprite(ViewBuilder.Child(buttons, "Stars"), "MetaStar").transform;
            view.StarsText = ViewBuilder.Child(view.Stars, "StarsText").AddComponent<tk2dTextMesh>();
            view.M3 = ViewBuilder.Child(root, "M3").transform;
            view.M3.localPosition = new Vector3(0, -800, -20);
            ViewBuilder.Child(view.M3, "DownFingerPos");
            view.Hopover = ViewBuilder.Child(root, "Hopover").transform;
            view.DownFinger = Prefab("Tree/DownFinger", go =>
            {
                go.AddComponent<TutorialFingerController>();
                Sprite(ViewBuilder.Child(go.transform, "Sprite"), "Finger");
            }).transform;

            const ApparelPriceCurrency coins = ApparelPriceCurrency.Coins, hints = ApparelPriceCurrency.Hints, stars = ApparelPriceCurrency.MetaStars;
            view.Apparels = Looks("Apparels", ("Scarf", 1, 0, coins), ("Bow", 2, 30, coins), ("Cap", 3, 3, hints), ("Crown", 4, 5, stars),
                ("Tie", 5, 60, coins), ("Flower", 6, 5, hints), ("Cape", 8, 8, stars), ("Hat", 10, 100, coins));
            view.Glasses = Looks("Glasses", ("RoundGlasses", 1, 0, coins), ("SunGlasses", 3, 20, coins), ("StarGlasses", 6, 4, stars));
            view.ApparelTypes = new[] { "Outfits", "Glasses" }.Select(n => Prefab("Tree/ApparelTypes/" + n, go => Sprite(go, n))).ToArray();
            view.Blackies = new List<BlackieInTreeController> { Blackie(root) };

            view.TasksView = Popup<TreeTasksView>(root, tasks =>
            {
                tasks.TasksView = ViewBuilder.Child(tasks.transform, "Tasks").AddComponent<TasksView>();
                tasks.TasksView.Layout = ItemsLayout.Vertical;
                tasks.TasksView.Spacing = 300;
                tasks.TasksView.Prefab = TaskRow();
                tasks.DialogBox = Popup<DialogBoxView>(root, dialog =>
                {
                    dialog.TextMesh = ViewBuilder.Child(dialog.transform, "Text").AddComponent<TextMeshPro>();
                    dialog.TextMesh.gameObject.AddComponent<MyTeleType>();
                    dialog.Sprite = Sprite(ViewBuilder.Child(dialog.transform, "Portrait"), "PortraitFrame");
                    dialog.Sprite.gameObject.AddComponent<MeshRenderer>();
                    Sends(ViewBuilder.Child(dialog.transform, "Next"), dialog.gameObject, nameof(DialogBoxView.Next));
                });
            });
            view.FixView = Popup<FixView>(root);
            view.ClockView = Popup<ClockView>(root);
            view.FloorClearedView = Popup<FloorClearedView>(root, cleared =>
            {
                cleared.Chest = Button(cleared.transform, "Chest");
                Sprite(ViewBuilder.Child(cleared.Chest.transform, "Bg"), "ChestGlow");
                cleared.Prizes = new List<DLSProduct> { Prize<DLSCoins50>(), Prize<DLSHints1>(), Prize<DLSHints2>() };
                cleared.BigPrize = Prize<DLSCoins100>();
                cleared.Text = ViewBuilder.Child(cleared.transform, "Text").AddComponent<TextMeshPro>();
                cleared.Text.gameObject.AddComponent<Localize>();
            });
            view.IntroView = Popup<IntroView>(root, intro =>
            {
                intro.Pages = Enumerable.Range(1, 3).Select(i => Sprite(ViewBuilder.Child(intro.transform, "Page" + i), "Intro" + i).gameObject).ToArray();
                foreach (var page in intro.Pages) page.SetActive(false);
                Sends(ViewBuilder.Child(intro.transform, "Next"), intro.gameObject, nameof(IntroView.Next));
            });
            view.ApparelsTypeView = Popup<ApparelsTypeView>(root, v => v.controller = Pager(v, Page<ApparelTypeItems>("ApparelTypes",
                Prefab("Tree/ApparelTypeItem", go =>
                {
                    var item = go.AddComponent<ApparelTypeItem>();
                    Sends(go, go, "Click");
                    ViewBuilder.Fill(item);
                }).GetComponent<ApparelTypeItem>())));
            view.ApparelsView = Popup<ApparelsView>(root, v => v.controller = Pager(v, Page<ApparelItems>("Apparels",
                Prefab("Tree/ApparelItem", go =>
                {
                    var item = go.AddComponent<ApparelItem>();
                    item.uiItem = go.AddComponent<tk2dUIItem>();
                    ViewBuilder.Child(ViewBuilder.Child(go.transform, "Lock").transform, "LockText");
                    ViewBuilder.Child(ViewBuilder.Child(go.transform, "Price").transform, "PriceText");
                    ViewBuilder.Child(go.transform.Find("Price"), "PriceIcon");
                    ViewBuilder.Fill(item, new[] { ("lockObject", "Lock"), ("lockText", "Lock/LockText"), ("priceObject", "Price"),
                        ("priceText", "Price/PriceText"), ("priceIconRoot", "Price/PriceIcon") });
                    item.lockObject.SetActive(false);
                    item.priceObject.SetActive(false);
                }).GetComponent<ApparelItem>())));
            view.ProfileView = Popup<ProfileView>(root);
            view.ProjectsView = Popup<ProjectsView>(root, v =>
            {
                v.projectObject = new ProjectObject { name = "Birdhouse", blackiesRequired = 1, durationHours = 1, rewardCoins = 20 };
                v.controller = Pager(v, Page<ProjectItems>("Projects", Prefab("Tree/ProjectItem", go =>
                {
                    var item = go.AddComponent<ProjectItem>();
                    item.uiItem = go.AddComponent<tk2dUIItem>();
                    ViewBuilder.Fill(item);
                    item.lockObject.SetActive(false);
                }).GetComponent<ProjectItem>()));
            });
            view.ProjectView = Popup<ProjectView>(root);
            ViewBuilder.Fill(view); // Confetti, NewBlackieSound
        }

        // The room and quest nodes, and the weather (a tree node too): each a component named like its class.
        static bool IsNode(Type type)
        {
            for (var b = type.IsAbstract ? null : type.BaseType; b != null; b = b.BaseType)
                if (b.IsGenericType && (b.GetGenericTypeDefinition() == typeof(AbstractTreeNode<>)
                    || b.GetGenericTypeDefinition() == typeof(AbstractQuestMechanicNode<>))) return true;
            return false;
        }

        // A room node holds its layer (Prefab); a quest node the objects its quests show (Prefabs); the weather its rain.
        public static void Node(GameObject go, Type type)
        {
            var node = go.AddComponent(type);
            if (node is AbstractQuestNode quest)
                quest.Prefabs = QuestObjects(type);
            else if (type.Name.EndsWith("GoodMechanicNode") || type.Name.EndsWith("BadMechanicNode"))
                type.GetField("Prefab").SetValue(node, RoomLayer(type.Name).transform);
            else
            {
                ViewBuilder.Fill((MonoBehaviour)node);
                if (node is WeatherNode weather)
                {
                    weather.rainProbability = 0.3f;
                    weather.rainFx.SetActive(false);
                }
            }
        }

        // A layer of a room: under "Objects", its pieces numbered from 1 to the floor's size in the index, each a sprite
        // named "<n>_Good" or "<n>_Bad" (the names RoomHanlder keys them by), in rows of five.
        static GameObject RoomLayer(string node)
        {
            var kind = node.Contains("GoodMechanicNode") ? "Good" : "Bad";
            var floor = node.Replace(kind + "MechanicNode", "");
            return Prefab("Tree/Rooms/" + node, go =>
            {
                var objects = ViewBuilder.Child(go.transform, "Objects").transform;
                int size = StateHolder.Instance.Index.GetFloorSizeByKey(floor);
                for (int n = 1; n <= size; n++)
                    Sprite(ViewBuilder.Child(objects, n + "_" + kind), n + "_" + kind).transform.localPosition =
                        new Vector3(-400 + (n - 1) % 5 * 200, 150 - (n - 1) / 5 * 200, 0);
            });
        }

        // Every object a quest of the node names: attached to rooms, focused, portraits and focus marks in its dialog,
        // texts and achievements. A sprite each; those with a text (PrefabTexts) get a text mesh for it.
        static List<Transform> QuestObjects(Type node)
        {
            var quests = Quests.AllQuests.Where(q => q.NodeType == node).ToList();
            var names = new HashSet<string>();
            foreach (var quest in quests)
            {
                names.UnionWith(Both(quest.PrefabTexts?.Keys, quest.Achievements?.Keys));
                foreach (var step in quest.Defs)
                {
                    names.UnionWith(Both(step.ObjectsToAttach?.Values, step.ObjectsToFocus?.Values).SelectMany(n => n));
                    foreach (var page in step.Dialog.Select(DialogBoxView.Parse))
                        names.UnionWith(new[] { page.portraitName.TrimEnd('^'), page.focusName });
                }
            }
            names.RemoveWhere(string.IsNullOrEmpty);
            return names.Select(n => Prefab("Tree/QuestObjects/" + node.Name + "/" + n, go =>
            {
                Sprite(go, n);
                if (quests.Any(q => q.PrefabTexts != null && q.PrefabTexts.ContainsKey(n)))
                    ViewBuilder.Child(go.transform, "Text").AddComponent<TextMeshPro>();
            }).transform).ToList();
        }

        static IEnumerable<T> Both<T>(IEnumerable<T> a, IEnumerable<T> b) => (a ?? new T[0]).Concat(b ?? new T[0]);

        // The resident: its body (the button to tap and hold), eyes, speech bubble, sleeping overlay, apparel and glasses
        // roots, the menu that holding opens, its project's state, aura and umbrella.
        static BlackieInTreeController Blackie(Transform parent)
        {
            var go = ViewBuilder.Child(parent, "Blackie");
            var cat = go.AddComponent<CatController>();
            var blackie = go.AddComponent<BlackieInTreeController>();
            var body = Sprite(ViewBuilder.Child(go.transform, "Body"), "Blackie").gameObject;
            body.transform.localPosition = new Vector3(0, 100, 0);
            body.AddComponent<BoxCollider2D>().size = new Vector2(200, 200);
            blackie.UIItem = body.AddComponent<tk2dUIItem>();
            var eyes = Sprite(ViewBuilder.Child(body.transform, "Eyes"), "Eyes").transform;
            cat.Pupils = Sprite(ViewBuilder.Child(eyes, "Pupils"), BlackieInTreeController.pupils);
            cat.puff = ViewBuilder.Child(go.transform, "Puff").AddComponent<ParticleSystem>();
            var emotions = go.AddComponent<EmotionsController>();
            emotions.heart = Prefab("Tree/Heart", h => Sprite(ViewBuilder.Child(h.transform, "Sprite"), "Heart"));
            emotions.puff = Prefab("Tree/Puff", p => p.AddComponent<ParticleSystem>()).GetComponent<ParticleSystem>();
            blackie.MessageGO = Sprite(ViewBuilder.Child(go.transform, "Message"), "Bubble").gameObject;
            blackie.MessageGO.transform.localPosition = new Vector3(0, 320, -1);
            blackie.MessageText = ViewBuilder.Child(blackie.MessageGO.transform, "MessageText").AddComponent<TextMeshPro>();
            blackie.SleepingOverlayGO = Sprite(ViewBuilder.Child(go.transform, "Sleeping"), "Sleeping").gameObject;
            blackie.ApparelButton = Button(go.transform, "ApparelButton");
            blackie.ProfileButton = Button(go.transform, "ProfileButton");
            blackie.ProjectsButton = Button(go.transform, "ProjectsButton");
            blackie.TestButton = Button(go.transform, "TestButton");
            blackie.WorkingState = ViewBuilder.Child(go.transform, "WorkingState");
            blackie.WorkingTime = ViewBuilder.Child(blackie.WorkingState.transform, "WorkingTime").AddComponent<TextMeshPro>();
            var finished = Button(go.transform, "WorkIsFinished");
            finished.gameObject.AddComponent<ProjectIsFinishedController>().blackie = blackie;
            Sends(finished.gameObject, finished.gameObject, "Click");
            blackie.WorkIsFinished = finished.gameObject;
            blackie.Aura = Sprite(ViewBuilder.Child(go.transform, "Aura"), "Aura").gameObject;
            var umbrella = ViewBuilder.Child(go.transform, "Umbrella").AddComponent<UmbrellaController>();
            umbrella.front = Sprite(ViewBuilder.Child(umbrella.transform, "Front"), "Umbrella1", "Umbrella2");
            umbrella.back = Sprite(ViewBuilder.Child(umbrella.transform, "Back"), "Umbrella1_Backside", "Umbrella2_Backside");
            blackie.umbrella = umbrella.gameObject;
            blackie.conversationPrefab = Prefab("Tree/Conversation", c => c.AddComponent<ConversationManager>()).GetComponent<ConversationManager>();
            ViewBuilder.Fill(blackie); // ApparelRoot, GlassesRoot, Woosh
            ViewBuilder.Fill(cat); // its jump sounds
            foreach (var hidden in new[] { blackie.SleepingOverlayGO, blackie.ApparelButton.gameObject, blackie.ProfileButton.gameObject,
                         blackie.ProjectsButton.gameObject, blackie.TestButton.gameObject, blackie.WorkingState, finished.gameObject,
                         blackie.Aura, blackie.umbrella })
                hidden.SetActive(false);
            return blackie;
        }

        // A task row: the button holds the piece's picture (or the invited resident, or the quest's icon), its price and
        // its text.
        static TaskView TaskRow()
        {
            return Prefab("Tree/TaskView", go =>
            {
                var task = go.AddComponent<TaskView>();
                var button = Sprite(ViewBuilder.Child(go.transform, "FixButton"), "TaskButton").transform;
                task.FixButton = button.gameObject.AddComponent<tk2dUIItem>();
                task.FixSprite = ViewBuilder.Child(button, "FixSprite").AddComponent<tk2dSprite>();
                task.FixSprite.gameObject.AddComponent<MeshRenderer>();
                task.PriceTextMesh = ViewBuilder.Child(button, "Price").AddComponent<tk2dTextMesh>();
                task.FixText = ViewBuilder.Child(button, "FixText").AddComponent<tk2dTextMesh>();
                task.LocalizeText = task.FixText.gameObject.AddComponent<Localize>();
                task.QuestIconPrefab = Prefab("Tree/QuestIcon", icon => Sprite(icon, "QuestIcon")).transform;
            }).GetComponent<TaskView>();
        }

        // Outfits or glasses: prefabs named after their picture, each with its level gate and price, then "Nothing" (no
        // picture), unlocked in every new save; outfit 8 is what a resident wears by default.
        static GameObject[] Looks(string kind, params (string name, int level, int price, ApparelPriceCurrency currency)[] looks) =>
            looks.Append<(string name, int level, int price, ApparelPriceCurrency currency)>(("Nothing", 0, 0, ApparelPriceCurrency.Coins)).Select(l => Prefab("Tree/" + kind + "/" + l.name, go =>
            {
                if (l.name != "Nothing") Sprite(go, l.name);
                var data = go.AddComponent<ApparelData>();
                (data.availableOnLevel, data.price, data.currency) = (l.level, l.price, l.currency);
            })).ToArray();

        // A closed popup: its object under parent, built by build, the rest of its fields filled on children.
        static T Popup<T>(Transform parent, Action<T> build = null) where T : MonoBehaviour
        {
            var view = ViewBuilder.Child(parent, typeof(T).Name).AddComponent<T>();
            build?.Invoke(view);
            ViewBuilder.Fill(view);
            view.gameObject.SetActive(false);
            return view;
        }

        // The paged list of a view (NewLevelsViewController, inited when the view opens): a horizontal page scroll area,
        // the previous and next buttons and the page text; the view fills the pages (ICustomItemHandler).
        static NewLevelsViewController Pager(MonoBehaviour view, GameObject page)
        {
            var pager = ViewBuilder.Child(view.transform, "Pages").AddComponent<NewLevelsViewController>();
            pager.initOnStart = false;
            pager.handler = view.gameObject;
            pager.pagePrefab = page;
            var area = pager.scrollableArea = ViewBuilder.Child(pager.transform, "ScrollArea").AddComponent<tk2dUIPageScrollableArea>();
            area.scrollAxes = tk2dUIScrollableArea.Axes.XAxis;
            area.backgroundUIItem = area.gameObject.AddComponent<tk2dUIItem>();
            pager.contentContainer = area.contentContainer = ViewBuilder.Child(area.transform, "Content");
            ViewBuilder.Child(pager.transform, "PrevButton").AddComponent<tk2dUIItem>();
            ViewBuilder.Child(pager.transform, "NextButton").AddComponent<tk2dUIItem>();
            ViewBuilder.Child(pager.transform, "PageText").AddComponent<tk2dTextMesh>();
            return pager;
        }

        // A page of a paged view: its item list ("Items"), four in a row.
        static GameObject Page<TItems>(string name, ItemController item) where TItems : MonoBehaviour
        {
            return Prefab("Tree/Pages/" + name, go =>
            {
                var items = ViewBuilder.Child(go.transform, "Items").AddComponent<TItems>();
                typeof(TItems).GetField("Prefab").SetValue(items, item);
                typeof(TItems).GetField("Alignment").SetValue(items, ItemsAlignment.Center);
                typeof(TItems).GetField("Spacing").SetValue(items, 250f);
            });
        }

        static DLSProduct Prize<T>() where T : DLSProduct =>
            Prefab("Tree/Prizes/" + typeof(T).Name, go => { go.AddComponent<T>(); Sprite(go, typeof(T).Name); }).GetComponent<T>();

        static tk2dUIItem Button(Transform parent, string name)
        {
            var go = Sprite(ViewBuilder.Child(parent, name), name).gameObject;
            go.AddComponent<CircleCollider2D>().radius = 80;
            return go.AddComponent<tk2dUIItem>();
        }

        // What the inspector's message target of a tk2d button does: a click calls the method by name on the target.
        static void Sends(GameObject button, GameObject target, string method)
        {
            if (button.GetComponent<tk2dUIItem>() == null) button.AddComponent<tk2dUIItem>();
            var sends = button.AddComponent<SendOnClick>();
            sends.Target = target;
            sends.Method = method;
        }

        static GameObject Prefab(string path, Action<GameObject> build)
        {
            Driver.RegisterPrefab(path, build);
            return Driver.Prefab(path);
        }

        // The tree's pictures, one collection; a sprite shows the first name given, the others are its other faces.
        static tk2dSpriteCollectionData Sprites => Driver.Prefab("Tree/Sprites")?.GetComponent<tk2dSpriteCollectionData>()
            ?? Prefab("Tree/Sprites", go => go.AddComponent<tk2dSpriteCollectionData>()).GetComponent<tk2dSpriteCollectionData>();

        static tk2dSprite Sprite(GameObject go, params string[] names)
        {
            var sprites = Sprites;
            var missing = names.Where(n => sprites.GetSpriteIdByName(n) < 0).Select(n => new tk2dSpriteDefinition { name = n });
            sprites.spriteDefinitions = sprites.spriteDefinitions.Concat(missing).ToArray();
            var sprite = go.AddComponent<tk2dSprite>();
            sprite.SetSprite(sprites, sprites.GetSpriteIdByName(names[0]));
            return sprite;
        }
    }

    // Stands in for a tk2d button's message target set in the inspector: a click sends the method's name to the target.
    public class SendOnClick : MonoBehaviour
    {
        public GameObject Target;
        public string Method;

        void OnEnable() => GetComponent<tk2dUIItem>().OnClick += Send;
        void OnDisable() => GetComponent<tk2dUIItem>().OnClick -= Send;
        void Send() => Target.SendMessage(Method);
    }
}
