// Stand-in for UnityEngine.SceneManagement, UnityEngine.Events, Unity's own UnityEngine.SocialPlatforms types, UnityEngine.Serialization and the inspector attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public partial struct Scene
    {
        public string name { get; internal set; }
    }

    // Loads take effect at the end of the current frame (from outside a frame, at the end of the next one).
    public static partial class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; Engine.pendingSceneOp = null; }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Engine.pendingScene = sceneName;
            Engine.pendingSceneOp = op;
            return op;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public partial class UnityEvent
    {
        [NonSerialized] List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => (calls ??= new List<UnityAction>()).Add(call);
        public void Invoke() { if (calls != null) foreach (var c in calls.ToArray()) c(); }
    }

    [Serializable]
    public partial class UnityEvent<T0>
    {
        [NonSerialized] List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => (calls ??= new List<UnityAction<T0>>()).Add(call);
        public void Invoke(T0 arg0) { if (calls != null) foreach (var c in calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public partial interface ILocalUser
    {
        string id { get; }
    }

    // What Social forwards to; a platform (Play Games) sets itself as Social.Active.
    public partial interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, System.Action<bool> callback);
        void LoadAchievements(System.Action<IAchievement[]> callback);
        void ShowAchievementsUI();
    }

    public partial interface IAchievement
    {
        string id { get; }
        bool completed { get; }
    }
}

namespace UnityEngine
{
    // Forwards to Social.Active; with none set, achievements load empty and reports fail.
    public static partial class Social
    {
        public static SocialPlatforms.ISocialPlatform Active { get; set; }
        public static void LoadAchievements(Action<SocialPlatforms.IAchievement[]> callback)
        {
            if (Active != null) Active.LoadAchievements(callback); else callback?.Invoke(new SocialPlatforms.IAchievement[0]);
        }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (Active != null) Active.ReportProgress(achievementID, progress, callback); else callback?.Invoke(false);
        }
        public static void ShowAchievementsUI() => Active?.ShowAchievementsUI();
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed partial class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed partial class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed partial class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped in this stub; Unity keeps them in the attribute's min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed partial class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public partial class FormerlySerializedAsAttribute : Attribute
    {
        /// <summary>
        /// The old name is dropped here; Unity keeps it in the attribute's oldName property.
        /// </summary>
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
