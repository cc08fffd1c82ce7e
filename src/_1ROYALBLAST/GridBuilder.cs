/*
 * Builds a card-placement board. It makes six card templates, lays out a 9×9 grid of cells and a
 * finer 36×36 navigation grid over the same screen area, and deals four cards from a shuffled deck
 * into the slots. After that it reacts to background clicks. If a slot is selected, the click
 * places a copy of that slot's card on the clicked cell and swaps the slot's card for the next one
 * in the deck. With no selection, the click runs A* on the navigation grid toward the far corner
 * and leaves a mark on each step.
 */
using System.Collections.Generic;
using System.Linq;
using MeldeFen.Match3;
using MeldeFen.Match3.Utils;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using UnityEngine;
using UnityEngine.Serialization;

namespace _1ROYALBLAST {
    public class GridBuilder : MonoBehaviour {
        private const int Side = 9;

        private RectGrid<CellController> cells;
        private IMap3D<RectPoint> map;

        private RectGrid<RectPoint> navCells;
        private IMap3D<RectPoint> navMap;

        /// <summary>
        /// Navigation cells per play cell along each axis: 9 × 4 = 36 navigation cells per side,
        /// each 115 / 4 = 28.75 units wide, so both maps cover the same area.
        /// </summary>
        private const int navResolution = 4;

        private List<Card> deck = new List<Card>();

        private List<Card> cardsList;

        [FormerlySerializedAs("Cards")] public CardSlots cardSlots;

        private List<Transform> marks = new List<Transform>();
        /// <summary>
        /// Play-grid points that already hold a mark; the pathfinder treats every navigation cell
        /// inside them as blocked.
        /// </summary>
        private HashSet<RectPoint> markPoints = new HashSet<RectPoint>();

        private void Start() {
            Clear();
            LoadGrid();
        }

        private void Clear() { }

        private void LoadGrid() {
            cardsList = new List<Card>();
            // The starting dot pattern is rotated three times in turn, giving four patterns;
            // adding the two alternating patterns brings the total to six.
            int[] line = new int[4] {1, 1, 0, 0};
            List<int[]> horis = new List<int[]>();
            horis.Add(line);
            for (int i = 0; i < 3; i++) {
                horis.Add(horis.Last().RotateRight().ToArray());
            }


            int[] vert1 = new int[4] {1, 0, 1, 0};
            int[] vert2 = new int[4] {0, 1, 0, 1};

            int[][] vert = new[] {vert1, vert2};

            // Union compares arrays by reference, so all six arrays are kept; each card is parked
            // at x = -2000 and is only ever copied afterwards.
            foreach (int[] ints in horis.Union(vert)) {
                Card card = Instantiate(Singleton<Prefabs>.Instance.card);
                card.Init(ints);
                card.transform.SetLocalX(-2000f);
                cardsList.Add(card);
            }

            cells = RectGrid<CellController>.Rectangle(Side, Side);
            map = new RectMap(new Vector2(115f, 115f)).WithWindow(GeometryUtils.ScreenRect).AlignMiddleCenter(cells)
                .To3DXY();

            foreach (RectPoint cell in cells) {
                Transform cellObj = Instantiate(Singleton<Prefabs>.Instance.cell);
                cellObj.transform.localPosition = new Vector3(map[cell].x, map[cell].y, 1f);
                cellObj.name = cell.X + "," + cell.Y;
                cells[cell] = cellObj.GetComponent<CellController>();
                cells[cell].Point = cell;
            }

            navCells = RectGrid<RectPoint>.Rectangle(Side * navResolution, Side * navResolution);
            navMap = new RectMap(new Vector2(28.75f, 28.75f)).WithWindow(GeometryUtils.ScreenRect)
                .AlignMiddleCenter(navCells).To3DXY();

            foreach (RectPoint cell in navCells) {
                navCells[cell] = cell;
            }

            CreateDeck();

            // Deals the first four deck cards into four new slots; the deck starts with six cards,
            // so two remain for refills.
            for (int i = 0; i < 4; i++) {
                cardSlots.AddOne().Init(cardSlots, deck[0]);
                deck.RemoveAt(0);
            }

            tk2dUIItem uiItem = GetComponent<tk2dUIItem>();
            uiItem.OnClick += OnBgClick;
        }

        private void CreateDeck() {
            for (int i = 0; i < 1; i++) {
                foreach (Card card in cardsList) {
                    deck.Add(card);
                }
            }

            deck.Shuffle();
        }

        /// <summary>
        /// Places a quarter-scale mark at a navigation point and records the play cell it falls in,
        /// found by dividing the point by navResolution.
        /// </summary>
        private void SetMark(IMap3D<RectPoint> map, RectPoint point) {
            Transform o = Instantiate(Singleton<Prefabs>.Instance.mark);
            o.transform.localPosition = new Vector3(map[point].x, map[point].y, -0.1f);
            o.transform.SetScaleXY(0.25f, 0.25f);
            marks.Add(o);
            markPoints.Add(point / navResolution);
        }

        private void OnBgClick() {
            RectPoint clickedPoint = map[GridBuilderUtils.ScreenToWorld(gameObject, Input.mousePosition)];
            print("click" + clickedPoint);
            if (cardSlots.Selected != null) {
                // The selected card goes back to the end of the deck before the front card refills
                // the slot. With six cards and four slots, the deck therefore holds three at that
                // moment and is never empty when GetNextCard reads deck[0].
                SetPosition(Instantiate(cardSlots.Selected.CardRef), clickedPoint);
                PutCardBack();
                GetNextCard();
                cardSlots.Selected = null;
            } else {
                // With nothing selected, searches from the clicked cell scaled by 4 to navigation
                // point (32, 32), which is corner cell (8, 8) scaled by 4. Diagonal steps are
                // allowed, and marked play cells block the path except at the goal, so each path
                // obstructs later ones.
                navCells.SetNeighborsMainAndDiagonals();
                RectPoint goal = new RectPoint(Side - 1, Side - 1) * navResolution;
                foreach (RectPoint cell in Algorithms.AStar(navCells, clickedPoint * navResolution, goal,
                    (p1, p2) => p1.DistanceFrom(p2),
                    cell => !markPoints.Contains(cell / navResolution) || cell == goal,
                    (p1, p2) => p1.DistanceFrom(p2))) {
                    SetMark(navMap, cell);
                }
            }
        }

        private void PutCardBack() {
            deck.Add(cardSlots.Selected.CardRef);
            cardSlots.Selected.Clear();
        }

        private void GetNextCard() {
            cardSlots.Selected.Init(deck[0]);
            deck.RemoveAt(0);
        }

        private void SetPosition(Card card, RectPoint point) {
            // Vector3.back puts the card one unit lower in z than the map point of its cell.
            card.transform.position = map[point] + Vector3.back;
        }

        void Update() {
            if (Input.GetKeyDown(KeyCode.Q)) { }
        }
    }
}
