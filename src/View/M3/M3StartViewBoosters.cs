/*
 * Drives a selectable list of booster items on a start screen. UpdateItems passes three fixed keys
 * to the base class, which builds the items through the overrides for label text, source object,
 * picture, click handling and checked state. Clicking an unowned booster opens a purchase view;
 * clicking an owned one toggles it in _checked, which Get reads and Clear empties. SpendByKey
 * stands apart: it lowers a saved booster count, records spending for the current level and saves
 * the game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Assets.Scripts;
using Assets.Scripts.Domain;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using Assets.TK2DEasyBinding.Bindings;
using MeldeFen.Match3.Code.Mechanic.Node;
using Gamelogic.Extensions;
using State;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using MonoView = MeldeFen.TK2DEasyBinding.MonoView;

namespace View.M3 {
    public class M3StartViewBoosters : MyWrappedItems<string> {
        private readonly Expression<Func<object>> _pathExpression;

        public M3StartViewBoosters(Expression<Func<object>> pathExpression) {
            _pathExpression = pathExpression;
        }

        /// <summary>
        /// Keys the player has currently selected; a set, so each key is either in or out.
        /// </summary>
        private readonly HashSet<string>
            _checked = new HashSet<string>();

        private static readonly List<string>
            BoostersPack = new List<string> {
                "Bombs",
                "Rainbow",
                "RainbowBomb"
            };

        public void UpdateItems() {
            UpdateItems(BoostersPack);
        }

        public IEnumerable<tk2dUILayout> Items {
            get {
                return _itemBindings.Values.Select(binding=>binding.GameObject);
            }
        }

        /// <summary>
        /// Returns a copy of the selection, ordered by set enumeration rather than by click order.
        /// </summary>
        public string[] Get() {
            print("COUNT" + _checked.Count);
            return _checked.ToArray();
        }

        public static void SpendByKey(string key) {
            var save = global::MeldeFen.TK2DEasyBinding.MonoView.AbstractLazySingleton<StateHolder>.Instance.Save;
            var boosters = save.Boosters;
            // Clamp stops the count going negative: 3 becomes 2, and 0 stays 0.
            boosters[key] = Mathf.Clamp(boosters[key] - 1, 0, int.MaxValue);
            var boosterValue = Constants.BoosterValues[key];
            // Records the price of one unit, e.g. Price 100 and Amount 3 gives 33.3, rounded to
            // 33; a midpoint such as 2.5 rounds to the even value 2.
            save.IncSpentHints(Singleton<M3Core>.Instance.GetLevelNumber(),
                (int)Math.Round(boosterValue.Price / (float) boosterValue.Amount));
            global::MeldeFen.TK2DEasyBinding.MonoView.AbstractLazySingleton<StateHolder> .Instance.SaveGame();
        }

        protected override Expression<Func<object>> PathExpression {
            get {
                return _pathExpression;
            }
        }

        protected override string GetTextByTarget(string key) {
            var value = GetValue(key);
            // A count of zero, including a missing key, shows "+" instead of a number.
            return value == 0 ? "+" : value.ToString();
        }

        private static int GetValue(string key) {
            int value;
            // TryGetValue leaves value at 0 when the key is absent.
            global::MeldeFen.TK2DEasyBinding.MonoView.AbstractLazySingleton<StateHolder>.Instance.Save.Boosters.TryGetValue(
                key, out value);
            return value;
        }

        protected override GameObject GetGOByTarget(string key) {
            return AbstractMechanicNode<CellMechanicNode>
                .Instance
                .GetBoosterByKey(key).gameObject;
        }

        protected override void SetPicture(tk2dItemBinding item, GameObject go) {
            M3UIController.SetPrettyPicture(item.GameObject.gameObject, go, 1);
        }

        protected override void OnClick(tk2dOnClickBinding binding, GameObject go, string key) {
            var value = GetValue(key);
            // An unowned booster opens the purchase view and returns early, so it can never be
            // selected.
            if (value <= 0) {
                Views
                    .Get<M3BoosterPurchaseViewHandler>()
                    .Open(key);
                return;
            }
            
            if (_checked.Contains(key)) {
                _checked.Remove(key);
            } else {
                _checked.Add(key);
            }
            
            // Refreshes just this item so its look follows IsChecked.
            UpdateItem(key);
        }

        protected override bool IsChecked(string key) {
            return _checked.Contains(key);
        }

        public override void Clear() {
            base.Clear();
            _checked.Clear();
        }
    }
}
