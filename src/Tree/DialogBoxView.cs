/*
 * Shows quest dialogue one page at a time with typewriter text, an optional portrait and a camera
 * focus. Open hides the game UI and shows page 0. Next first finishes the typing, then moves on or
 * closes. ShowPage parses inline markers with Parse, may swap in localized text, runs per-page
 * actions and focuses quest objects. Close refocuses and restores the UI. Pages, Quest and
 * QuestStep must be set before Open.
 */
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using Tree.Code.Tasks;
using System.Collections.Generic;
using I2.Loc;
using State;
using Tree.Tasks;
using UnityEngine;

namespace Tree
{
    public class DialogBoxView : MonoBehaviour
    {
        public TMPro.TextMeshPro TextMesh;
        public tk2dBaseSprite Sprite;
        private int _current;
        private System.Action _callback;
        public string[] Pages;
        public Dictionary<int, System.Action<QuestDef>> Actions;
        public QuestDef Quest;
        public QuestStepDef QuestStep;
        public Transform PortraitSpot;
        private MyTeleType _teleType;
        
        /// <summary>
        /// A copy of the shared character stands in for the default speaker sprite, whose own
        /// renderer is hidden. Speaking and jumping are off, and its pupils are set toward the back
        /// vector.
        /// </summary>
        private void Awake()
        {
            _teleType = TextMesh.GetComponent<MyTeleType>();
            
            var blackie = Instantiate(Singleton<TreeView>.Instance.Blackie);
            blackie.transform.SetParent(Sprite.transform);
            Sprite.GetComponent<MeshRenderer>().enabled = false;
            blackie.transform.ResetLocal();
            blackie.CanSpeak = false;
            blackie.CanJump = false;
            blackie.Cat.ResetPupils(Vector3.back);
        }

        /// <summary>
        /// The callback is stored after ShowPage, so the first page's actions cannot see it.
        /// </summary>
        public void Open(System.Action callback = null)
        {
            _current = 0;
            Singleton<TreeView>.Instance.HideUI();
            gameObject.SetActive(true);
            ShowPage();
            _callback = callback;
        }

        /// <summary>
        /// The first tap during typing only speeds it up, so a page cannot be skipped before its
        /// text is done.
        /// </summary>
        public void Next()
        {
            if (!_teleType.TeletypeDone)
            {
                _teleType.SpeedUp();
                return;
            }

            // The callback fires once per Open: on close for a one-page dialog, or when page 1
            // appears for a longer one.
            if (_current + 1 >= Pages.Length)
            {
                if (_current == 0)
                {
                    if (_callback != null)
                    {
                        _callback();
                    }
                }
                
                Close();
                return;
            }
            
            _current++;
            ShowPage();
            
            if (_current == 1)
            {
                if (_callback != null)
                {
                    _callback();
                }
            }
        }

        public class ParseResult
        {
            public string pageText;
            public string portraitName;
            public string focusName;
        }
        
        /// <summary>
        /// Parses an optional leading "&gt;&gt;name " portrait marker and a "*focus" marker. For
        /// example, "&gt;&gt;owl Hello *lamp" gives portrait "owl", text "Hello" and focus "lamp".
        /// A trailing "*" gives an empty focus.
        /// </summary>
        public static ParseResult Parse(string pageText)
        {
            var portraitName = string.Empty;
            string focusName = null;
            if (pageText.StartsWith(">>"))
            {
                var split0 = pageText.Split(' ');
                portraitName = split0[0].TrimStart('>');

                // Removes ">>", the name and the space that follows; the Min keeps a bare ">>owl"
                // from running past the end.
                pageText = pageText.Remove(0, Mathf.Min(pageText.Length, 2 + portraitName.Length + 1));
            }

            if (pageText.Contains("*"))
            {
                var split = pageText.Split('*');
                focusName = split[1];
                if (split[0].Length > 0)
                {
                    // Drops the last character before the "*", which is expected to be a space.
                    pageText = split[0].Remove(split[0].Length - 1, 1);
                }
                else
                {
                    pageText = string.Empty;
                }
            }

            return new ParseResult
            {
                pageText = pageText,
                portraitName = portraitName,
                focusName = focusName,
            };
        }

        public void ShowPage()
        {
            TextMesh.maxVisibleCharacters = 0;
            var pageText = Pages[_current];
            var pageText2 = string.Empty;
            string focusName = null;

            var res = Parse(pageText);
            pageText = res.pageText;
            pageText2 = res.portraitName;
            focusName = res.focusName;
                
            var textToShow = pageText;

            // Unless code strings are enabled, the key is built from the quest, the 1-based step
            // and the 1-based page. For example, key "q1", step index 0 and page 2 give
            // "Quests1/q1_1_3". The parsed text is then unused.
            if (!AbstractLazySingleton<StateHolder>.Instance.DevSettings.useStringsFromCode)
            {
                var sid = "Quests1/" + Quest.Key + "_" + (QuestStep.Index + 1) + "_" + (_current + 1);
                    
                print("looking for term: " + sid);
                textToShow = LocalizationManager.GetTranslation(sid);
            }

            TextMesh.text = textToShow;

            InitPortrait(pageText2);
            
            if (Actions != null)
            {
                if (Actions.ContainsKey(_current))
                {
                    Actions[_current](Quest);
                }
            }

            var q = QuestStep;
            if (q.ObjectsToFocus != null)
            {
                if (q.ObjectsToFocus.ContainsKey(_current))
                {
                    var objectsToFocus = q.ObjectsToFocus[_current];
                    // The first argument is 0 for an empty object list and 0.5 otherwise.
                    Quest.AttachQuestObjectsToCenter(
                        objectsToFocus.Length == 0 ? 0 : 0.5f,
                        objectsToFocus);
                }
            }

            // An empty focus calls the no-argument overload, the same call Close uses; a name
            // focuses that one object.
            if (focusName != null)
            {
                if (focusName == string.Empty)
                {
                    Quest.AttachQuestObjectsToCenter();
                }
                else
                {
                    Quest.AttachQuestObjectsToCenter(
                        0.5f,
                        focusName);
                }
            }
            
            // Logs an event for every page shown, with the quest key and step index.
            Analytics.GATracker.Instance.LogEvent("UI", "Quest", Quest.Key, q.Index);
        }

        private void InitPortrait(string portraitName)
        {
            var deactivatePortrait = false;

            // A trailing "^" still spawns the named portrait but leaves the default speaker
            // visible.
            if (portraitName.EndsWith("^"))
            {
                deactivatePortrait = true;
                portraitName = portraitName.TrimEnd('^');
            }
            
            // Old portraits are always cleared, so an unmarked page falls back to the default
            // sprite.
            PortraitSpot.DestroyChildren();
            
            if (string.IsNullOrEmpty(portraitName))
            {
                Sprite.gameObject.SetActive(true);
            }
            else
            {
                // The portrait prefab is found by name under the quest node, and showing it also
                // tries the matching achievement.
                var p = Quest.Node.FindByName(portraitName);
                
                if (!deactivatePortrait)
                {
                   Sprite.gameObject.SetActive(false);
                }

                Instantiate(p, PortraitSpot).ResetLocalPosition();
                
                Quest.TryUnlockPrefabAchievement(portraitName);
            }
        }

        private void Close()
        {
            Quest.AttachQuestObjectsToCenter();
            
			gameObject.SetActive(false);
            Singleton<TreeView>.Instance.ShowUI();
        }
    }
}
