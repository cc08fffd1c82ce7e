/*
 * Holds game-wide tuning numbers, remote-config defaults and scene names, plus static helpers that
 * refresh on-screen text and icons, animate fades and scales with DOTween, and show prompts. Most
 * helpers read the shared save through the lazy StateHolder singleton or InputController.save and
 * push values into views through the EasyBinding singleton. The fade helpers form one chain:
 * DOFadeTransform and FadeTransformNow collect child renderers and hand each to a Fade overload,
 * which either sets alpha at once or returns a delayed alpha tween. UpdateFreeHintNotification
 * feeds the Notifications dictionary that UpdateResourcesView counts, and a static tween field
 * keeps the shop badge bounce from restarting while it plays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Assets.MeldeFen.Common.Utils;
using Assets.MeldeFen.Match3;
using Assets.TK2DEasyBinding.Core;
using AssemblyCSharp;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using State;
using Fx;
using tk2dRuntime;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using Views_Settings = View.SettingsView;

namespace Assets.Scripts

{
    public static class Constants
    {
        public enum RemoteKeys
        {
            USE_DEFAULT_RATE_US,
            FIRST_SPECIAL_OFFER_TYPE,
            ENABLE_CROWN_CHALLENGE,
            ENABLE_LEVELS_CHALLENGE,
            ENABLE_HARD_LEVELS,
            ENABLE_MOUNTAIN_CHALLENGE,
            ENABLE_RAIN,
            ENABLE_2048,
            IINTERSTITIAL_INTERVAL_M3
        }

        public const int FreeLifeEverySeconds = 1500;
        public const int FreeLifeEverySecondsMountain = 2100;
        public const int LivesForNotification = 4;
        public const int FreeHintEveryHour = 4;
        public const int FreeShareEveryHours = 72;
        public const int FreeDLSEveryHour = 24;
        public const int FreeSyncEveryHour = 4;
        public const int WeMissYouEveryHours = 120;
        
        public const int CrownChallengeEveryDays = 7;
        public const int LevelsChallengeEveryDays = 3;
        public const int MountainChallengeEveryDays = 14;
        
        public const int CrownChallengeDurationHours = 4;
        public const int LevelsChallengeDurationHours = 48;
        public const int MountainChallengeDurationHours = 72;
        public const int Mini2048EveryDays = 3;

        public static string TitleScene1 = "TitleScene";

        public const bool ShowBanner = true;

        public const int InterstitialInterval = 5;

        public static readonly Dictionary<string, BoosterValue> BoosterValues = new Dictionary<string, BoosterValue>
        {
            { "Bombs", new BoosterValue(3, 12) },
            { "Rainbow", new BoosterValue(3, 10) },
            { "RainbowBomb", new BoosterValue(3, 14) },
        };

        public const int InitHints = 15;

        public const int PickaxesPrice = 14;
        public const int PickaxesAmount = 3;
        public const int RestoreLivesPrice = 250;

        public const int VideoAdsPerDay = 8;

        public static readonly int[] AddMovesPrices = new int[] { 6, 9, 14 };

        /// <summary>
        /// Keys are the enum member names produced by ToString, so a lookup such as
        /// GetConfigBooleanValue(RemoteKeys.USE_DEFAULT_RATE_US.ToString()) matches these entries.
        /// The value types differ per key: flags are bool, while FIRST_SPECIAL_OFFER_TYPE and
        /// IINTERSTITIAL_INTERVAL_M3 are int.
        /// </summary>
        public static readonly Dictionary<string, object> RemoteConfigDefaults = new Dictionary<string, object>
        {
            {RemoteKeys.USE_DEFAULT_RATE_US.ToString(), false},
            {RemoteKeys.FIRST_SPECIAL_OFFER_TYPE.ToString(), 0},
            {RemoteKeys.ENABLE_CROWN_CHALLENGE.ToString(), false},
            {RemoteKeys.ENABLE_LEVELS_CHALLENGE.ToString(), false},
            {RemoteKeys.ENABLE_HARD_LEVELS.ToString(), false},
            {RemoteKeys.ENABLE_MOUNTAIN_CHALLENGE.ToString(), false},
            {RemoteKeys.ENABLE_RAIN.ToString(), false},
            {RemoteKeys.ENABLE_2048.ToString(), false},
            {RemoteKeys.IINTERSTITIAL_INTERVAL_M3.ToString(), 15}
        };

        public static string[] PackNames = { "forest", "beach", "desert", "north", string.Empty};
        
        /// <summary>
        /// Each pack's three rewards rise by 4 per pack. For example, pack 0 gives {1, 4, 8} and
        /// pack 2 gives {9, 12, 16}. A new array is built on every call, so callers may change it
        /// freely.
        /// </summary>
        public static int[] GetRewardsByPack(int packNumber)
        {
            return new[] {1 + packNumber * 4, 4 + packNumber * 4, 8 + packNumber * 4};
        }

        public static void ShowRateUsPrompt()
        {
            // The general event is sent on every call. One of the two variant events then records
            // which prompt was chosen.
            AbstractLazySingleton<StateHolder>.Instance.SendFirebaseEvent("rate_us_shown");
            bool useDefault = AbstractLazySingleton<StateHolder>.Instance.GetConfigBooleanValue(RemoteKeys.USE_DEFAULT_RATE_US.ToString());
            // The default for this key in RemoteConfigDefaults is false, so the RateUsView branch
            // runs unless the remote value turns the flag on.
            if (useDefault)
            {
                AbstractLazySingleton<StateHolder>.Instance.SendFirebaseEvent("rate_us_shown_default");
                ShowMsgViewRateUs();
            }
            else
            {
                AbstractLazySingleton<StateHolder>.Instance.SendFirebaseEvent("rate_us_shown_new");
                AbstractMonoView<View.RateUsViewHandler>.Instance.Open();
            }
        }

        private static void ShowMsgViewRateUs()
        {
            // Message is two translated lines. OK goes to the rate page, and the second button's
            // action is empty, so it only closes the message.
            View.Attribute.Views.Get<View.MessageViewHandler>().Open(StateHolder.GetTranslation("like_the_game") + "\n" + StateHolder.GetTranslation("rate_it"), false, new[]
            {
                new View.ButtonValues{text = "OK", action = delegate { Scripts.LevelsView.LevelsViewControllerHandler.GoToRateUs(); }},
                new View.ButtonValues{text = StateHolder.GetTranslation("dont_ask"), action = delegate {} }
            });
        }

        public static void UpdateLevelNameText()
        {
            EasySingleton<EasyBinding>.Instance.SetText(() => View.BoardView.LevelNameText, AbstractLazySingleton<Settings>.Instance.GetBaseLevelName());
        }

        public static void UpdateHintsText()
        {
            // The hint count comes straight from the saved hints field on every refresh.
            EasySingleton<EasyBinding>.Instance.SetText(() => View.BoardView.HintsText, AbstractLazySingleton<StateHolder>.Instance.Save.hints.ToString());

            var hintsStatusText = GetHintsStatusText();
            // The status text looks like "3/5" when solution progress exists for this level,
            // otherwise it is empty. Empty text hides the IsHintsUsed container.
            EasySingleton<EasyBinding>.Instance.SetVisible(() => View.BoardView.IsHintsUsed, !string.IsNullOrEmpty(hintsStatusText));
            Transform tr = EasySingleton<EasyBinding>.Instance.Transform(() => View.BoardView.IsHintsUsed);
            // Old pins are destroyed before new ones are built, so repeated refreshes never stack
            // up duplicate pins.
            tr.DestroyChildren();
            if (AbstractLazySingleton<StateHolder>.Instance.HopoverPuzzle == null)
            {
                return;
            }
            // One pin is built per not-jumping map entity plus one per solution step. For example,
            // 2 targets and a 5-step solution give 7 pins.
            int targets = Singleton<InputController>.Instance.GetNotJumpingMapEntities().Count;
            int pinsCount = AbstractLazySingleton<StateHolder>.Instance.HopoverPuzzle.solution.Count + targets;
            
            // Progress is the count of solution steps already revealed for this level, and 0 when
            // the save has no entry for it.
            var pinIndex = !InputController.save.solutionOnLevels.ContainsKey(AbstractLazySingleton<Settings>.Instance.GetLevelName()) ? 0 : InputController.save.solutionOnLevels[AbstractLazySingleton<Settings>.Instance.GetLevelName()];
            for (int i = 0; i < pinsCount; ++i)
            {
                tk2dSprite pinSprite = GameObject.Instantiate(Singleton<Prefabs>.Instance.solutionPin);
                pinSprite.transform.parent = tr;
                // Pins sit on a circle of radius 150, starting at 225 degrees and advancing 20
                // degrees each. Because x uses sine and y uses cosine, the angle is measured
                // clockwise from straight up. Pin 0 lands near (-106, -106), lower left, and 7
                // pins span 225 to 345 degrees.
                int deg = 20*i + 225;
                pinSprite.transform.localPosition = new Vector3(Mathf.Sin(deg * Mathf.PI/180f)*150, Mathf.Cos(deg * Mathf.PI/180f)*150);
                // A pin shows its ON child only when progress exceeds its index. With progress 3,
                // pins 0 to 2 are on and the rest show OFF.
                bool visible = pinIndex > i;
                pinSprite.transform.Find("ON").gameObject.SetActive(visible);
                var sprite = pinSprite.transform.Find("ON").GetComponent<tk2dBaseSprite>();
                // The first `targets` pins use the background sprite, and the solution pins after
                // them use the plain pin sprite.
                sprite.SetSprite(i < targets ? "SolutionPinBG" : "SolutionPin");
                pinSprite.transform.Find("OFF").gameObject.SetActive(!visible);
            }
        }

        public static string GetHintsStatusText()
        {
            // All three conditions must hold: a saved entry for the level, a current puzzle, and a
            // non-null solution. The result is "progress/solution count", or empty otherwise.
            return InputController.save.solutionOnLevels.ContainsKey(AbstractLazySingleton<Settings>.Instance.GetLevelName()) && AbstractLazySingleton<StateHolder>.Instance.HopoverPuzzle != null && AbstractLazySingleton<StateHolder>.Instance.HopoverPuzzle.solution != null ?
                InputController.save.solutionOnLevels[AbstractLazySingleton<Settings>.Instance.GetLevelName()] + "/" + AbstractLazySingleton<StateHolder>.Instance.HopoverPuzzle.solution.Count : string.Empty;
        }

        /// <summary>
        /// Joins one alpha fade per child tk2d object, TextMeshPro and SpriteRenderer into a single
        /// Sequence, so they all run in parallel. If duration and delay are both near zero, each
        /// Fade sets alpha immediately instead of returning a tween.
        /// </summary>
        public static Tween DOFadeTransform(this Transform tr, float endValue, float duration = 0.3f, float delay = 0f)
        {
            Sequence seq = DOTween.Sequence();
            ISpriteCollectionForceBuild[] spriteColliders = tr.GetComponentsInChildren<ISpriteCollectionForceBuild>(); 
            foreach (var spriteCollider in spriteColliders)
            {
                seq.Join(Fade(spriteCollider, endValue, duration, delay));
            }

            TextMeshPro[] tmprs = tr.GetComponentsInChildren<TextMeshPro>(); 
            foreach (var tmpr in tmprs)
            {
                seq.Join(Fade(tmpr, endValue, duration, delay));
            }

            SpriteRenderer[] sprites = tr.GetComponentsInChildren<SpriteRenderer>(); 
            foreach (var sprite in sprites)
            {
                seq.Join(Fade(sprite, endValue, duration, delay));
            }

            return seq;
        }

        private static Tween Fade(SpriteRenderer obj, float endValue, float duration, float delay)
        {
            if (obj == null)
            {
                return null;
            }
            // The instant path applies only when both delay and duration are under 0.0001. A zero
            // duration with a real delay still goes through a tween, so the delay is kept.
            if (Math.Abs(delay) < 0.0001 && Math.Abs(duration) < 0.0001)
            {
                FxUtils.SetAlpha(obj, endValue);
                return null;
            }
            
            var textMesh = obj;
            if (textMesh != null)
            {
                Sequence seq = DOTween.Sequence();
                seq.Join(DOTween.ToAlpha(() => textMesh.color, value => textMesh.color = value, endValue, duration));
                return seq.SetDelay(delay);
            }
            return null;
        }

        /// <summary>
        /// Passes zero duration and delay, so each Fade call sets alpha on the spot and no tween is
        /// created.
        /// </summary>
        public static void FadeTransformNow(this Transform win, float endValue)
        {
            tk2dBaseSprite[] sprites = win.GetComponentsInChildren<tk2dBaseSprite>(); 
            foreach (var sprite in sprites)
            {
                Fade(sprite, endValue, 0, 0);
            }

            tk2dTextMesh[] tmprs = win.GetComponentsInChildren<tk2dTextMesh>(); 
            foreach (var tmpr in tmprs)
            {
                Fade(tmpr, endValue, 0, 0);
            }
        }
        
        public static Tween Fade(this tk2dRuntime.ISpriteCollectionForceBuild obj, float endValue, float duration = 0.6f, float delay = 0.7f)
        {
            if (obj == null)
            {
                return null;
            }
            // Same near-zero test as the other overloads. Note that this overload's defaults are
            // 0.6 s duration after a 0.7 s delay, not zero.
            if (Math.Abs(delay) < 0.0001 && Math.Abs(duration) < 0.0001)
            {
                SetAlpha(obj , endValue);
                return null;
            }
            
            var textMesh = obj as tk2dTextMesh;
            if (textMesh != null)
            {
                Sequence seq = DOTween.Sequence();
                seq.Join(DOTween.ToAlpha(() => textMesh.color, value => textMesh.color = value, endValue, duration));
                // Gradient text has a second color, so it is faded too. Otherwise the gradient's
                // other end would stay opaque.
                if (textMesh.useGradient)
                {
                    seq.Join(DOTween.ToAlpha(() => textMesh.color2, value => textMesh.color2 = value, endValue, duration)); 
                }
                return seq.SetDelay(delay);
            }
            // Objects that are neither a tk2dTextMesh nor a tk2dBaseSprite get no tween, and the
            // caller receives null.
            var baseSprite = obj as tk2dBaseSprite;
            if (baseSprite != null)
            {
                return DOTween.ToAlpha(() => baseSprite.color, value => baseSprite.color = value, endValue, duration).SetDelay(delay);
                
            }
            return null;
        }

        public static Tween Fade(this TextMeshPro obj, float endValue, float duration = 0.6f, float delay = 0.7f)
        {
            if (obj == null)
            {
                return null;
            }
            if (Math.Abs(delay) < 0.0001 && Math.Abs(duration) < 0.0001)
            {
                obj.alpha = endValue;
                return null;
            }
            
            var textMesh = obj;
            if (textMesh != null)
            {
                Sequence seq = DOTween.Sequence();
                seq.Join(DOTween.ToAlpha(() => textMesh.color, value => textMesh.color = value, endValue, duration));
                return seq.SetDelay(delay);
            }
            return null;
        }

        public static void SetAlpha(this tk2dRuntime.ISpriteCollectionForceBuild obj, float value)
        {
            if (obj == null)
            {
                return;
            }
            // The sprite cast is tried first and returns early. Any other implementer of the
            // interface is left unchanged.
            var sprite = obj as tk2dBaseSprite;
            if (sprite != null)
            {
                var color = sprite.color;
                color.a = value;
                sprite.color = color;
                return;
            }
            var textMesh = obj as tk2dTextMesh;
            if (textMesh != null)
            {
                var color = textMesh.color;
                color.a = value;
                textMesh.color = color;
                // color2 is only touched when a gradient is in use. Without one, only the main
                // color's alpha changes.
                if (!textMesh.useGradient)
                {
                    return;
                }
                var color2 = textMesh.color2;
                color2.a = value;
                textMesh.color2 = color2;
            } 
        }
        public static void SetAlpha(this TextMeshPro obj, float value)
        {
            if (obj == null)
            {
                return;
            }
            var textMesh = obj;
            if (textMesh != null)
            {
                var color = textMesh.color;
                color.a = value;
                textMesh.color = color;
            }
        }

        /// <summary>
        /// Holds the shop badge's current bounce, so UpdateResourcesView can tell whether that
        /// bounce is still playing.
        /// </summary>
        private static Tween shakeTween;
        public static void UpdateResourcesView()
        {
            EasySingleton<EasyBinding>.Instance.SetText(() => View.LevelsView.Hints, AbstractLazySingleton<StateHolder>.Instance.Save.hints.ToString());
            EasySingleton<EasyBinding>.Instance.SetText(() => View.LevelsView.Coins, AbstractLazySingleton<StateHolder>.Instance.Save.coins.ToString());
            
            // Counts notification entries whose flag is false. Those entries drive both the
            // badge's visibility and its number.
            var shopCounter = AbstractLazySingleton<StateHolder>.Instance.Notifications.Count(pair => !pair.Value);
            EasySingleton<EasyBinding>.Instance.SetVisible(() => View.LevelsView.IsShopCounterVisible, shopCounter > 0);
            EasySingleton<EasyBinding>.Instance.SetText(() => View.LevelsView.ShopCounterText, shopCounter.ToString());
            var get = EasySingleton<EasyBinding>.Instance.GetBinding(() => View.LevelsView.IsShopCounterVisible);
            if (null != get)
            {
                Transform tr = get.transform;
                // A new bounce starts only when there is something to show and no earlier bounce
                // is still playing. This keeps frequent refreshes from restarting the animation.
                bool animationPlayed = shakeTween != null && shakeTween.IsPlaying();
                if (shopCounter > 0 && !animationPlayed)
                {
                    shakeTween = ShakeScaleBounce(tr);
                }
            }
        }

        public static void UpdateFreeHintNotification()
        {
            // The next free hint is due FreeHintEveryHour hours after the last one. For example, a
            // last free hint at 10:00 UTC makes it due at 14:00 UTC. A zero or negative remainder
            // means it is due now.
            var freeHinsTime = InputController.save.lastFreeDate.AddHours(Constants.FreeHintEveryHour);
            var totalTime = (freeHinsTime - DateTime.UtcNow).TotalSeconds;
            // The ContainsKey check keeps Dictionary.Add from throwing on a second "free" entry.
            // The flag stored is whether the shop view is visible at this moment, so the entry
            // only raises the shop counter when the shop is not showing.
            if (totalTime <= 0 && !AbstractLazySingleton<StateHolder>.Instance.Notifications.ContainsKey("free"))
            {
                AbstractLazySingleton<StateHolder>.Instance.Notifications.Add("free", AbstractMonoView<View.ShopViewHandler>.Instance.IsVisible);
                UpdateResourcesView();
            }
        }

        public static void UpdateLivesCountInM3StartView()
        {
            // Does nothing outside M3Scene, because the start view is only used there.
            if (!SceneManager.GetActiveScene().name.Equals(M3Scene))
            {
                return;
            }

            var startView = AbstractMonoView<View.M3StartViewHandler>.Instance;
            var lives = AbstractLazySingleton<StateHolder>.Instance.Save.lives;
            startView.SetLivesCountText();

            // Five lives is treated as full: the timer text is replaced with the translated "full"
            // word. Below five, the time text is left as it was.
            if (lives >= 5)
            {
                startView.SetLivesTimeText(StateHolder.GetTranslation("full"));
            }

            startView.UpdateLivesButtonVisiblity();
        }

        public static void UpdateRestoreLiveButton()
        {
            if (!SceneManager.GetActiveScene().name.Equals(M3Scene))
            {
                return;
            }

            var isEnough = AbstractLazySingleton<StateHolder>.Instance.Save.lives >= 5;
            // The restore button shows only when lives are below five, a rewarded video is loaded
            // (the editor skips that check), and the state allows another rewarded video.
            var isActive = !isEnough && (StateHolder.IsRewardedVideoLoaded || Application.isEditor) && AbstractLazySingleton<StateHolder>.Instance.CanWatchRewardedVideo;
            View.M3StartViewHandler startView = AbstractMonoView<View.M3StartViewHandler>.Instance;
            startView.SetRestoreLiveButtonVisible(isActive);
        }

        public static void UpdateSoundButtonsView()
        {
            // Each "off" marker is visible exactly when its saved flag is true.
            EasySingleton<EasyBinding>.Instance.SetVisible(() => Views_Settings.IsSoundOff, AbstractLazySingleton<StateHolder>.Instance.Save.isSoundOff);
            EasySingleton<EasyBinding>.Instance.SetVisible(() => Views_Settings.IsMusicOff, AbstractLazySingleton<StateHolder>.Instance.Save.isMusicOff);
        }

        public static void SetupSoundButtonsBinding()
        {
            // Each handler flips its saved flag, applies the new state to the audio manager,
            // refreshes the icons and ad volume, then saves. The flag is flipped first because
            // every later step reads it.
            EasySingleton<EasyBinding>.Instance.SetOnClick(() => Views_Settings.SoundButton, () =>
            {
                AbstractLazySingleton<StateHolder>.Instance.Save.isSoundOff = !AbstractLazySingleton<StateHolder>.Instance.Save.isSoundOff;
                AbstractLazySingleton<AudioManager>.Instance.EnableFx(!AbstractLazySingleton<StateHolder>.Instance.Save.isSoundOff);
                UpdateSoundButtonsView();
                AbstractLazySingleton<StateHolder>.Instance.UpdateAdsVolume();
                AbstractLazySingleton<StateHolder>.Instance.SaveGame();
            });
            EasySingleton<EasyBinding>.Instance.SetOnClick(() => Views_Settings.MusicButton, () =>
            {
                AbstractLazySingleton<StateHolder>.Instance.Save.isMusicOff = !AbstractLazySingleton<StateHolder>.Instance.Save.isMusicOff;
                AbstractLazySingleton<AudioManager>.Instance.EnableMusic(!AbstractLazySingleton<StateHolder>.Instance.Save.isMusicOff);
                UpdateSoundButtonsView();
                AbstractLazySingleton<StateHolder>.Instance.UpdateAdsVolume();
                AbstractLazySingleton<StateHolder>.Instance.SaveGame();
            });
        }


        public static void ShowFloatingText(string text, Vector3 initPos, string prefabName = "FloatingText")
        {
            // The label comes from the shared spawn pool rather than being instantiated, so it
            // must be despawned back to the pool at the end.
            PathologicalGames.SpawnPool pool = AbstractHolder<SharedPool>.Instance.Pool;
            var tr = pool.Spawn(prefabName);
            tk2dTextMesh mesh = tr.GetComponent<tk2dTextMesh>();
            mesh.text = text;
            tr.position = initPos;

            var posY = initPos.y;
            Sequence seq = DOTween.Sequence();
            // OnStart pushes the label in front with z = -50, sets scale to 1.5 and commits the
            // mesh before activating it, so the first visible frame already has these values.
            seq.OnStart(() =>
            {
                tr.SetLocalZ(-50f);
                var scl = mesh.scale;
                scl.x = 1.5f;
                scl.y = 1.5f;
                mesh.scale = scl;
                mesh.Commit();
                
                mesh.gameObject.SetActive(true);
            });
            // Timeline: snap alpha to 0, then grow to 1.8 over 0.1 s while fading in, rise 100
            // units over 1.5 s, and fade out over 0.6 s. That is about 2.2 s in total.
            seq.Append(mesh.DOFade(0f, 0));
            seq.Append(DOTween.To(() => mesh.scale, value =>
            {
                var scl = mesh.scale;
                scl.x = value.x;
                scl.y = value.y;
                scl.z = value.z;
                mesh.scale = scl;
            }, new Vector3(1.8f, 1.8f, 1f), 0.1f));
            seq.Join(mesh.DOFade(1f, 0.1f));
            seq.Append(tr.DOMoveY(posY + 100f, 1.5f));
            seq.Append(mesh.DOFade(0f, 0.6f));
            // Whichever of OnKill or OnComplete runs first despawns the label. Clearing the
            // captured tr then stops the other callback from despawning it a second time.
            seq.OnKill(() =>
            {
                if (tr != null)
                {
                    pool.Despawn(tr);
                    tr = null;
                }
            });
            seq.OnComplete(() =>
            {
                if (tr != null)
                {
                    pool.Despawn(tr);
                    tr = null;
                }
            });
        }

        public static void BackToHopoverLevelsScene()
        {
            SimpleSingleton<Ads.AdMob>.Instance.HideBanner();
            AbstractLazySingleton<AudioManager>.Instance.StopAllMusic();
            // GridBuilder.Clear is handed to the fader along with the scene name, after the banner
            // is hidden and music is stopped.
            Fader.Instance.LoadScene(Constants.HopoverLevelsScene, Grid.GridBuilder.Clear);
        }

        public static int GetTotalM3PuzzlesCount()
        {
            // Counts files matching puzzle-*.json directly inside the Resources/M3Puzzles folder
            // under Application.dataPath. Subfolders are not searched.
            string path = Application.dataPath + "/Resources/" + "M3Puzzles";

            var count = System.IO.Directory.GetFiles(path, "puzzle-*.json", System.IO.SearchOption.TopDirectoryOnly).Length;
            return count;
        }

        public static Tween ShakeScale(float endValue, Transform win)
        {
            // Completing any running tween first stops an older scale tween from overwriting the
            // 0.8 reset. The transform then grows to endValue over 0.35 s.
            win.DOComplete();
            win.SetScaleXYZ(0.8f, 0.8f, 1f);
            return win.DOScale(new Vector3(endValue, endValue, 1f), 0.35f).SetEase(Ease.OutCirc);
        }

        public const string HopoverLevelsScene = "HopoverLevelsScene";
        public const string HopoverScene = "HopoverScene";
        public const string M3Scene = "M3Scene";
        public const string SettingsScene = "SettingsScene";
        public const string TreeScene = "TreeScene";
        public const string DLCScene = "DLC";
        public const string DevScene = "Dev";
        public const string IabKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

        public static Sequence ShowCloseAnimation(List<View.AnimationBundle> animationBundles, Action closeCallback,
            float duration = 0.45f)
        {
            Sequence seq = DOTween.Sequence();
            
            foreach (var bundle in animationBundles)
            {
                // Every bundle's Duration is overwritten before its tween is built, so all bundles
                // share one length and run in parallel.
                bundle.Duration = duration;
                seq.Join(bundle.Tween());
            }

            // Cleanup lives in OnKill, so it runs both when the sequence finishes (DOTween kills
            // sequences on completion by default) and when it is killed early. The close callback
            // runs before each bundle's own OnKill.
            seq.OnKill(() =>
            {
                MonoBehaviour.print("KILL");
                if (closeCallback != null)
                {
                    closeCallback();
                }

                foreach (var bundle in animationBundles)
                {
                    bundle.OnKill();
                }
            });
            return seq;
        }

        public static string GetPlatformDependentLocalization(string key)
        {
            var text = StateHolder.GetTranslation(key);
            // The word replacement happens only when the current language is exactly "English".
            // Other languages return the translation unchanged.
            if ("English".Equals(I2.Loc.LocalizationManager.CurrentLanguage))
            {
                text = text.Replace("blackies", "cuties");
                text = text.Replace("Blackies", "Cuties");
            }
            return text;
        }

        public static void UnlockAchievement(string achievementId)
        {
            // Achievements are never reported from the editor.
            if (Application.isEditor)
            {
                return;
            }
            // The id is added to Save.Events before reporting, so a second call returns early even
            // while the first report is still pending.
            if (AbstractLazySingleton<State.StateHolder>.Instance.Save.Events.Contains(achievementId))
            {
                return;
            }
            AbstractLazySingleton<State.StateHolder>.Instance.Save.Events.Add(achievementId);

            // The game is saved only when the report succeeds. On failure, the id stays in memory
            // but this call does not persist it.
            Social.ReportProgress(achievementId, 100.0, success =>
            {
                if (success)
                {
                    AbstractLazySingleton<State.StateHolder>.Instance.SaveGame();
                }
            });
        }

        public static Tween ShakeScaleBounce(Transform tr, float delay = 0f)
        {
            // Always snaps to 0.7 and bounces back to unit scale over 0.8 s, whatever the
            // transform's scale was before.
            tr.SetScaleXYZ(0.7f, 0.7f, 1f);
            return tr.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetDelay(delay).SetEase(Ease.OutBounce);

        }

        public static Tween ShakeScaleBounceRememberInit(Transform tr)
        {
            // Scales relative to the current scale: a scale of 2 drops to 1.4 and bounces back to
            // 2. If called mid-animation, the intermediate scale becomes the target.
            var initScale = tr.localScale;

            tr.localScale = initScale * 0.7f;
            return tr.DOScale(initScale, 0.8f).SetEase(Ease.OutBounce);
        }

        public static Sequence FancyFadeUp(this Transform tr, float delay = 0f, float duration = 1f)
        {
            var fadeIn = new View.FadeInAnimationBundle
            {
                Transform = tr,
                Duration = duration
            };
            // The start position is captured at call time, so the rise ends 100 units above where
            // the transform was when this was called, even after the delay.
            var initPos = tr.position;

            Sequence seq = DOTween.Sequence();
            // The move is joined to the fade-in, so both start after the delay and last the same
            // duration.
            seq.AppendInterval(delay)
                .Append(fadeIn.Tween())
                .Join(tr.DOMove(initPos + Vector3.up*100f, duration));

            return seq;
        }
    }
}
