/*
 * Runs the repair of one broken item on a tree floor and checks whether that repair finished the
 * floor. The caller passes the room, floor key and item key to SetUp, then FixPrepZoomIn enlarges
 * the broken sprite, places this view in front of it and calls Open. The button then runs Fix,
 * which records the repair in the save, swaps the broken sprites for the repaired one and animates
 * it into place. When that animation ends, TryActivateNewFloor compares the active floor with this
 * item's floor to choose the floor-cleared view, the final-floor ending or a plain congratulation.
 */
using System;
using Assets.Scripts;
using Assets.Scripts.Domain;
using Assets.TK2DEasyBinding.Extensions;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using State;
using Tree.Code;
using UnityEngine;

namespace Tree
{
    public class FixView : MonoBehaviour
    {
        public tk2dUIItem Button;
        public tk2dUIProgressBar ProgressBar;

        public AudioClip WoodenHit;

        public AudioClip DoneClip;

        private EntityDecriptor _desc;
        private string _thingKey;

        private string _floorKey;

        private RoomHanlder _roomHandler;

        private const string FixType = "simple";

        /// <summary>
        /// Called from FixPrepZoomIn once the zoom ends; _desc must be set here before the button
        /// can run Fix.
        /// </summary>
        public void Open(EntityDecriptor desc)
        {
            _desc = desc;
            gameObject.SetActive(true);

            ProgressBar.Value = 0;
            ProgressBar.gameObject.SetActive(false);
            Gamelogic.Extensions.Singleton<TreeView>.Instance.Blackie.StopAnyActions();
        }

        void OnEnable()
        {
            Button.OnClick += Fix;
        }

        void OnDisable()
        {
            Button.OnClick -= Fix;
        }

        void Fix()
        {
            // The repair is saved before any animation, so it is recorded even if the view closes
            // mid-tween.
            Save();


            if (FixType.Equals("time"))
            {
                MonoView<AudioManager>.Instance.PlayOneShot(WoodenHit);
                var seq = DOTween.Sequence();
                tk2dSprite goodSprite = _desc.Bad;
                seq.Join(goodSprite.GetComponent<tk2dSprite>().DOScale(new Vector3(1f, 1f), .37f * 3f));
                seq.Join(goodSprite.transform.DOMove(_desc.BadPos, .37f * 3));

                seq.OnKill(() =>
                {
                                        TreeView.Instance.ClockView.Open(DateTime.UtcNow.AddSeconds(30f));
                                        TreeView.Instance.ClockView.transform.position = _desc.BadPos + Vector3.back;
                });
                Close();
                return;
            }

            if (FixType.Equals("taps"))
            {
                if (ProgressBar.Value < 1)
                {
                    MonoView<AudioManager>.Instance.PlayOneShot(WoodenHit);
                    ProgressBar.Value += .2f;
                    return;
                }
            }

            MonoView<AudioManager>.Instance.PlayOneShot(DoneClip);
            // Deactivating the view triggers OnDisable, so the button stops calling Fix.
            Close();


            _desc.EnableBadSprites(false);

            _desc.Good.gameObject.SetActive(true);

            // FixPrepZoomIn left the repaired sprite at the broken one's position and zoom scale;
            // this tween takes it back to scale 1 and GoodPos over 1.11 s after a 0.5 s delay.
            tk2dSprite good = _desc.Good;
            var seq2 = DOTween.Sequence();
            seq2.Join(good.GetComponent<tk2dSprite>().DOScale(new Vector3(1f, 1f), .37f * 3f));
            seq2.Join(good.transform.DOMove(_desc.GoodPos, .37f * 3));
            seq2.SetDelay(.5f);

            // Runs when the sequence finishes and is killed, so floor checks wait until the
            // animation is over.
            seq2.OnKill(() =>
            {
                TreeView.Unlock(_desc);
                _desc.EnableGoodSprites(true);

                TryActivateNewFloor();
            });
        }

        /// <summary>
        /// If the active floor key differs from this item's floor, the active index has already
        /// moved on, so this fix finished the floor. Otherwise, at index 0 the floor counts as
        /// finished only when its Fixed count equals the indexed floor size; below that nothing
        /// else happens. On other floors the mascot just congratulates.
        /// </summary>
        private void TryActivateNewFloor()
        {
            int currentActiveRoomIndex = RoomHanlder.GetActiveIndex();
            string activeFloorKey = RoomHanlder.CurrentTree.FLOORS[currentActiveRoomIndex];

            bool isTheTime = activeFloorKey != _floorKey;
            if (isTheTime)
            {
                print("It's time to activate something new!");

                print($"Re-Init {activeFloorKey}");

                // The new active room is re-initialized and the game saved before the
                // floor-cleared view opens.
                Gamelogic.Extensions.Singleton<TreeView>.Instance.ActiveRoomHanlder.Init();
                print($"Also update current floor {_floorKey}");
                AbstractLazySingleton<StateHolder>.Instance.SaveGame();


                TrackFloorDone();

                _desc.Bad.transform.parent.parent.gameObject.SetActive(false);
                Gamelogic.Extensions.Singleton<TreeView>.Instance.FloorClearedView.Open(false);
                return;
            }
            if (currentActiveRoomIndex == 0)
            {
                var currentTreeState = AbstractLazySingleton<StateHolder>.Instance.Save.GetCurrentTreeState();
                // Save has already created this floor's entry, so the indexer finds it.
                var floorState = currentTreeState.FloorStates[_floorKey];
                bool isTheLastFixInTheGame =
                    floorState.Fixed.Count == AbstractLazySingleton<StateHolder>.Instance.Index.GetFloorSizeByKey(_floorKey);
                if (isTheLastFixInTheGame)
                {
                    // true skips the scroll-to-next-floor mascot message, since no further floor
                    // follows.
                    Gamelogic.Extensions.Singleton<TreeView>.Instance.FloorClearedView.Open(true);
                    TrackFloorDone();
                }
            }
            else
            {
                Gamelogic.Extensions.Singleton<TreeView>.Instance.Blackie.Congratulate();
            }
        }

        private void TrackFloorDone()
        {
            // Achievement id comes from the tree's per-floor data for this item's floor.
            var achievmentId = RoomHanlder.CurrentTree.__FLOORS[_floorKey].achievmentId;

            Constants.UnlockAchievement(achievmentId);

            Analytics.GATracker.Instance.LogEvent(
                "UI",
                "CompleteFloor",
                _floorKey);
        }

        private void Save()
        {
            var currentTreeState = AbstractLazySingleton<StateHolder>.Instance.Save.GetCurrentTreeState();
            // Creates the floor's state on the first fix of that floor.
            currentTreeState.FloorStates.TryGetValue(_floorKey, out var floorState);
            if (floorState == null)
            {
                floorState = new JsonFloorState();
                currentTreeState.FloorStates[_floorKey] = floorState;
            }
               
            // Fixed.Count is later compared with the floor size, so each repair must be added
            // here.
            floorState.Fixed.Add(_thingKey);

            AbstractLazySingleton<StateHolder>.Instance.SaveGame();

            Gamelogic.Extensions.Singleton<TreeView>.Instance.UpdateMetaStarsView();
        }

        private void Close()
        {
            gameObject.SetActive(false);
       
        }

        /// <summary>
        /// Zooms the broken sprite toward three times its source pixel size, with each axis capped
        /// at 700 px and the factor never below 1. Example: 100×300 gives x 3 and y 700/300 ≈ 2.33,
        /// so 2.33; 800×800 gives 0.875, raised to 1.
        /// </summary>
        public void FixPrepZoomIn(EntityDecriptor desc)
        {
            desc.GoodPos = desc.Good.transform.position;
            desc.BadPos = desc.Bad.transform.position;

            var subj = desc.Bad;
            subj.transform.SetLocalZ(-10f);
            Vector2 startSize = subj.GetSourcePixelSize();
            Vector2 goodSize = startSize * 3f;
            float xScale = Mathf.Clamp(goodSize.x, 0f, 700f) / startSize.x;
            float yScale = Mathf.Clamp(goodSize.y, 0f, 700f) / startSize.y;

            float scaleClamped = Mathf.Min(xScale, yScale);
            float clampedScale = Mathf.Clamp(scaleClamped, 1f, int.MaxValue);
            print($"{subj.GetSourcePixelSize()}: {clampedScale}");
            subj.DOScale(Vector3.one * clampedScale, 2f);
            // Objects tagged StaticObj keep their x; others slide to x = 0.
            float posX = subj.CompareTag("StaticObj")
                ? subj.transform.position.x
                : 0;
            subj.transform
                .DOMoveX(posX, 2f)
                .OnComplete(() =>
                {
                    transform.position = subj.transform.position + Vector3.back;

                    Open(desc);

                    var goodObj = desc.Good.transform;
                    // Puts the repaired sprite exactly over the zoomed broken one, so Fix can
                    // animate it back.
                    goodObj.position = desc.Bad.transform.position;
                    goodObj.GetComponent<tk2dSprite>().scale = Vector3.one * clampedScale;
                });
        }

        /// <summary>
        /// Must run before Fix, which uses these keys in Save and the floor checks.
        /// </summary>
        public void SetUp(RoomHanlder roomHandler, string floorKey, string thingKey)
        {
            _roomHandler = roomHandler;
            _floorKey = floorKey;
            _thingKey = thingKey;
        }
    }
}
