/*
 * Implements a 2x2 fixed blocker that is worn down by popping each of its colors once and then
 * explodes across the board. When added to the model it fills the other three cells of its square
 * with BoomBoxPart tokens that point back to it. Each new pop context strikes its color from
 * _colors, if still present, and hides that color's part. Once one color remains and a pop of that
 * color arrives, the box can be removed, and removal by pop triggers Boom. Explosions are queued
 * through a static stack shared by all boxes, so a box set off during another's explosion waits
 * for that PopTokens sequence to complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using static M3Core;
using TMPro;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
    public class BoomBox : AbstractToken
    {
        /// <summary>
        /// Footprint size; IterateOverAreaPoints spans Point.X to Point.X+1 and Point.Y to
        /// Point.Y+1.
        /// </summary>
        private readonly RectPoint _size = new RectPoint(2, 2);
        /// <summary>
        /// Parts placed by the last UpdateArea; emptied at the start of each rebuild.
        /// </summary>
        private readonly HashSet<BoomBoxPart> _area = new HashSet<BoomBoxPart>();
        public BoomBoxPart tokenPart;
        public List<UnityEngine.GameObject> colorParts;
        public List<UnityEngine.GameObject> colorParts4;
        private List<UnityEngine.GameObject> _colorParts;
        public UnityEngine.GameObject bg;
        public UnityEngine.GameObject bg4;
        /// <summary>
        /// Colors still to be popped; null until InitColors runs from Clear or from the editor
        /// color-count event.
        /// </summary>
        HashSet<TokenColor> _colors = null;
        /// <summary>
        /// Context last consumed by PopImpl; it keeps one context from striking more than one
        /// color, makes CanBeRemovedByThisPop refuse that context, and is passed to the part cells
        /// when the box explodes.
        /// </summary>
        private PopContext _lastTrayTokenPopContext;

        /// <summary>
        /// Queue of boxes waiting to explode, shared by every BoomBox; Boom runs the top entry
        /// next, and Clear on any box empties it.
        /// </summary>
        private static readonly Stack<BoomBox> Stack = new Stack<BoomBox>();

        /// <summary>
        /// Restores the full color set and its visuals. There are five colors with colorParts and
        /// bg, or, when Core.colors is 4 or fewer, Yellow is dropped and colorParts4 and bg4 are
        /// used. Every part in the chosen list is shown again, so parts hidden by earlier pops come
        /// back.
        /// </summary>
        private void InitColors()
        {
            bg.SetActive(false);
            bg4.SetActive(false);
            _colors = new HashSet<TokenColor>
            {
                TokenColor.Red, TokenColor.Green, TokenColor.Blue, TokenColor.Purple, TokenColor.Yellow
            };
            _colorParts = Core.colors <= 4 ? colorParts4 : colorParts;
            _colorParts.ForEach(o => o.SetActive(true));
            if (Core.colors <= 4)
            {
                _colors.Remove(TokenColor.Yellow);
                bg4.SetActive(true);
            }
            else
            {
                bg.SetActive(true);
            }
        }

        private void OnEnable()
        {
            // Handlers attached here are detached in OnDisable, so a disabled instance gets no
            // model, toolbar or editor events.
            OnRemovedFromModelEvent += OnRemoved;
            OnAddedToModelEvent += OnAdded;
            UpdateForToolbarTileViewEvent += UpdateToolbarTile;
            Core.ChangedNumbersOfColorsInEditor += OnChangedNumbersOfColors;
            OnRemovedByPopEvent += RemovedByPop;
        }

        private void OnDisable()
        {
            OnRemovedFromModelEvent -= OnRemoved;
            OnAddedToModelEvent -= OnAdded;
            UpdateForToolbarTileViewEvent -= UpdateToolbarTile;
            Core.ChangedNumbersOfColorsInEditor -= OnChangedNumbersOfColors;
            OnRemovedByPopEvent -= RemovedByPop;
        }

        private void RemovedByPop()
        {
            Boom();
        }

        private void OnChangedNumbersOfColors()
        {
            InitColors();
        }

        private void UpdateToolbarTile()
        {
            // Toolbar view: hides the counter, halves the background sprite and moves the color
            // group to a fixed offset at half scale.
            transform.Find("Counter").gameObject.SetActive(false);
            var bg = transform.Find("Bg");
            bg.GetComponent<tk2dBaseSprite>().scale = UnityEngine.Vector3.one * .5f;
            bg.ResetLocalPosition();
            var localPosition = new UnityEngine.Vector3(-29, -27.5f, -10);
            var localScale = new UnityEngine.Vector3(.5f, .5f, 1);
            var colors = transform.Find("Bg/Colors");
            colors.localPosition = localPosition;
            colors.localScale = localScale;
        }

        private void OnAdded()
        {
            UpdateArea();
        }

        private void OnRemoved()
        {
            // Removal only clears the three part cells and places no new parts.
            UpdateArea(true);
        }

        public override bool IsFixed
        {
            get { return true; }
        }

        public override bool IsInteractive
        {
            get { return false; }
        }

        public override bool CanBeRemovedByThisPop
        {
            get
            {
                // True only when exactly one color remains, the current pop has that color,
                // PopImpl has not already used this context, and the box is free. Example: with
                // colors {Blue}, a blue pop from a new context can remove it; a red pop, or the
                // same context again, cannot.
                return _colors.Count <= 1 && _colors.Contains(popContext.GetColor()) && _lastTrayTokenPopContext != popContext && IsFree;
            }
        }

        public override void Clear()
        {
            base.Clear();
            InitColors();
            Stack.Clear();
        }

        private void UpdateArea(bool onlyClear = false)
        {
            _area.Clear();
            IterateOverAreaPoints(onlyClear, UpdateAreaPoint);
        }

        private void IterateOverAreaPoints(bool onlyClear, Action<bool, int, int> updateAreaPoint)
        {
            for (var i = Point.X; i < Point.X + _size.X; i++)
            {
                for (var j = Point.Y; j < Point.Y + _size.Y; j++)
                {
                    updateAreaPoint(onlyClear, i, j);
                }
            }
        }

        /// <summary>
        /// Handles one footprint point. It skips the box's own point and any missing or invisible
        /// cell. Otherwise it removes the token there and, unless only clearing, adds a part built
        /// from tokenPart and linked to this box. Example: a box at (3,5) puts parts on (3,6),
        /// (4,5) and (4,6).
        /// </summary>
        private void UpdateAreaPoint(bool onlyClear, int x, int y)
        {
            var rectPoint = new RectPoint(x, y);
            if (rectPoint == Point)
            {
                return;
            }

            if (!Core.Cells.ContainsKey(rectPoint) || !Core.Cells[rectPoint].IsVisible)
            {
                return;
            }

            Core.RemoveByPoint(rectPoint);
            if (!onlyClear)
            {
                var part = (BoomBoxPart)Core.AddByPoint(rectPoint, tokenPart);
                part.Init(this);
                _area.Add(part);
            }
        }

        protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
        {
            if (IsFree)
            {
                set.Add(this);
            }
        }

        /// <summary>
        /// Strikes a color for an explicitly given context instead of this token's own popContext.
        /// </summary>
        public void PartPop(PopContext context)
        {
            PopImpl(context);
        }

        protected override void OnPop()
        {
            PopImpl(popContext);
        }

        private void PopImpl(PopContext context)
        {
            // A context reaching the box more than once strikes only one color.
            if(_lastTrayTokenPopContext == context)
            {
                return;
            }

            _lastTrayTokenPopContext = context;
            
            TokenColor color = context.GetColor();
            if (_colors.Contains(color))
            {
                _colors.Remove(color);
                // Color parts are indexed by the color's numeric value minus one.
                _colorParts[(int)color - 1].gameObject.SetActive(false);
                Core.SoundController.Play(NutMechanicNode.Instance.NutCrackSound);
            }
        }

        private void Boom()
        {
            // Another explosion is in progress, so this box is queued and returns; the OnComplete
            // chain below runs it later. A box already in the stack is being resumed, so it goes
            // on.
            if (Stack.Count > 0 && !Stack.Contains(this))
            {
                Stack.Push(this);
                return;
            }
            Stack.Push(this);
            print("BOOOM! " + Point);

            // Pops the three part cells with the last consumed context before the board-wide pop.
            var points = new[]
            {
                Point + RectPoint.North, Point + RectPoint.East,
                Point + RectPoint.North + RectPoint.East
            };
            foreach (var point in points)
            {
                if (Core.Cells.ContainsKey(point))
                {
                    Core.Cells[point].OnPop(_lastTrayTokenPopContext);
                }
            }
            var visibleCellPoints = Core.Cells.Values
                .Where(cell => cell.IsVisible)
                .Select(cell => cell.Point);
            // Point goes in first, then every visible cell point. RemoveMyPoints on this box and
            // on every other BoomBox then strips each 2x2 footprint, so the board-wide pop spares
            // all boxes.
            var set = new OrderedSet<RectPoint>{Point};
            set.AddRange(visibleCellPoints);
            var except = set;
            RemoveMyPoints(except);
            var boomBoxes = Core.tokens.Values.OfType<BoomBox>().Except(new[] {this}).ToList();
            foreach (var box in boomBoxes)
            {
                box.RemoveMyPoints(except);
            }

            var boomBox = this;
            var bombReadyTokens = new HashSet<AbstractToken>();
            bombReadyTokens.AddRange(Core.GetBombReadyTokensByPoints(except));
            // Pops what lies on the remaining points, with the bomb-ready tokens there locked,
            // neighbours unaffected and this box as host.
            var sequence = Core.PopTokens(
                new PopContext
                {
                    points = except,
                    tokens = Core.Lock(bombReadyTokens, "Lock"),
                    affectNeighbours = false,
                    isDoubleRainbow = true,
                    host = boomBox
                });
                
            sequence.OnComplete(() =>
            {
                // Stack enumerates from the top, so filtering out this box, reversing and pushing
                // back keeps the same order without it. Example: top-to-bottom C, this, A gives
                // list A, C, and pushing rebuilds top C; C then explodes.
                var remaining = Stack.Where(b => b != boomBox).Reverse().ToList();
                Stack.Clear();
                remaining.ForEach(b => Stack.Push(b));
                if(Stack.Count > 0){
                    Stack.Peek().Boom();
                }
            });
        }

        /// <summary>
        /// Strips this box's four footprint points from the given set.
        /// </summary>
        private void RemoveMyPoints(OrderedSet<RectPoint> points)
        {
            points.Remove(Point);
            points.Remove(Point + RectPoint.North);
            points.Remove(Point + RectPoint.East);
            points.Remove(Point + RectPoint.North + RectPoint.East);
        }
    }
}
