/*
 * Holds the prefabs and assets for the line-battle mechanic and reacts to M3Core's game events.
 * The inherited MechanicNode load step registers every PoolIt field below with the pool. Update
 * scrolls the plasma material every frame. Each popped colour token becomes damage that counts
 * toward the Points target, hurts the enemy through LineControl and advances the matching hero's
 * bonus. A Points mechanic change syncs the target list and then opens a dialog where the amount
 * can be edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.M3Line.Code;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Mechanic.Token.LineBomb;
using MeldeFen.Match3.Code.Mock;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class LineMechanicNode : MechanicNode<LineMechanicNode>
    {
        /// <summary>
        /// Every frame, UpdatePlasmaOffset writes a new texture offset into this material.
        /// </summary>
        public Material PlasmaMaterial;

        #region Pool

        /// <summary>
        /// Plasma and Selection are the only pooled entries here with an explicit Preload of 20;
        /// the rest use PoolIt's default.
        /// </summary>
        [PoolIt( Preload = 20 )] public Transform Plasma;
        [PoolIt]
        public AbstractLineBombToken HorLineBombToken;
        [PoolIt]
        public AbstractLineBombToken VertLineBombToken;
        [PoolIt]
        public AbstractLineBombToken XLineBombToken;
        [PoolIt]
        public AbstractLineBombToken CrossLineBombToken;
        [PoolIt]
        public AbstractLineBombToken AreaLineBombToken;
        [PoolIt]
        public LineConverterToken LineConverterToken;
        [PoolIt( Preload = 20 )] public Transform Selection;

        [PoolIt]
        public AbstractToken BigBombToken;
        [PoolIt]
        public AbstractToken CoinsBarrelToken;
        [PoolIt]
        public AbstractToken CrystalTreasureToken;

        #endregion

        private readonly Dictionary<TokenColor, string> _bombsByColor = new Dictionary<TokenColor, string>
        {
            {TokenColor.Blue, "LineConverterToken"},
            {TokenColor.Green, "LineConverterToken"},
            {TokenColor.Yellow, "HorLineBombToken"},
            {TokenColor.Purple, "VertLineBombToken"},
            {TokenColor.Red, "HorLineBombToken"},
        };

        /// <summary>
        /// Colour-keyed integer store whose indexer reads 0 for a colour that was never set, so
        /// callers need no key checks.
        /// </summary>
        public class ColorBonusesBundle
        {
            private readonly Dictionary<TokenColor, int> _values = new Dictionary<TokenColor, int>();

            public int this[TokenColor key]
            {
                get
                {
                    // TryGetValue leaves value at default(int), which is 0, when the key is
                    // missing.
                    _values.TryGetValue(key, out var value);
                    return value;
                }
                // Adds the colour or overwrites it, so setting the same colour twice keeps only
                // the last value.
                set => _values[key] = value;
            }
        }

        public ColorBonusesBundle ColorBonuses = new ColorBonusesBundle();

        public AudioClip Whoosh;

        public List<HeroController> Heroes;
        public List<EnemyController> Enemies;
        public HeroController EmptyHeroController;

        /// <summary>
        /// Matches on the runtime class name of each enemy prefab, case-sensitively, and returns
        /// the first hit or null.
        /// </summary>
        public EnemyController GetEnemyPrefabByName(string enemyName)
        {
            return Enemies.FirstOrDefault(ec => ec.GetType().Name.Equals(enemyName));
        }

        public GameObject EnemyTargetIcon;
        public GameObject PointsTargetIcon;

        public AudioClip AddBonusSound;

        private void Update()
        {
            UpdatePlasmaOffset();
        }

        /// <summary>
        /// Scrolls the texture vertically at 0.5 units per second and wraps into [0, 1): for
        /// example, 0.995 + 0.01 becomes 1.005 % 1 = 0.005.
        /// </summary>
        private void UpdatePlasmaOffset()
        {
            var offset = PlasmaMaterial.mainTextureOffset;
            offset.y = (offset.y + Time.deltaTime * 0.5f) % 1;
            PlasmaMaterial.mainTextureOffset = offset;
        }

        /// <summary>
        /// Each subscription here has a matching removal in OnDisable, so a disabled node leaves no
        /// handlers on the M3Core singleton; keep the two lists in step.
        /// </summary>
        private void OnEnable()
        {
            M3Core.Instance.MechanicChangedEvent += OnChange;
            M3Core.Instance.ColorTokenPoppedEvent += OnColorTokenPopped;
            M3Core.Instance.MoveCompletedEvent += OnMoveComplete;
        }

        private void OnDisable()
        {
            M3Core.Instance.MechanicChangedEvent -= OnChange;
            M3Core.Instance.ColorTokenPoppedEvent -= OnColorTokenPopped;
            M3Core.Instance.MoveCompletedEvent -= OnMoveComplete;
        }

        private void OnMoveComplete(String source)
        {
        }
        
        /// <summary>
        /// Turns one popped colour token into points, enemy damage and hero bonus progress, in that
        /// order.
        /// </summary>
        private void OnColorTokenPopped(AbstractToken token)
        {
            // The cast truncates toward zero: atk 10 with multiplier 1.5 gives 15, and atk 3 with
            // multiplier 0.5 gives 1.
            var damage = (int) (token.PopContext.atk * token.PopContext.multiplier);
            // A pop that has a host deals double damage, so the 15 above becomes 30.
            if (token.PopContext.host != null)
            {
                print("HERE: " + token.Point + " host: " + token.PopContext.host);
                damage *= 2;
            }

            var gameLogic = M3Core.Instance;
            // The same damage number advances the Points target for all colours and is passed to
            // DamageEnemy below.
            gameLogic.PuzzleValues.IncTarget(PuzzleTargetType.Points, TokenColor.All, damage);
            LineControl.Instance.DamageEnemy(damage);
            IncBonusProgress(token);
        }

        /// <summary>
        /// Advances bonus progress only for the hero tied to the token's colour, and only if that
        /// hero has a Bonus.
        /// </summary>
        private void IncBonusProgress(AbstractToken token)
        {
            var tokenColor = token.Color;
            var hero = LineControl.Instance.GetHeroByColor(tokenColor);
            if (hero.Bonus == null) return;
            hero.IncBonusPorgress();
        }

        /// <summary>
        /// Runs on any mechanic change but acts only when the key is the Points target name.
        /// </summary>
        public void OnChange(string key, Json.JsonMechanic mechanic)
        {
            if (!key.Equals(PuzzleTargetType.Points.ToString()))
            {
                return;
            }

            var targets = M3Core.Instance.targets;
            var pitStop =
                targets.FirstOrDefault(
                    t => t.Type == PuzzleTargetType.Points);
            // Updates the existing Points target in place; otherwise it creates one from the
            // mechanic's amount and appends it.
            if (pitStop != null)
            {
                pitStop.amount = mechanic.Values["amount"];
            }
            else
            {
                pitStop = PuzzleTargetInst.GetByType(PuzzleTargetType.Points);
                pitStop.amount = mechanic.Values["amount"];
                targets.Add(pitStop);
            }

            // A zero or negative amount removes the target, including one just added above.
            if (pitStop.amount <= 0)
            {
                targets.Remove(pitStop);
            }

            M3Core.Instance.SetTargetsText();
            M3Core.Instance.UIController.OnChange();
            // Once the target is gone, no edit dialog opens, so a removed target cannot be edited
            // from here.
            if (pitStop.amount <= 0) return;

            // The dialog opens with the current amount as its text; the callback applies the
            // confirmed input.
            SimpleDialog.Instance.Open(mechanic.Values["amount"].ToString(), () =>
            {
                // int.Parse throws on text that is not an integer, so the mechanic value and
                // target stay unchanged in that case.
                var newValue = int.Parse(SimpleDialog.Instance.TextInput.Text);
                mechanic.Values["amount"] = newValue;
                // The new value is written to both the mechanic data and the live target, then the
                // text, mechanics view and UI are refreshed.
                targets.First(t => t.Type == PuzzleTargetType.Points).amount =
                    mechanic.Values["amount"];
                M3Core.Instance.SetTargetsText();
                M3Core.Instance.UIController.UpdateMechanicsView();
                M3Core.Instance.UIController.OnChange();
            });
        }
    }
}
