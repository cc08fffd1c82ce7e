/*
 * Holds the player's saved progress as public fields: currencies, UTC timestamps that drive timed
 * rewards, per-level counters keyed by number strings, and one tree state per tree. The Try*
 * methods either deduct a balance and run the caller's callback, or play a stop sound and open a
 * message view. The timer methods add a fixed number of hours to a stored date and compare the
 * result with the current UTC time, so a result of zero or less means the wait is over. Tree
 * states are created on first request and cached in TreeStates. The small classes after JsonSave
 * describe nested parts of the saved data.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using I2.Loc;
using Platform;
using Platform.SavedGame;
using UnityEngine;
using View.Challenge;
using State;
using Tree;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using Fx;

namespace Assets.Scripts.Domain
{
    public class JsonSave : ISave
    {
        public long Version { get; set; }
        public bool IsCloudSaveEnabled { get; set; }
        
        //jsonized BEGIN
        //slot1
        public int hints = Constants.InitHints;
        public int pickaxes = 5;
        public int lives = 5;
        public int coins;
        public int currentM3Puzzle = 1;
        //slot 2
        public DateTime lastFreeDate = DateTime.UtcNow.AddHours(-3).AddMinutes(-59).AddSeconds(-55);
        public DateTime lastDLSDate = DateTime.UtcNow.AddHours(-23).AddMinutes(-59).AddSeconds(-56);
        public DateTime lastSyncDate = DateTime.UtcNow.AddHours(-3).AddMinutes(-59).AddSeconds(-59);
        public DateTime lastSpentLifeDate = DateTime.UtcNow;
        public DateTime lastShareDate = DateTime.UtcNow.AddHours(-48);
        /// <summary>
        /// Unlike the other challenge dates, this default is ten days ahead of creation time.
        /// </summary>
        public DateTime lastCrownChallengeDate = DateTime.UtcNow.AddDays(10);
        public DateTime lastLevelsChallengeDate = DateTime.UtcNow.AddDays(-10);
        /// <summary>
        /// Set back by exactly one MountainChallengeEveryDays interval, so one full interval has
        /// already passed when the save is created.
        /// </summary>
        public DateTime lastMountainChallengeDate = DateTime.UtcNow.AddDays(-Constants.MountainChallengeEveryDays);
        //slot 3
        public int piggyBankValue;
        public int bunldeVersionCode;
        public long playedGames;
        //slot 4
        public int watchedRewardedVideosToday;
        //slot 5
        public int purchases;
        /// <summary>
        /// Keys are level names and the values stay null; only the presence of a key matters.
        /// GetCurrentPage also parses each key as a number followed by '-'.
        /// </summary>
        public Dictionary<string, object> completed = new Dictionary<string, object>();
        public Dictionary<string, int> solutionOnLevels = new Dictionary<string, int>();
        
        public bool isSoundOff;
        public bool isMusicOff;
        public bool dontAskRateUs;
        public string today;
        public DateTime unlimitedLivesTillDate = DateTime.UtcNow.AddHours(-1);

        public JsonOffer currentOffer;
        public JsonOffer superOffer;

        public DateTime last2048Date = DateTime.UtcNow.AddHours(-48);

        public JsonChallenge CurrentChallenge;
        public JsonChallenge CurrentChallenge2;
        public JsonChallenge CurrentChallenge3;

        /// <summary>
        /// Stays null until SetCloudTimestamp is called.
        /// </summary>
        public DateTime? CloudTimestamp;

        public string Language;

        public long playedM3Games = 0;
        public Dictionary<string, int> attempts = new Dictionary<string, int>();
        public Dictionary<string, int> spentHints = new Dictionary<string, int>();
        public Dictionary<string, int> iapConversions = new Dictionary<string, int>();

        //tree
        public int MetaStars;
        public int CurrentTree;
        public HashSet<string> ConvertedInvitiations = new HashSet<string>();
        public HashSet<string> Events = new HashSet<string>();

        /// <summary>
        /// A new save starts with the "Nothing" apparel already unlocked.
        /// </summary>
        public HashSet<string> UnlockedApparels = new HashSet<string> {"Nothing"}; 

        public HashSet<string> opened = new HashSet<string>();
        public Dictionary<string, SleepyList> sleepyLists = new Dictionary<string, SleepyList>();

        public bool IsNotificationsEnabled = true;

        /// <summary>
        /// A new save starts with three of each of the three booster kinds.
        /// </summary>
        public Dictionary<string, int> Boosters = new Dictionary<string, int>(){{"Bombs", 3}, {"Rainbow", 3}, {"RainbowBomb", 3} };

        public JsonTreeState TreeState = new JsonTreeState();

        /// <summary>
        /// Null until the first GetTreeState call, which creates it and stores the TreeState object
        /// above under key "0". From then on, tree 0 and TreeState are the same instance.
        /// </summary>
        public Dictionary<string, JsonTreeState> TreeStates;

        public JsonTreeState GetCurrentTreeState()
        {
            return GetTreeState(CurrentTree);
        }

        /// <summary>
        /// Looks up the tree by its number as a string, for example 2 becomes "2". A missing or
        /// null entry is replaced with a new empty state and stored, so later calls return that
        /// same instance and can change it in place.
        /// </summary>
        public JsonTreeState GetTreeState(int treeNumber)
        {
            if (TreeStates == null)
            {
                TreeStates = new Dictionary<string, JsonTreeState>{{"0", TreeState}};
            }
            
            JsonTreeState state;
            var treeName = treeNumber.ToString();
            TreeStates.TryGetValue(treeName, out state);
            if (state == null)
            {
                TreeStates[treeName] = new JsonTreeState();
            }

            return TreeStates[treeName];
        }
        
        public void SetCloudTimestamp(DateTime timestamp)
        {
            this.CloudTimestamp = timestamp;
        }

        public void CompleteCurrentLevel()
        {
            string levelName = Settings.Instance.GetLevelName();
            // Dictionary.Add throws on an existing key, so this check makes completing the same
            // level twice harmless.
            if (!completed.ContainsKey(levelName))
            {
                completed.Add(levelName, null);
            }
        }

        public bool IsCurrentLevelCompleted()
        {
            string levelName = Settings.Instance.GetLevelName();
            return completed.ContainsKey(levelName);
        }

        /// <summary>
        /// On success, coins are reduced before onSuccess runs, and nothing is saved here. On
        /// failure, an open shop is closed first, then a message opens whose callback reopens the
        /// shop.
        /// </summary>
        public void TrySpendCoins(int amount, Action onSuccess)
        {
            if (coins >= amount)
            {
                coins -= amount;
                onSuccess();
            }
            else
            {
                if (ShopViewHandler.Instance.IsVisible)
                {
                    ShopViewHandler.Instance.Close();
                }
                AudioManager.Instance.PlayOneShot(SharedSounds.Instance.StopAudioClip);
                Views.Get<MessageViewHandler>().Open(
                    StateHolder.GetTranslation("not_enough_coins"),
                    () => Views.Get<ShopViewHandler>().Open(true));
            }
        }

        /// <summary>
        /// After deducting, the tree view's star display is refreshed before onSuccess runs. The
        /// failure message has no follow-up action.
        /// </summary>
        public void TrySpendMetaStars(int amount, Action onSuccess)
        {
            if (MetaStars >= amount)
            {
                MetaStars -= amount;
                TreeView.Instance.UpdateMetaStarsView();
                onSuccess();
            }
            else
            {
                AudioManager.Instance.PlayOneShot(SharedSounds.Instance.StopAudioClip);
                Views.Get<MessageViewHandler>().Open(new MessageViewParams
                  {
                      Text = LocalizationManager.GetTranslation("Tree/pass_and_get"),
                  }
                );
            }
        }

        /// <summary>
        /// Unlike TrySpendCoins, this saves the game right after onSuccess, so any state the
        /// callback changes is saved too. On failure the shop opens from the message, with the
        /// second argument true only when the active scene is "HopoverScene".
        /// </summary>
        public void TrySpendHints(int amount, Action onSuccess)
        {
            if (hints >= amount)
            {
                hints -= amount;
                Platf.Inst.TrackGameEvent("YOUR_HINTS_USED_EVENT_ID", amount);
                onSuccess();
                StateHolder.Instance.SaveGame();
            }
            else
            {
                AudioManager.Instance.PlayOneShot(SharedSounds.Instance.StopAudioClip);
                Views.Get<MessageViewHandler>().Open(StateHolder.GetTranslation("not_enough_hints"), 
                    () => Views.Get<ShopViewHandler>().Open(true,
                    UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals("HopoverScene")));
            }
        }

        public bool IsFreeAvailable()
        {
            var nextDate = lastFreeDate.AddHours(Constants.FreeHintEveryHour);
            var diff = nextDate - DateTime.UtcNow;
            var time = diff.TotalSeconds;
            // The comparison is zero or less, so the free hint counts as available at the exact
            // moment the interval ends.
            return time <= 0;
        }

        public bool IsDLSAvailable()
        {
            int s = SecondsTillDLS();
            return s <= 0;
        }
        
        public bool IsSyncAvailable()
        {
            int s = SecondsTill(lastSyncDate, Constants.FreeSyncEveryHour);
            return s <= 0;
        }

        /// <summary>
        /// The value goes negative once the wait is over. The int cast truncates toward zero: 90.7
        /// seconds gives 90, and -0.5 gives 0, which IsDLSAvailable already treats as available.
        /// </summary>
        public int SecondsTillDLS()
        {
            var nextDate = lastDLSDate.AddHours(Constants.FreeDLSEveryHour);
            var diff = nextDate - DateTime.UtcNow;
            return (int) diff.TotalSeconds;
        }
        
        /// <summary>
        /// This is the general form of SecondsTillDLS. With lastDate two hours ago and everyHours
        /// 3, it returns about 3600.
        /// </summary>
        public int SecondsTill(DateTime lastDate, int everyHours)
        {
            var nextDate = lastDate.AddHours(everyHours);
            var diff = nextDate - DateTime.UtcNow;
            return (int) diff.TotalSeconds;
        }

        /// <summary>
        /// Both ends read the current time, so the result is just the interval in seconds. The
        /// second read is slightly later, so a 24-hour interval gives 86400 or, after truncation,
        /// 86399.
        /// </summary>
        public int SecondsTillWeMissU()
        {
            var nextDate = DateTime.UtcNow.AddHours(Constants.WeMissYouEveryHours);
            var diff = nextDate - DateTime.UtcNow;
            return (int) diff.TotalSeconds;
        }

        /// <summary>
        /// Negative once unlimited lives have run out. The fraction is kept, unlike the
        /// int-returning timers.
        /// </summary>
        public double UnlimitedLivesSecondsLeft()
        {
            return (unlimitedLivesTillDate - DateTime.UtcNow).TotalSeconds;
        }

        public int GetCurrentPage()
        {
            // Dictionary keys are already unique, so Distinct only produces a list that can be
            // sorted. A save with no completed levels is on page 0.
            List<string> distinctKeys = completed.Keys.Distinct().ToList();
            if (distinctKeys.IsEmpty())
            {
                return 0;
            }
            distinctKeys.Sort((a, b) => int.Parse(a.Split('-')[0]).CompareTo(int.Parse(b.Split('-')[0])));
            // Keys are compared by their numeric prefix, so "9-3" sorts before "10-1" and the page
            // comes from the highest prefix. Keys are assumed to start with a number
            // followed by '-'; any other key makes int.Parse throw. Example: last key "3-7" gives
            // page 2.
            return int.Parse(distinctKeys.Last().Split('-')[0]) - 1;
        }

        /// <summary>
        /// The first call for a number creates the counter at 0 and returns 1. Later calls return
        /// 2, 3, and so on.
        /// </summary>
        public int IncAttemptAndGet(int number)
        {
            string key = number.ToString();
            if (!attempts.ContainsKey(key))
            {
                attempts[key] = 0;
            }

            attempts[key]++;
            return attempts[key];
        }

        /// <summary>
        /// Adds incValue rather than 1. A new key starts at 0, so the first call stores exactly
        /// incValue.
        /// </summary>
        public void IncSpentHints(int number, int incValue)
        {
            string key = number.ToString();
            if (!spentHints.ContainsKey(key))
            {
                spentHints[key] = 0;
            }

            spentHints[key] += incValue;
        }

        public void IncIAPConversions(int number)
        {
            string key = number.ToString();
            if (!iapConversions.ContainsKey(key))
            {
                iapConversions[key] = 0;
            }

            iapConversions[key]++;
        }

        /// <summary>
        /// A plain sum of three counters. For example, puzzle 12, 30 completed levels and 5 hints
        /// give 47.
        /// </summary>
        public int GetValue()
        {
            return currentM3Puzzle + completed.Count + hints;
        }

        public void AddGoogleAuthAskEvent()
        {
            Events.Add("google_auth_ask");
        }

        public void AddHints(int amount)
        {
            hints += amount;
            Platf.Inst.TrackGameEvent("YOUR_HINTS_ADDED_EVENT_ID", amount);
        }

        /// <summary>
        /// Pads with zeros to five digits, so 42 gives "00042". Numbers above 99999 keep all their
        /// digits.
        /// </summary>
        public string GetLevelLabel()
        {
            return currentM3Puzzle.ToString("D5");
        }

        /// <summary>
        /// A stored date later than the current UTC time is pulled back to now, so the time elapsed
        /// since the last spent life is never negative.
        /// </summary>
        public void ClampLastSpentLifeDate()
        {
            if (lastSpentLifeDate > DateTime.UtcNow)
            {
                lastSpentLifeDate = DateTime.UtcNow;
            }
        }
    }
    
    /// <summary>
    /// Each entry in value is read as four numbers. ToString writes it as "a:b-&gt;c:d;", so
    /// [1,2,3,4] gives "1:2-&gt;3:4;". An empty list gives an empty string, and an entry shorter
    /// than four elements throws.
    /// </summary>
    public class JsonSolution
    {
        public List<int[]> value = new List<int[]>();
        public bool skip;

        public override string ToString()
        {
            string res = string.Empty;
            for (int i = 0; i < value.Count; ++i)
            {
                var items = value[i];
                res += items[0] + ":" + items[1] + "->" + items[2] + ":" + items[3];
                res += ";";
            }
            return res;
        }
    }

    public class JsonTreeState
    {
        public Dictionary<string, JsonFloorState> FloorStates = new Dictionary<string, JsonFloorState>();
        public Dictionary<string, int> QuestStates = new Dictionary<string, int>();
        /// <summary>
        /// A new tree state starts with one default BlackieInTreeJson.
        /// </summary>
        public List<BlackieInTreeJson> Blackies = new List<BlackieInTreeJson>{new BlackieInTreeJson()};

        /// <summary>
        /// A floor counts as open when its number of fixed items equals the floor size the index
        /// gives for that key. For a floor of size 4, four fixed items make it open and three do
        /// not.
        /// </summary>
        public List<string> GetOpenFloorKeys()
        {
            var index = global::State.StateHolder.Instance.Index;
            var res = new List<string>();
            foreach (string key in FloorStates.Keys)
            {
                if (FloorStates[key].Fixed.Count == index.GetFloorSizeByKey(key))
                {
                    res.Add(key);
                }
            }
            return res;
        }

        /// <summary>
        /// Starts from the open floors and removes every room some Blackie is assigned to. A
        /// RoomKey that isn't among the open floors changes nothing.
        /// </summary>
        public List<string> GetEmptyFloorKeys()
        {
            var res = GetOpenFloorKeys();
            foreach (var blackie in Blackies)
            {
                res.Remove(blackie.RoomKey);
            }

            return res;
        }
    }
    
    public class JsonFloorState
    {
        public HashSet<string> Fixed = new HashSet<string>();
    }

    public class BlackieInTreeJson
    {
        public int PupilsIndex;
        public int ApparelIndex = 8;
        public string ApparelName;
        public string GlassesName;
        public string ProjectName;
        public DateTime ProjectFinishDate;
        public string RoomKey;
    }

    public class SleepyList
    {
        public List<int[]> list = new List<int[]>();
    }
}
