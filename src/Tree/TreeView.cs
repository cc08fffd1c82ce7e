using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Domain;
using Assets.Scripts.View;
using MeldeFen.TK2DEasyBinding;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using I2.Loc;
using Tree.Apparel;
using Tree.Code;
using Tree.Code.Tasks;
using Tree.DLC;
using Tree.Nodes;
using Tree.Profile;
using Tree.Projects;
using Tree.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.Serialization;
using Core;
using Fx;
using Debug = UnityEngine.Debug;

namespace Tree
{
    public class TreeView : Singleton<TreeView>
    {
        public tk2dUIItem TasksButton;
        public tk2dUIItem SettingsButton;
        public tk2dUIItem Tree2Button;
        public Transform tasksButtonNotification;

        public TreeTasksView TasksView;
        public FixView FixView;
        public ClockView ClockView;
        public Code.FloorClearedView FloorClearedView;
        public IntroView IntroView;
        public ApparelsView ApparelsView;
        public ApparelsTypeView ApparelsTypeView;
        public ProfileView ProfileView;
        public ProjectsView ProjectsView;
        public ProjectView ProjectView;
        public ParticleSystem Confetti;
        public List<BlackieInTreeController> Blackies;
        public tk2dUIScrollableArea ScrollableArea;
        public tk2dTextMesh StarsText;
        public TreeController TreeController;
        public Transform Stars;
        public Transform Buttons;
        public Transform M3;
        public Transform Hopover;
        public AudioClip NewBlackieSound;

        public GameObject[] Apparels;
        public GameObject[] Glasses;
        public GameObject[] ApparelTypes;

        public readonly Dictionary<int, RoomHanlder> AllRooms =
            new Dictionary<int, RoomHanlder>();

        public static readonly Dictionary<string, int> RoomKeyToIndexMap =
            new Dictionary<string, int>();

        Core.KeyListener _keyListener;

        public BlackieInTreeController Blackie
        {
            get { return Blackies[0]; }
        }

        public bool QUESTS_ON = false;

        private static HashSet<object> locks = new HashSet<object>();

        public static void Lock(object obj)
        {
            locks.Add(obj);
            Singleton<TreeView>.Instance.ScrollableArea.enabled = false;
        }

        public static void Unlock(object obj)
        {
            locks.Remove(obj);

            if (locks.IsEmpty())
            {
                Singleton<TreeView>.Instance.ScrollableArea.enabled = true;
            }
        }

        void Awake()
        {
            _keyListener = Core.KeyListener.Instance;
        }

        public static AssetBundle questsDLC1Bundle;

        public static IEnumerator GetCachedAssetBundle(string dlcName,
            Action<UnityWebRequest> callback)
        {
            // checking for cached assetbundle:
            var www = UnityWebRequest.GetAssetBundle(WebRequestBehaviour.GetAssetBundleName(dlcName),
                WebRequestBehaviour.GetCurrentAssetBundleHash(dlcName), 0);
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                print(www.error);
            }
            else
            {
                callback?.Invoke(www);
            }
        }

        private void LoadQuestsFromBundle()
        {
            Singleton<TreeView>.Instance.QUESTS_ON = true;
            foreach (var quest in Quests.KnownQuests)
            {
                var assetName = quest + "QuestMechanicNode";
                var go = questsDLC1Bundle.LoadAsset<GameObject>(assetName);
                if (go != null)
                {
                    var mb = GLMonoBehaviour.Instantiate(go);
                    mb.name = "***DLC_" + assetName;
                    print("node is LOADED from bundle: " + assetName);
                }
                else
                {
                    print("node is missing in AssetBundle: " + assetName);
                }
            }

            InitAllQuests();
        }

        private DG.Tweening.Sequence seq;
        public Transform DownFinger;

        private void InitAllQuests()
        {
            foreach (var floor in RoomHanlder.CurrentTree.FLOORS)
            {
                var i = RoomKeyToIndexMap[floor];
                GetByIndex(i).InitQuests();
            }
        }

        public void UpdateMetaStarsView()
        {
            StarsText.text = AbstractLazySingleton<State.StateHolder>.Instance.Save.MetaStars.ToString();
        }

        void Update()
        {
            if (Application.isEditor && Input.GetKeyDown(KeyCode.Space))
            {
                Settings.FixFloor(RoomHanlder.ActiveFloor);
                Fader.Instance.FadeIn(() =>
                {
                    SceneManager.LoadScene("TreeScene");
                    DOTween.KillAll();
                    Fader.Instance.FadeOut();
                });
            }
        }

        void OnEnable()
        {
            TasksButton.OnClick += ShowTasks;
            _keyListener.EscapeButtonEvent += OnEscape;
            TreeController.InitializedEvent += OnTreeInitialized;
            SettingsButton.OnClick += OpenSettings;
            Tree2Button.OnClick += ChangeTreeWithFade;
        }

        void ChangeTreeWithFade()
        {
            Fader.Instance.FadeIn(() =>
            {
                ChangeTree();
                DOTween.KillAll();
                Fader.Instance.FadeOut();
            });
        }

        public static void ChangeTree()
        {
            print("-----------------> CHANGE TREE ( " + TreeController.TreesReadyCount + ")");
            AbstractLazySingleton<State.StateHolder>.Instance.Save.CurrentTree =
                (AbstractLazySingleton<State.StateHolder>.Instance.Save.CurrentTree + 1) % TreeController.TreesReadyCount;
            print("-----------------> #" + AbstractLazySingleton<State.StateHolder>.Instance.Save.CurrentTree);
            AbstractLazySingleton<State.StateHolder>.Instance.SaveGame();
            TreeController.FROM_OTHER_TREE = true;
            SceneManager.LoadScene("TreeScene");
        }

        public static void SetTree(int treeIndex, Action onComplete = null)
        {
            AbstractLazySingleton<State.StateHolder>.Instance.Save.CurrentTree = treeIndex;
            AbstractLazySingleton<State.StateHolder>.Instance.SaveGame();
            TreeController.FROM_OTHER_TREE = true;

            DOTween.KillAll();
            var async = SceneManager.LoadSceneAsync("TreeScene");
            async.completed += operation =>
            {
                onComplete?.Invoke();
            };
        }

        void OnDisable()
        {
            TasksButton.OnClick -= ShowTasks;
            _keyListener.EscapeButtonEvent -= OnEscape;
        }

        void OnTreeInitialized()
        {
            if (TreeController.TreesReadyCount > 1)
            {
                Tree2Button.gameObject.SetActive(true);
            }

            if (AbstractLazySingleton<State.StateHolder>.Instance.Save.CurrentTree == 0)
            {
                const string dlc1 = "treequests";
                if (questsDLC1Bundle != null)
                {
                    LoadQuestsFromBundle();
                }
                else if (DLCBehaviour.IsDLCAvailable(dlc1))
                {
                    if (DLCBehaviour.IsVersionCached(dlc1))
                    {
                        StartCoroutine(GetCachedAssetBundle(dlc1, delegate(UnityWebRequest www)
                        {
                            questsDLC1Bundle = DownloadHandlerAssetBundle.GetContent(www);

                            LoadQuestsFromBundle();
                        }));
                    }
                    else // never cached:
                    {
                        print("no cached DLC");
                        if (AbstractLazySingleton<State.StateHolder>.Instance.DevSettings.loadAssetBundlesFromResources)
                        {
                            QUESTS_ON = true;
                            InitAllQuests();
                        } 
                        else
                        {
                            ShowNewDataMessage(dlc1);
                        }
                    }
                }
            }

            UpdateMetaStarsView();
            if (AbstractLazySingleton<State.StateHolder>.Instance.Save.currentM3Puzzle <= 1)
            {
                IntroView.Open();
            }

            ScrollToActiveFloorAndDo(MoveBlackieToActiveRoom, -1);

            Blackie.SayHelloOnStart();
            AddOtherBlackies();
            UpdateTaskNotification();
            AbstractTreeNode<BLK_2Weather.WeatherNode>.Instance.SetWeather();
        }

        public void UpdateTaskNotification()
        {
            TasksView.PopulateTaskList();

            int meta = AbstractLazySingleton<State.StateHolder>.Instance.Save.MetaStars;

            bool showNotification = TasksView.TasksView.Items.Any(task => task.Price <= meta);
            tasksButtonNotification.gameObject.SetActive(showNotification);

            if (showNotification)
            {
                Constants.ShakeScaleBounce(tasksButtonNotification, 1f);
            }
        }

        public static void ShowNewDataMessage(string dlcName, Action action = null)
        {
            Singleton<TreeView>.Instance.StartCoroutine(WebRequestBehaviour.CheckInternetConnection(
                delegate(bool isInternetAvailable)
                {
                    if (isInternetAvailable)
                    {
                        MessageViewHandler.Instance.Close();

                        print("new data: " + dlcName);
                        MessageViewHandler.Instance.Open(new MessageViewParams
                        {
                            Text = LocalizationManager.GetTranslation("new_data_is_available"),
                            Values = new[]
                            {
                                new ButtonValues
                                {
                                    text = "OK",
                                    action = () =>
                                    {
                                        DOTween.KillAll();
                                        DLCBehaviour.DlcToDownload = dlcName;
                                        WebRequestBehaviour.FROM_TREE = true;
                                        WebRequestBehaviour.FROM_TREE_ACTION = action;
                                        Fader.Instance.LoadScene("DLC");
                                    }
                                },
                                new ButtonValues
                                {
                                    text = LocalizationManager.GetTranslation("no")
                                }
                            }
                        });
                    }
                }));
        }

        void OpenSettings()
        {
            if (IsLocked)
            {
                return;
            }
            LoadScene("SettingsScene");
        }

        public static void LoadScene(string sceneName)
        {
            DOTween.KillAll();
            Fader.Instance.LoadScene(sceneName);
        }

        void AddOtherBlackies()
        {
            JsonTreeState json = AbstractLazySingleton<State.StateHolder>.Instance.Save.GetCurrentTreeState();
            for (int i = 1; i < json.Blackies.Count; i++)
                AddByJson(json.Blackies[i]);
        }

        public void MoveBlackieToActiveRoom()
        {
            if (Blackie == null)
            {
                return;
            }
            Blackie.gameObject.SetActive(true);
            Transform transform = Blackie.transform;
            transform.SetParent(ActiveRoomHanlder.transform);
            transform.SetLocalXYZ(0, -220, -5);

            BlackieInTreeJson blkJson = AbstractLazySingleton<State.StateHolder>.Instance.Save.GetCurrentTreeState().Blackies[0];
            transform.GetComponent<BlackieInTreeController>().LoadArgs(blkJson);
        }

        public void AddByJson(BlackieInTreeJson json, bool showFx = false,
            BlackieInTreeController newBlkArg = null)
        {
            var i = RoomKeyToIndexMap[json.RoomKey];

            var newBlk = newBlkArg == null ? Instantiate(Blackie) : newBlkArg;
            if (newBlkArg == null)
            {
                Blackies.Add(newBlk);
            }
            newBlk.gameObject.SetActive(true);
            newBlk.transform.SetParent(GetByIndex(i).transform);
            newBlk.transform.SetLocalXYZ(UnityEngine.Random.Range(-100, 100), -220, -5);
            newBlk.Cat.ResetPupils(Vector3.back * 0.05f);
            if (newBlkArg == null)
            {
                newBlk.LoadArgs(json);
            }

            if (showFx)
            {
                //show new blackie fx
                newBlk.Say(new BlackieInTreeController.BlackieIntent()
                {
                    sheetName = "Greetings",
                    msg = "hello"
                });

                newBlk.Puff();
                AbstractLazySingleton<AudioManager>.Instance.PlayOneShot(NewBlackieSound, 1f);
            }
            else if (newBlkArg == null)
            {
                newBlk.SetSleeping(UnityEngine.Random.Range(0f, 1f) > 0.5f);
            }
        }

        void OnEscape(List<object> obj)
        {
            obj.Add(this);

            if (!Application.isEditor)
            {
                Process proc = Process.GetCurrentProcess();
                if (!proc.HasExited)
                {
                    proc.Kill();
                }
                else
                {
                    Application.Quit();
                }
            }
        }

        void ShowTasks()
        {
            if (IsLocked)
            {
                return;
            }
            DOTween.Kill("TutorialAnimation");
            TasksView.Open();
        }

        public static bool IsLocked
        {
            get { return !locks.IsEmpty(); }
        }

        public void ScrollToActiveFloorAndDo(Action callback = null, float speed = 6f)
        {
            var i = RoomHanlder.GetActiveIndex();
            ScrollToFloorAndDo(i, callback, speed);
        }

        public void ScrollToFloorAndDo(int targetIndex, Action callback = null, float speed = 6f)
        {
            float initValue = TreeController.scrollableArea.Value;
            float end = TreeController.GetOffset(targetIndex);
            float dis = Mathf.Abs(end - initValue);
            end = Mathf.Clamp01(end);
            if (speed < 0)
            {
                if (TreeController.scrollableArea.Value > end)
                {
                    while (TreeController.scrollableArea.Value > end)
                    {
                        TreeController.scrollableArea.Value -= 0.05f;
                    }
                }
                else if (TreeController.scrollableArea.Value < end)
                {
                    while (TreeController.scrollableArea.Value < end)
                    {
                        TreeController.scrollableArea.Value += 0.05f;
                    }
                }

                callback?.Invoke();
                
                return;
            }
            float time = dis * speed;

            DOTween.To(value => TreeController.scrollableArea.Value = value, initValue, end, time)
                .OnStart(() => Lock(this)).OnKill(() =>
                {
                    Unlock(this);
                    callback?.Invoke();
                });
        }

        public void HideUI()
        {
            if (seq != null)
            {
                seq.Kill(true);
            }

            TasksButton.GetComponent<CircleCollider2D>().enabled = false;
            SettingsButton.GetComponent<CircleCollider2D>().enabled = false;

            seq = Constants.ShowCloseAnimation(new List<AnimationBundle>()
                {
                    new YOffsetAnimationBundle()
                    {
                        Transform = Buttons,
                        Y = 350
                    },
                    new YOffsetAnimationBundle()
                    {
                        Transform = M3,
                        Y = -350
                    },
                    new YOffsetAnimationBundle()
                    {
                        Transform = Hopover,
                        Y = -350
                    }
                },
                () =>
                {
                    Buttons.gameObject.SetActive(false);
                    M3.gameObject.SetActive(false);
                    Hopover.gameObject.SetActive(false);

                    seq = null;
                });
        }

        public void ShowUI()
        {
            if (seq != null)
            {
                seq.Kill(true);
            }

            TasksButton.GetComponent<CircleCollider2D>().enabled = true;
            SettingsButton.GetComponent<CircleCollider2D>().enabled = true;

            seq = Constants.ShowCloseAnimation(new List<AnimationBundle>()
                {
                    new YOffsetAnimationBundle()
                    {
                        Transform = Buttons,
                        Y = 350,
                        IsBackward = true
                    },
                    new YOffsetAnimationBundle()
                    {
                        Transform = M3,
                        Y = -350,
                        IsBackward = true
                    },
                    new YOffsetAnimationBundle()
                    {
                        Transform = Hopover,
                        Y = -350,
                        IsBackward = true
                    }
                },
                () =>
                {
                    seq = null;
                });

            Buttons.gameObject.SetActive(true);
            M3.gameObject.SetActive(true);
            Hopover.gameObject.SetActive(true);
        }

        public RoomHanlder GetByIndex(int index)
        {
            return AllRooms[RoomHanlder.CurrentTree.FLOORS.Length - index];
        }

        public RoomHanlder ActiveRoomHanlder
        {
            get { return AllRooms[RoomHanlder.GetActiveIndex()]; }
        }

        public RoomHanlder GetByIndex(string roomKey)
        {
            return GetByIndex(RoomKeyToIndexMap[roomKey]);
        }
    }

    namespace Code
    {
        public class WebRequestBehaviour : MonoBehaviour
        {
            private UnityWebRequest www;
            private readonly Queue<string> DlcsToDownload = new Queue<string>();
            private readonly List<string> DlcsDownloaded = new List<string>();
            private int DlcsTotal;

            [FormerlySerializedAs("_textMeshPro")]
            [SerializeField] private TMPro.TextMeshPro percentText;
            [SerializeField] private TMPro.TextMeshPro partText;
            public static bool FROM_TREE;
            public static Action FROM_TREE_ACTION;

            private static IEnumerable<string> testUrls = new List<string>
            {
                "http://meldefen.example",
                "https://meldefen.example",
                "http://www.google.com",
                "https://www.google.com"
            };

            private static readonly Dictionary<string, string> PathStarts = new Dictionary<string, string>()
            {
                {"treequests", "https://meldefen.example/blackies/AssetBundles/"},
                {"hopover", "https://meldefen.example/blackies_81/AssetBundles/"},
                {"tree2", "https://meldefen.example/blackies_81/AssetBundles/"},
                {"tree3", "https://meldefen.example/blackies_85/AssetBundles/"},
                {"tree4", "https://meldefen.example/blackies_104/AssetBundles/"},
                {"tree5", "https://meldefen.example/blackies_112/AssetBundles/"}
            };

            public static IEnumerator CheckInternetConnection(Action<bool> action)
            {
                string url = testUrls.First();
                UnityWebRequest www = UnityWebRequest.Get(url);
                yield return www.SendWebRequest();
                if (www.error != null)
                {
                    testUrls = testUrls.RotateRight();
                    print("WWW error: " + www.error);
                    Analytics.GATracker.Instance.LogException("WWW_ERROR_" + www.responseCode + "_" + url + "_message_" + www.error);
                    action(false);
                }
                else
                {
                    print("WWW OK: " + www.responseCode);
                    print("bytes: " + www.downloadedBytes);
                    action(true);
                }
            }

            void Awake()
            {
            }

            public void Run(List<string> dlcs)
            {
                foreach (var dlc in dlcs)
                    DlcsToDownload.Enqueue(dlc);
                DlcsDownloaded.Clear();
                DlcsTotal = DlcsToDownload.Count;
                TestInternetAndRun();
            }

            void TestInternetAndRun()
            {
                StartCoroutine(CheckInternetConnection(isConnected =>
                {
                    if (isConnected)
                    {
                        RunOne();
                    }
                    else
                    {
                        Analytics.GATracker.Instance.LogEvent("UI", "DLC-" + DlcsToDownload.Peek(), "No connection");
                        MessageViewHandler.Instance.Open(new MessageViewParams
                        {
                            Text = LocalizationManager.GetTranslation("no_internet_message"),
                            DoButton2OnClose = true,
                            Values = new[]
                            {
                                new ButtonValues
                                {
                                    text = LocalizationManager.GetTranslation("try_again"),
                                    action = TestInternetAndRun
                                },
                                new ButtonValues
                                {
                                    text = LocalizationManager.GetTranslation("no"),
                                    action = () => Fader.Instance.LoadScene("TreeScene")
                                }
                            }
                        });
                    }
                }));
            }

            private void RunOne()
            {
                StartCoroutine(GetAssetBundle(DlcsToDownload.Peek()));
            }

            public static string GetAssetBundleName(string dlcName)
            {
                var path = string.Empty;
                var start = PathStarts[dlcName];
#if UNITY_IOS
                path = start + "iOS/" + dlcName;
#elif UNITY_ANDROID
                path = start + "Android/" + dlcName;
#else
                path = start + "StandaloneWindows/" + dlcName;
#endif
                if (Application.isEditor)
                {
                    path = start + "StandaloneWindows/" + dlcName;
                }

                return path;
            }

            public static Hash128 GetCurrentAssetBundleHash(string dlcName)
            {
                if (Application.isEditor)
                {
                    return getHash128("AssetBundlesHash/" + dlcName + "-StandaloneWindows");
                }

#if UNITY_IOS
                return getHash128("AssetBundlesHash/" + dlcName + "-iOS");
#elif UNITY_ANDROID
                return getHash128("AssetBundlesHash/" + dlcName + "-Android");
#else
                return getHash128("AssetBundlesHash/" + dlcName + "-StandaloneWindows");
#endif
                return new Hash128();
            }

            private static Hash128 getHash128(string path)
            {
                TextAsset text = (TextAsset) Resources.Load(path, typeof(TextAsset));
                string s = text.text;
                return Hash128.Parse(s);
            }

            IEnumerator GetAssetBundle(string dlcName)
            {
                InitLoadingView();

                www = UnityWebRequest.GetAssetBundle(GetAssetBundleName(dlcName),
                    GetCurrentAssetBundleHash(dlcName), 0);
                yield return www.SendWebRequest();
                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error);
                    Analytics.GATracker.Instance.LogException("WWW_ERROR_" + dlcName + "_message_" + www.error);
                    Analytics.GATracker.Instance.LogEvent("UI", "DLC-" + dlcName, "WWW error");
                    MessageViewHandler.Instance.Open(new MessageViewParams
                    {
                        Text = LocalizationManager.GetTranslation("error_message"),
                        DoButton2OnClose = true,
                        Values = new[]
                        {
                            new ButtonValues
                            {
                                text = LocalizationManager.GetTranslation("try_again"),
                                action = RunOne
                            },
                            new ButtonValues
                            {
                                text = LocalizationManager.GetTranslation("no"),
                                action = () => Fader.Instance.LoadScene("TreeScene")
                            }
                        }
                    });
                }
                else
                {
                    Analytics.GATracker.Instance.LogEvent("UI", "DLC-" + dlcName, "OK", 1);
                    print("AssetBundle downloading: DONE");
                    DlcsDownloaded.Add(DlcsToDownload.Dequeue());
                    if (DlcsToDownload.Count == 0)
                    {
                        HideLoadingView();

                        if (FROM_TREE)
                        {
                            Fader.Instance.LoadScene("TreeScene");
                            FROM_TREE_ACTION?.Invoke();
                        }
                    }
                    else
                    {
                        RunOne();
                    }
                }
            }

            void Update()
            {
                if (www != null)
                {
                    UpdateLoadingView();
                }
            }

            void InitLoadingView()
            {
            }

            void HideLoadingView()
            {
                percentText.gameObject.SetActive(false);
                partText.gameObject.SetActive(false);
            }

            void UpdateLoadingView()
            {
                if (percentText != null)
                {
                    percentText.gameObject.SetActive(true);
                    percentText.text = (www.downloadProgress * 100f).ToString("##.") + "%";
                }

                if (partText != null)
                {
                    partText.gameObject.SetActive(true);
                    partText.text = Mathf.Clamp(DlcsDownloaded.Count + 1, 1, DlcsTotal) + "/" + DlcsTotal;
                }
            }
        }
    }

    namespace Dev
    {
        public class DevButton : Items.Common.ItemController
        {
            public tk2dUIItem UIItem;
            public tk2dTextMesh TextMesh;

            public void Init(string title, Action action)
            {
                TextMesh.text = title;
                UIItem.OnClick += action;
            }
        }

        public class DevButtons : Items.Common.ItemsController<DevButton>
        {
        }
    }
}
