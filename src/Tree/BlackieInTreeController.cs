/*
 * Drives a cat in the tree scene. A press squeezes the cat. Releasing within 0.6 s makes it jump
 * sideways, and holding longer opens a row of buttons instead. Background taps make the pupils
 * glance toward the tap. Say shows one localized speech bubble at a time through a DOTween
 * sequence and queues later intents; each next intent starts from the kill callback of the
 * previous one. The running tweens (_msgSeq, _alignSeq, _aiSequence and the cat's jump) are
 * stopped together by StopAnyActions. Saved per-cat data comes in through LoadArgs, and the
 * apparel, glasses and project methods edit it and then save the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Analytics;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts;
using Assets.Scripts.Domain;
using Assets.Scripts.Grid;
using Assets.Scripts.Utils;
using Assets.Scripts.View;
using BLK_2Weather;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using I2.Loc;
using Platform;
using State;
using TMPro;
using Tree.Conversation;
using Tree.Nodes;
using Tree.Projects;
using UnityEngine;

namespace Tree {

public class BlackieInTreeController : MonoBehaviour {
    /// <summary>
    /// Indexed by the saved PupilsIndex in LoadArgs.
    /// </summary>
    public static readonly string[] pupils = {"Eyes1Pupils1", "Eyes2Pupils1", "Eyes1Pupils2"};

    /// <summary>
    /// sheetName and msg form the localization key, for example "Tree/hop". An appendSprite below
    /// zero adds no inline sprite. duration is the number of seconds the bubble stays fully
    /// visible. action runs when the bubble appears. A non-empty testText replaces the composed
    /// text verbatim. disableEyes skips the eye motion after the bubble closes.
    /// </summary>
    public class BlackieIntent {
        internal string sheetName = "Tree";
        internal string msg;
        internal int appendSprite = -1;
        public float duration = 2f;
        internal Action action;
        public string testText;
        public float delay;
        public bool disableEyes;
    }

    /// <summary>
    /// Horizontal multiplier for GetNewPosition; Jump sets it from the drag direction.
    /// </summary>
    private float _direction = 1;
    
    /// <summary>
    /// Holds intents that arrive while a bubble is showing; they are drained one per bubble kill.
    /// </summary>
    private readonly Queue<BlackieIntent> _queue = new Queue<BlackieIntent>();

    private CatController _cat;

    private tk2dUIItem _backgroundUIItem;
    private Vector3 _bgDownPos;

    public tk2dUIItem UIItem;

    public TextMeshPro MessageText;
    public GameObject  MessageGO;
    public GameObject  SleepingOverlayGO;
    public AudioClip   Woosh;
    public Transform ApparelRoot;
    public Transform GlassesRoot;
    
    public tk2dUIItem ApparelButton;
    public tk2dUIItem ProfileButton;
    public tk2dUIItem ProjectsButton;
    public tk2dUIItem TestButton;
    
    public ConversationManager conversationPrefab;

    public GameObject WorkingState;
    public TextMeshPro WorkingTime;
    public GameObject WorkIsFinished;
    public GameObject Aura;
    public GameObject umbrella;

    /// <summary>
    /// Fetches CatController lazily and caches it on first use.
    /// </summary>
    public CatController Cat {
        get {
            if (_cat == null) {
                _cat = GetComponent<CatController>();
            }
            return _cat;
        }
    }

    private void Start() {
        // Leaves the bubble visible if Say already started a message before Start ran.
        if (_msgSeq == null) {
            MessageGO.SetActive(false);
        }
    }

    private void OnEnable() {
        UIItem.OnRelease += OnRelease;
        UIItem.OnDown += OnDown;

        ApparelButton.OnClick += OpenApparelsView;
        ProfileButton.OnClick += OpenProfile;
        ProjectsButton.OnClick += OpenProjects;
        TestButton.OnClick += RunTest;
        // The background item is cached so OnDisable can unsubscribe from the same instance.
        _backgroundUIItem = Singleton<TreeView>.Instance.ScrollableArea.backgroundUIItem;
        _backgroundUIItem.OnDown += OnBgDown;
        _backgroundUIItem.OnRelease += OnBgRelease;

        WeatherNode.RainStartedEvent += RainStarted;
        // The rain event may have fired before this object was enabled, so current rain state is
        // applied directly.
        if (AbstractTreeNode<WeatherNode>.Instance.IsRaining) {
            RainStarted();
        }
    }

    private void OnDisable() {
        
        // Each handler is removed so that re-enabling does not attach it twice.
        UIItem.OnRelease -= OnRelease;
        UIItem.OnDown -= OnDown;
        
        ApparelButton.OnClick -= OpenApparelsView;
        ProfileButton.OnClick -= OpenProfile;
        ProjectsButton.OnClick -= OpenProjects;
        TestButton.OnClick -= RunTest;
        _backgroundUIItem.OnDown -= OnBgDown;
        _backgroundUIItem.OnRelease -= OnBgRelease;

        WeatherNode.RainStartedEvent -= RainStarted;
    }

    private void RainStarted() {
        // A sleeping cat ignores rain.
        if (SleepingOverlayGO.activeSelf) {
            return;
        }
        // After a random 2 to 4 s delay, the cat speaks at most one queued weather message and
        // then opens the umbrella.
        DOTween.Sequence().SetDelay(UnityEngine.Random.Range(2f, 4f))
            .AppendCallback((() => {
                if (AbstractTreeNode<WeatherNode>.Instance.Messages.Count > 0) {
                    var message = AbstractTreeNode<WeatherNode>.Instance.Messages.Dequeue();
                    this.Say(new BlackieIntent {
                        testText = message
                    });
                }
                umbrella.gameObject.SetActive(true);
            }));
    }

    private void RunTest() {
        print("hello");
        HideUI();
        StartRain();
        // Moves the last 2048 date back by the full interval so that mode counts as due.
        AbstractLazySingleton<StateHolder>.Instance.Save.last2048Date = DateTime.UtcNow.AddDays(-Constants.Mini2048EveryDays);
        // Unity calls a method named Drop on every component of this GameObject.
        SendMessage("Drop");
    }

    private void StartRain() {
        AbstractTreeNode<WeatherNode>.Instance.StartRain();
    }

    private void ShowAura() {
        Aura.gameObject.SetActive(true);
        // Aura stays on for 15 s.
        DOTween.Sequence()
            .AppendInterval(15)
            .OnComplete(() => {
                Aura.gameObject.SetActive(false);
            });
    }

    private void StartConversation() {
        // A serialize/deserialize round trip gives a separate copy, so changing its RoomKey leaves
        // this cat's data untouched.
        var serialized = FileUtils_M3Core.Serialize<BlackieInTreeJson>(_json);
        var clone = FileUtils_M3Core.Deserialize<BlackieInTreeJson>(serialized);
        clone.RoomKey = TreeDescriptors.Trees[AbstractLazySingleton<StateHolder>.Instance.Save.CurrentTree].GetUpper(clone.RoomKey);
        Singleton<TreeView>.Instance.AddByJson(clone, false, this);
        var conversation = Instantiate(conversationPrefab);
        // Looks up the newly added cat by its new room key and pairs it with this one.
        conversation.Init(this, Singleton<TreeView>.Instance.Blackies.Find(controller => controller._json.RoomKey == clone.RoomKey));
    }

    private void OpenProfile() {
        HideUI();
        Singleton<TreeView>.Instance.ProfileView.Open(this);
    }

    private void OpenProjects() {
        HideUI();
        Singleton<TreeView>.Instance.ProjectsView.Open(this);
    }

    private void OpenApparelsView() {
        HideUI();
        Singleton<TreeView>.Instance.ApparelsTypeView.Open(this);
    }

    private void OnBgDown() {
        _bgDownPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        HideUI();
    }

    private void OnBgRelease() {
        var releasePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Releases more than 50 units from the press point are treated as drags and ignored.
        if (Vector3.Distance(releasePosition, _bgDownPos) > 50) {
            return;
        }
        LookAt(releasePosition, 2.5f);
    }

    /// <summary>
    /// The pupils are placed 14 units from the eye centre in the tap's direction. Example: a tap
    /// straight to the right of the cat gives dir = (-d, 0), atan2 = 180 degrees, angle = 90, so
    /// pupils go to (14, 0).
    /// </summary>
    public void LookAt(Vector3 bgReleasePos, float duration = 2.5f) {
        var priveBgUpPos = bgReleasePos;
        var dir = Cat.transform.position - priveBgUpPos;
        var angle = 270 - Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        var pupilsPos = new Vector3(
            Mathf.Sin(angle*Mathf.PI/180)*14, 
            Mathf.Cos(angle*Mathf.PI/180)*14,
            -0.05f);
        // A new glance replaces any running one. The OnKill callback snaps the pupils back to
        // centre and clears the reference.
        if (Cat.eyesMotionSequence != null) {
            Cat.eyesMotionSequence.Kill();
        }
        Cat.eyesMotionSequence = DOTween.Sequence();
        Cat.eyesMotionSequence.OnKill((() => {
            Cat.eyesMotionSequence = null;
            Cat.Pupils.transform.localPosition = Vector3.back * 0.05f;
        }));
        // The pupils recentre in 0.1 s, move over duration, hold for 3 s, then return over 2 s.
        Cat.eyesMotionSequence.Append(Cat.Pupils.transform.DOLocalMove(Vector3.back * 0.05f, 0.1f));
        Cat.eyesMotionSequence.Append(Cat.Pupils.transform.DOLocalMove(pupilsPos, duration));
        Cat.eyesMotionSequence.AppendInterval(3);
        Cat.eyesMotionSequence.Append(Cat.Pupils.transform.DOLocalMove(Vector3.back * 0.05f, 2));
    }
    
    private void OnDown() {
        HideUI();
        
        SetSleeping(false);
        Cat.Squeeze();
        // A press cancels speech, alignment, the scripted jumps and any jump in progress.
        StopAnyActions();
        _downPosition = GridBuilderUtils.ScreenToWorld(gameObject, Input.mousePosition);
        isSqueezed = true;
    }

    private Vector3 _downPosition;
    private Vector3 _releasePosition;
    private bool isSqueezed;
    private float squeezedSeconds;

    private Sequence _msgSeq;
    private Tween _alignSeq;

    private static bool _didSayHello;
    internal  bool CanSpeak = true;
    internal  bool CanJump  = true;
    internal  bool AllowAnyActions  = true;

    private void Update()
    {
        // While actions are disallowed, Update also stops refreshing the working-state view.
        if (!AllowAnyActions) {
            return;
        }
        UpdateStateView();
        // While the button row is open, hold timing is skipped.
        if (ApparelButton.gameObject.activeSelf)
            return;
        
        if (isSqueezed) {
            HideMessage();
            
            squeezedSeconds += Time.deltaTime;
            // Holding longer than 0.6 s opens the UI. It also clears isSqueezed, so the later
            // release does not jump.
            if (squeezedSeconds > 0.6f) {
                Cat.UnSqueeze();
                isSqueezed = false;
                OpenUI();
                squeezedSeconds = 0;
            }
        } else {
            squeezedSeconds = 0;
        }

    }

    void OpenUI() {
        OpenButton(ApparelButton);
        // Only the apparel button is shown in release builds.
        if (Application.isEditor || Platf.Inst.IsDev) {
            OpenButton(ProfileButton);
            OpenButton(ProjectsButton);
            OpenButton(TestButton);
        }
    }

    public void HideUI() {
        if (ApparelButton.gameObject.activeSelf) {
            ApparelButton.gameObject.SetActive(false);
        }
        ProfileButton.gameObject.SetActive(false);
        ProjectsButton.gameObject.SetActive(false);
        TestButton.gameObject.SetActive(false);
    }

    private void OpenButton(tk2dUIItem btn) {
        btn.gameObject.SetActive(true);
        Constants.ShakeScale(1f, btn.transform);
    }

    public void StopAnyActions() {
        if (_msgSeq != null) {
            _msgSeq.Kill();
        }
        if (_alignSeq != null) {
            _alignSeq.Kill();
        }
        if (_aiSequence != null) {
            _aiSequence.Kill();
        }
        if (Cat.JumpSequence != null) {
            Cat.JumpSequence.Kill();
        }
    }

    private void OnRelease() {
        // Does nothing if Update already converted the hold into opening the UI.
        if (!isSqueezed) return;
        isSqueezed = false;

        _releasePosition = GridBuilderUtils.ScreenToWorld(gameObject, Input.mousePosition);
        // With actions disallowed the direction is zero, so Jump targets the current position.
        Vector3 dir = !AllowAnyActions ? Vector3.zero : (_releasePosition - _downPosition).normalized;
        Jump(dir);
    }

    private Sequence _aiSequence;

    private BlackieInTreeJson _json;

    private void Jump() {
        Jump(Vector3.right);
    }

    private void Jump(Vector3 direction) {
        // A blocked jump only plays the landing sound.
        if (!CanJump || TreeView.IsLocked) {
            Cat.JumpEndSound();
            return;
        }
        
        
        // Presses are disabled for the jump's duration and re-enabled in the landing callback.
        UIItem.enabled = false;
        Cat.Idle();
        
        // The x component of the normalized drag sets the distance, not just the side. A 45 degree
        // drag gives about 0.707, so the cat moves about 141 units.
        _direction = direction.x;
        var pos = GetNewPosition();
        // Targets beyond ±450 flip the jump to a full 200 units the other way. Example: from x =
        // -300, a leftward jump would land at -500, so it goes to -100 instead.
        if (pos.x < -450) {
            _direction = 1;
            pos = GetNewPosition();
        }
        if (pos.x > 450) {
            _direction = -1;
            pos = GetNewPosition();
        }

        // The tree lock is released in the landing callback. While locked, Say drops new messages
        // unless a bubble is already running.
        TreeView.Lock(Cat);
        Cat.JumpStartSound();
        AbstractLazySingleton<AudioManager>.Instance.PlayOneShot(Woosh);
        Cat.TweenVersion( pos, (() => {
            UIItem.enabled = true;
            TreeView.Unlock(Cat);
            Cat.JumpEndSound();
            // Entries have the form "key!sprite". Null entries give a silent landing, and "!14"
            // gives a sprite with no text.
            string msg = SimpleMessages.RandomItem();
            if (string.IsNullOrEmpty(msg)) return;
            string[] splittedString = msg.Split('!');
            this.Say(splittedString[0], splittedString.Length == 0 ? -1 : int.Parse(splittedString[1]));
            Constants.UnlockAchievement("YOUR_ACHIEVEMENT_ID");
        }), 0.25f);
    }

    /// <summary>
    /// Null entries make some jumps silent.
    /// </summary>
    private static readonly string[] SimpleMessages = new[] {"hop!8", "like_to_jump!0", "hope_devs!11", "whoop!1", null, null, null, "!14", "!3", "!7", "!4"};

    public void Say(string msg, int appendSprite = -1) {
        Say(new BlackieIntent {msg = msg, appendSprite = appendSprite});
    }

    public void Say(BlackieIntent intent) {
        if (!CanSpeak) {
            return;
        }
        // A running bubble queues the intent, even while the tree is locked.
        if (_msgSeq != null){
            _queue.Enqueue(intent);
            return;
        }
        if (TreeView.IsLocked) {
            return;
        }
        
        MessageText.alpha = 0;
        // A message with no key gets neither text nor separating space. Example: msg "hop" with
        // sprite 8 gives the translation, a space and "<sprite=8>".
        string translation = string.IsNullOrEmpty(intent.msg) ? string.Empty : LocalizationManager.GetTranslation($"{intent.sheetName}/{intent.msg}");
        string space = string.IsNullOrEmpty(intent.msg) ? string.Empty : " ";
        string sprite = intent.appendSprite < 0 ? string.Empty : $"<sprite={intent.appendSprite}>";
        MessageText.text = translation + space + sprite;
        if (!string.IsNullOrEmpty(intent.testText)) {
            MessageText.text = intent.testText;
        }
        if (intent.action != null) {
            intent.action();
        }
        MessageGO.SetActive(true);
        MessageGO.transform.SetLocalX(0);
        _msgSeq = DOTween.Sequence();

        _msgSeq.Append(MessageText.DOFade(1f, 0.2f));
        _msgSeq.AppendInterval(intent.duration);
        _msgSeq.Append(MessageText.DOFade(0f, 0.2f));
        // DOTween kills auto-killed sequences when they complete, so this runs after a normal
        // fade-out too. That is what chains queued intents.
        _msgSeq.OnKill((() => {
            HideMessage();
            _msgSeq = null;
            if (!intent.disableEyes) {
                Cat.EyesMotion();
            }
            if (_queue.Count > 0) {
                Say(_queue.Dequeue());
            }
        }));
        AlignOnScreen();
    }

    private void HideMessage() {
        MessageGO.SetActive(false);
    }

    private void AlignOnScreen() {
        // Shifts the bubble inward when it is within 200 units of a screen edge. Example: with
        // xMax 500 and x 400, diffRight is 100, so it moves to 300.
        var diffRight = tk2dCamera.Instance.ScreenExtents.xMax - MessageGO.transform.position.x;
        var diffLeft = tk2dCamera.Instance.ScreenExtents.xMin - MessageGO.transform.position.x;
        var padding = 200;
        if (diffRight < padding) {
            _alignSeq = MessageGO.transform.DOMoveX(
                MessageGO.transform.position.x - (padding - diffRight), 1);
        }
        if (diffLeft > -padding) {
            // Example: with xMin -500 and x -400, diffLeft is -100, so the target is -400 - (-200
            // + 100) = -300.
            _alignSeq = MessageGO.transform.DOMoveX(
                MessageGO.transform.position.x - (-padding - diffLeft), 1);
        }
    }

    private Vector3 GetNewPosition() {
        // Offset of 200 world units scaled by _direction.
        var newPosition = transform.position + new Vector3(200, 0) * _direction;
        return newPosition;
    }

    public void SayHelloOnStart() {
        var save = AbstractLazySingleton<StateHolder>.Instance.Save;
        // _didSayHello is static, so the greeting plays once per run across all cats.
        if (save.currentM3Puzzle <= 1 || _didSayHello) {return;}
        if (save.MetaStars > 0 && save.GetCurrentTreeState().FloorStates.IsEmpty()) {
            // This path returns before setting _didSayHello, so the tutorial can show again on
            // later calls.
            ShowRoomFixingTutorial();
            return;
        }
        
        DOTween.Sequence()
            .AppendInterval(1)
            .AppendCallback(delegate {
                Say("welcome_home", 2);
            });
        _didSayHello = true;
        JumpThreeTimes();
    }

    public void Congratulate() {
        string msg = GreetingsMessages.RandomItem();
        string[] splittedString = msg.Split('!');
        // The message format matches SimpleMessages, but the keys are looked up on the Greetings
        // sheet.
        var intent = new BlackieIntent {
            sheetName = "Greetings",
            msg = splittedString[0],
            appendSprite = splittedString.Length == 0 ? -1 : int.Parse(splittedString[1])
        };
        this.Say(intent);
    }

    
    private static readonly string[] GreetingsMessages = {"bravo!11", "bellissimo!0", "excellent!11"};

    /// <summary>
    /// Scripted jumps fire at 6, 13 and 21 s. Killing the sequence, for example from a press,
    /// clears the reference.
    /// </summary>
    void JumpThreeTimes() {
        if (_aiSequence != null) {
            _aiSequence.Kill();
        }
        _aiSequence = DOTween.Sequence();
        _aiSequence.OnKill((() => {
            _aiSequence = null;
        }));
        _aiSequence.AppendInterval(6);
        _aiSequence.AppendCallback(() => {Jump(); });
        _aiSequence.AppendInterval(7);
        _aiSequence.AppendCallback(() => {Jump(); });
        _aiSequence.AppendInterval(8);
        _aiSequence.AppendCallback(() => {Jump(); });
    }

    public void Puff() {
        Cat.puff.Play();
    }

    public void LoadArgs(BlackieInTreeJson json) {
        _json = json;
        // Sets the pupils sprite from the saved index, then rebuilds the clothing.
        Cat.Pupils.SetSprite(pupils[json.PupilsIndex]);
        LoadApparel(json);
    }

    public void ChangeApparel(string apparelName) {
        if (_json != null) {
            _json.ApparelName = apparelName;
            AbstractLazySingleton<StateHolder>.Instance.SaveGame();
            GATracker.Instance.LogEvent("UI", "ChangeApparel", _json.ApparelName);
        }
        LoadApparel(_json);
    }
    
    public void ChangeGlasses(string glassesName) {
        if (_json != null) {
            _json.GlassesName = glassesName;
            AbstractLazySingleton<StateHolder>.Instance.SaveGame();
            GATracker.Instance.LogEvent("UI", "ChangeGlasses", _json.GlassesName);
        }
        LoadApparel(_json);
    }

    public void LoadApparel(BlackieInTreeJson json) {
        // Old clothing is destroyed first so only one apparel item and one glasses item are
        // attached.
        ApparelRoot.DestroyChildren();
        // A saved name takes precedence over the index. Apparel index 0 is mapped to list entry 8.
        if (json.ApparelName != null) {
            var apparels = Singleton<TreeView>.Instance.Apparels;
            var obj = Instantiate(apparels.First(o => o.name.Equals(json.ApparelName)), ApparelRoot);
        } else {
            var i = json.ApparelIndex;
            var obj = Instantiate(Singleton<TreeView>.Instance.Apparels[i == 0 ? 8 : i], ApparelRoot);
        }
        GlassesRoot.DestroyChildren();
        if (json.GlassesName != null) {
            var glasses = Singleton<TreeView>.Instance.Glasses;
            print("glassName: " + json.GlassesName);
            var obj = Instantiate(glasses.First(o => o.name.Equals(json.GlassesName)), GlassesRoot);
        }
    }

    public void SetSleeping(bool isSleeping) {
        SleepingOverlayGO.SetActive(isSleeping);
        ApparelRoot.gameObject.SetActive(!isSleeping);
    }

    public void ShowStartTheGameTutorial() {
        Say("welcome_home", 2);
        // Because the first Say started a bubble, this intent waits in the queue. Its action
        // places the pointing finger when the bubble shows.
        Say(new BlackieIntent {
            msg = "click_the_button",
            action = () => {
                var fingerTr = Instantiate(Singleton<TreeView>.Instance.DownFinger, Singleton<TreeView>.Instance.M3.Find("DownFingerPos"));
                fingerTr.SetLocalXY();
            }
        });
    }

    private void ShowRoomFixingTutorial() {
        DOTween.Sequence().AppendInterval(1)
            .AppendCallback((() => {
                Say("welcome_home", 2);
                Say(new BlackieIntent {
                    msg = "you_can_start_fixing",
                    action = () => {
                        var fingerTr = Instantiate(
                            Singleton<TreeView>.Instance.DownFinger, Singleton<TreeView>.Instance.transform.Find("Buttons/Center/TasksFingerPos"));
                        fingerTr.SetLocalXY();
                        fingerTr.SetLocalRotationZ(90);
                    }
                 });
            }));
    }

    public void AssignProject(ProjectObject project) {
        _json.ProjectName = project.name;
        // Projects finish 10 s after assignment.
        _json.ProjectFinishDate = DateTime.UtcNow.AddSeconds(10);
        AbstractLazySingleton<StateHolder>.Instance.SaveGame();
    }

    private void UpdateStateView() {
        if(_json == null){ return;}
        var isWorking = !string.IsNullOrEmpty(_json.ProjectName);
        WorkingState.gameObject.SetActive(isWorking);
        if (isWorking) {
            var timeSpan = _json.ProjectFinishDate - DateTime.UtcNow;
            // Remaining seconds are clamped at 0, and the finished marker shows exactly then.
            var actualValue = Mathf.Clamp((int) timeSpan.TotalSeconds, 0, int.MaxValue);
            WorkingTime.text = TimeFormat.Format(actualValue);
            WorkIsFinished.gameObject.SetActive(actualValue == 0);
        } else {
            WorkIsFinished.gameObject.SetActive(false);
        }
    }

    public void FinishProject(ProjectObject project) {
        // Rewards the coins and clears the project before saving, so UpdateStateView hides the
        // working state.
        AbstractLazySingleton<StateHolder>.Instance.Save.coins += project.rewardCoins;
        _json.ProjectName = null;
        AbstractLazySingleton<StateHolder>.Instance.SaveGame();
        AbstractMonoView<MessageViewHandler>.Instance.Open("Награда и опыт получены!", () => {}, false, false);
    }

    public void GoHome() {
        Puff();
        // Fades out over 0.5 s, re-adds this cat from its saved data, then fades back in over 0.3
        // s.
        Constants.DOFadeTransform(transform, 0f, 0.5f, 0f).OnComplete(() => {
            Singleton<TreeView>.Instance.AddByJson(_json, false, this);
            Constants.DOFadeTransform(transform, 1f, 0.3f, 0f);
        });
    }
}

}
