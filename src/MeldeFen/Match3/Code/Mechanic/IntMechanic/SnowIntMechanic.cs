/*
 * Adds a layered snow cover to a token and keeps its snow sprite and the borders of nearby snowy
 * tokens up to date. Pops, clears and token movement all refresh the sprite and the borders. Each
 * pop plays a crack sound, calls Hit and shows debris. It then forces a border refresh on up to
 * eight surrounding tokens. The constructor subscribes to the token's visual-position event, and
 * Clear removes that subscription.
 */
using MeldeFen.Match3.Code.Mechanic.Borders;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
    public sealed class SnowIntMechanic : AbstractTokenIntMechanic, ICanChangeLevelMechanic, IHaveExplicitMinValue
    {
        /// <summary>
        /// Holds the border drawing for this token. Grass tokens never use it.
        /// </summary>
        readonly SnowBordersHandler _snowBordersHandler;

        public SnowIntMechanic(AbstractToken token) : base(token)
        {
            _snowBordersHandler = new SnowBordersHandler(token);
            token.VisualPositionChangedEvent += UpdateVisual;
        }

        public override string MechanicKey
        {
            get { return "Snow"; }
        }

        public override int ValuesLimit
        {
            // Grass tokens allow values 0 to 2. All other tokens allow 0 to 3.
            get { return (Token is GrassToken ? 3 : 4); }
        }

        protected override void UpdateMechanicView()
        {
            UpdateSnowView();
        }

        public override void Clear()
        {
            base.Clear();
            UpdateSnowBorders();
            // Unsubscribes the handler added in the constructor, so a cleared mechanic no longer
            // reacts when the token moves.
            Token.VisualPositionChangedEvent -= UpdateVisual;
        }

        public override void Toggle()
        {
            // The value cycles 0→1→2→3→0. On a SnowToken the clamp turns that 0 into 1, so a snow
            // token never loses its last layer through the editor.
            int val = (IntValue + 1) % 4;
            IntValue = IsSnowToken ? Mathf.Clamp(val, 1, int.MaxValue) : val;
            M3Core.Instance.UIController.OnChange();
        }

        private bool IsSnowToken
        {
            get { return Token as SnowToken != null; }
        }

        public override bool OnPop()
        {
            // A token with no snow reports true at once, with no sound, hit or border update.
            if (IntValue <= 0)
            {
                return true;
            }

            M3Core.Instance.SoundController.Play(AbstractMechanicNode<SnowMechanicNode>.Instance.SnowCrack);
            Hit();
            Token.ShowDebrisTween(AbstractMechanicNode<SnowMechanicNode>.Instance.DebrisSnow);
            UpdateSnowBorders();
            UpdateSnowBordersAround(true);
            // After the hit, this returns true only if the value is now exactly zero.
            return (IntValue == 0);
        }

        public override int ContainerLevel()
        {
            // Returns the backing field directly instead of the IntValue property.
            return _intValue;
        }

        private void UpdateSnowBordersAround(bool force = false)
        {
            if (Token is GrassToken) return;
            UpdateSnowBordersAround(Token.Point, force);
        }

        private void UpdateSnowBordersAround(RectPoint p, bool force = false)
        {
            // Unless forced, this skips the refresh when this token has no snow. OnPop forces it
            // so neighbours redraw even after the last layer is gone.
            if (!force && IntValue == 0) return;

            var m3 = M3Core.Instance;
            var d = AbstractToken.directions;
            // Each pass looks at the point one step along direction i, and also that point one
            // step along the next direction. Four passes cover up to eight surrounding points.
            for (int i = 0; i < 4; i++)
            {
                AbstractToken t;
                m3.tokens.TryGetValue(p + d[i], out t);
                AbstractToken t2;
                m3.tokens.TryGetValue(p + d[i] + d[(i + 1) % 4], out t2);
                UpdateSnowBordersOf(t);
                UpdateSnowBordersOf(t2);
            }
        }

        static void UpdateSnowBordersOf(AbstractToken t)
        {
            // Skips empty points, tokens without snow and tokens still moving. A moving token's
            // borders would be drawn for a position it is leaving.
            if (t == null || (t["Snow"] <= 0) || t.IsMoving) return;
            t.GetMechanic<SnowIntMechanic>("Snow").UpdateSnowBorders();
        }

        private void UpdateSnowBorders()
        {
            if (Token is GrassToken) return;
            _snowBordersHandler.UpdateBorders();
        }

        private void UpdateVisual(bool isUpdateSelf, bool isUpdateAround, RectPoint[] points)
        {
            if (isUpdateSelf)
            {
                UpdateSnowBorders();
            }
            if (isUpdateAround)
            {
                UpdateSnowBordersAround();
            }
            if (points != null)
            {
                // Only the first point of the array is used, as a centre for an unforced neighbour
                // refresh.
                UpdateSnowBordersAround(points[0]);
            }
        }

        public void UpdateSnowView()
        {
            // A snow token without a blackie uses the plain snow (or grass) prefabs. Any other
            // token gets the snow-bank prefabs at z -0.3.
            if (IsEmptySnow)
            {
                var snows = (Token is GrassToken
                    ? AbstractMechanicNode<GrassMechanicNode>.Instance.Snows
                    : AbstractMechanicNode<SnowMechanicNode>.Instance.Snows
                );
                var z = Token is GrassToken ? -0.2f : -0.0003f;
                UpdateSnowPart(snows, z);
                return;
            }
            UpdateSnowPart(AbstractMechanicNode<SnowMechanicNode>.Instance.SnowsBanks, -0.3f);
        }

        private bool IsEmptySnow
        {
            get { var token = Token as AbstractSnowToken; return token != null && !token.HasBlackie; }
        }

        void UpdateSnowPart(Transform[] prefabs, float z)
        {
            AbstractToken t = Token;
            var parts = t.parts;
            var pool = M3Core.Instance.Pool;

            // The existing part is always despawned first, so the check below always finds the key
            // gone and respawns the sprite for the current value.
            if (parts.ContainsKey("snow"))
            {
                pool.Despawn(parts["snow"]);
                parts.Remove("snow");
            }

            if (t["Snow"] > 0 && !parts.ContainsKey("snow"))
            {
                // Value n uses prefabs[n - 1], for example value 2 gives index 1. Each prefab
                // array needs an entry for every positive value the token can hold.
                Transform snow = pool.Spawn(prefabs[t["Snow"] - 1]);
                snow.parent = t.transform;
                snow.ResetScale();
                snow.localPosition = new Vector3(0, 0, z);
                parts.Add("snow", snow);
            }
        }

        public int MinValue
        {
            get { return 1; }
        }
    }
}
