/*
 * Runs a 4×4 sliding-merge board. It builds the cells and seeds three tokens. Each swipe slides
 * and merges tokens, spends a move, spawns a token and checks for game over. Board state is
 * mirrored in the tokens dictionary and in each cell's token field, which AddTokenToModel and
 * RemoveTokenFromModel keep in step. A swipe is ignored while the previous swipe's DOTween
 * sequence has not been killed. Results go out through static events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using MeldeFen.Match3.Utils;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using UnityEngine;
using _3000Packman;
using DG.Tweening;
using State;

namespace _2048 {
    public class Grid2048 : MonoBehaviour {
        private const int Side = 4;

        public RectGrid<Cell2048> cells;
        private IMap3D<RectPoint> map;

        public Transform cellPrefab;
        public Token2048 tokenPrefab;

        public AudioClip woosh;
        public AudioClip bgMusic;

        /// <summary>
        /// Mirrors the token field of each cell; GetEmptyCells reads only this dictionary, so both
        /// must change together.
        /// </summary>
        private Dictionary<RectPoint, Token2048> tokens = new Dictionary<RectPoint, Token2048>();

        /// <summary>
        /// Each swipe that moves at least one token spends one move; when this reaches zero the
        /// game ends.
        /// </summary>
        private int movesLeft = 200;
        
        private int[] dummyArray = new[] { 0, 1, 2, 3 };

        private Sequence seq;

        void Start() {
            LoadGrid();
            AbstractLazySingleton<AudioManager>.Instance.PlayInBackground(0, bgMusic);
        }

        
        private void LoadGrid() {
            // Cell pitch follows the prefab's X scale; for example, 115 × 0.8 = 92 units.
            float cellSize = 115f * cellPrefab.localScale.x;
            cells = RectGrid<Cell2048>.Rectangle(Side, Side);
            map = new RectMap(new Vector2(cellSize, cellSize)).WithWindow(GeometryUtils.ScreenRect)
                .AlignMiddleCenter(cells)
                .To3DXY();

            foreach (RectPoint cell in cells) {
                Transform cellObj = Instantiate(cellPrefab);
                // Each row gets its own depth, with row 3 at z = 1.003, so no two rows share a z
                // value.
                cellObj.transform.localPosition = new Vector3(map[cell].x, map[cell].y, 1f + .001f * cell.Y);
                cellObj.name = cell.X + "," + cell.Y;
                cells[cell] = cellObj.GetComponent<Cell2048>();
                cells[cell].point = cell;
            }
            
            // Seeds three tokens in column 0: two taken straight from the prefab and one set to
            // value 2.
            PutOnBoard(new RectPoint(), SpawnToken());
            PutOnBoard(new RectPoint(0, 1), SpawnToken());
            PutOnBoard(new RectPoint(0, 2), CreateToken(2));
        }

        private Token2048 SpawnToken() {
            return Instantiate(tokenPrefab);
        }

        public void SwipeX(Vector3 diff) {
            SwipeByX(RectPoint.East, Math.Sign(diff.x));
        }

        public void SwipeY(Vector3 diff) {
            SwipeByX(RectPoint.North, Math.Sign(diff.y), true);
        }

        private void SwipeByX(RectPoint vector, int sign, bool swapXY = false) {
            // Sign +1 scans indices 3, 2, 1, 0 and sign -1 scans 0 to 3, so each line is walked
            // starting from the edge the tokens slide toward; for Y swipes, i is the column and j
            // runs along Y.
            IEnumerable<int> reverseCollection = sign > 0 ? dummyArray.Reverse() : dummyArray;
            int[] collection = reverseCollection as int[] ?? reverseCollection.ToArray();
            RectPoint shift = vector * sign;

            if (seq != null) {
                return;
            }

            seq = DOTween.Sequence();
            seq.OnKill(() => { seq = null; });

            int movesCounter = 0;
            for (int i = 0; i < Side; i++) {
                // Within a line, emptyCount is how far the current token must slide: the gaps
                // passed so far plus the tokens merged away. canBeJoined is the last token placed
                // in this line, and it is the only one the current token may merge with.
                int emptyCount = 0;
                Token2048 canBeJoined = null;
                foreach (int j in collection) {
                    RectPoint tempPoint = swapXY ? new RectPoint(i, j) : new RectPoint(j, i);
                    Cell2048 cell = cells[tempPoint];
                    if (cell.token == null) {
                        emptyCount++;
                        continue;
                    } 
                    
                    Token2048 currentToken = cell.token;

                    bool incValue = false;
                    // On equal values the earlier token is despawned, its cell counts as one more
                    // gap, and canBeJoined resets so the merged token cannot merge again this
                    // swipe. For example, row [1, 1, _, 2] swiped east: the 2 stays, the 1 at x =
                    // 1 slides to x = 2, then the 1 at x = 0 merges with it and slides to x = 2.
                    if (canBeJoined != null && canBeJoined.Value == currentToken.Value) {
                        RemoveTokenFromBoard(canBeJoined.point);
                        emptyCount++;
                        incValue = true;
                    }

                    if (emptyCount > 0) {
                        MoveToken(tempPoint, shift * emptyCount, currentToken, incValue);
                        movesCounter++;
                    }
                    
                    canBeJoined = incValue ? null : currentToken;
                }
            }

            // A swipe that moves nothing costs no move and spawns nothing. Otherwise a full board
            // ends the game. If there is room, a token of value 2 (one time in ten) or 1 is
            // spawned, and the game ends if moves ran out or nothing can move.
            if (movesCounter > 0) {
                print("MOVE DONE");
                movesLeft = Mathf.Clamp(movesLeft - 1, 0, int.MaxValue);
                OnMoveDoneEvent(movesLeft);
                AbstractLazySingleton<AudioManager>.Instance.PlayOneShot(woosh, 0.2f);
                bool goNext = GetEmptyCells().Count > 0;
                if (goNext) {
                    PutOnBoard(RandomCell(), CreateToken(UnityEngine.Random.Range(0f, 1f) > 0.9f ? 2 : 1));
                    if (movesLeft > 0) {
                        if (CountPossibleMoves() <= 0) {
                            GameOver();
                        }
                    } else {
                        GameOver();
                        return;
                    }
                } else {
                    GameOver();
                }
            }
        }

        /// <summary>
        /// Counts tokens that have an empty or equal-valued orthogonal neighbour; zero means no
        /// swipe can change the board.
        /// </summary>
        int CountPossibleMoves() {
            return cells.Count(point =>
                cells[point].token != null && cells[point].GetNeighbours(this).Any(nCell => {
                    return nCell.token == null ||
                           nCell.token.Value == cells[point].token.Value;
                }));
        }
        
        public void GameOver() {
            print("game over");
            OnGameOverEvent();
        }

        /// <summary>
        /// Updates the model first, so canBeJoined.point already names the token's new cell, then
        /// raises the value if merging and starts a 0.2 s move.
        /// </summary>
        private Tween MoveToken(RectPoint point, RectPoint shift, Token2048 token, bool incValue) {
            RemoveTokenFromModel(point);
            
            RectPoint newPoint = point + shift;
            AddTokenToModel(newPoint, token);
            if (incValue) {
                token.IncValue();
            }

            Tween tween = SetTokenVisualPosition(newPoint, token, true);
            return tween;
        }

        private Token2048 CreateToken(int value) {
            Token2048 newToken = SpawnToken();
            newToken.Value = value;
            return newToken;
        }

        private void PutOnBoard(RectPoint point, Token2048 token) {
            SetTokenVisualPosition(point, token);
            Constants.ShakeScale(2, token.transform);
            AddTokenToModel(point, token);
        }

        /// <summary>
        /// Callers must first make sure an empty cell exists; with none, emptyCells[0] throws.
        /// </summary>
        private RectPoint RandomCell() {
            List<RectPoint> emptyCells = GetEmptyCells();
            emptyCells.Shuffle();
            return emptyCells[0];
        }

        private List<RectPoint> GetEmptyCells() {
            return cells.Where(point => !tokens.ContainsKey(point)).ToList();
        }

        /// <summary>
        /// Animated moves return their tween, while instant moves return null.
        /// </summary>
        private Tween SetTokenVisualPosition(RectPoint point, Token2048 token, bool isAnimated = false) {
            if (isAnimated) {
                return token.transform.DOMove(map[point] + Vector3.back, .2f);
            }
            
            token.transform.position = map[point] + Vector3.back;
            return null;
        }

        private void AddTokenToModel(RectPoint point, Token2048 token) {
            tokens[point] = token;
            token.point = point;
            cells[point].token = token;
        }

        private void RemoveTokenFromModel(RectPoint point) {
            tokens.Remove(point);
            cells[point].token = null;
        }

        /// <summary>
        /// The point must hold a token, because the dictionary lookup throws otherwise; the object
        /// goes back to the TrashMan pool before the model entries are cleared.
        /// </summary>
        private void RemoveTokenFromBoard(RectPoint point) {
            DespawnToken(tokens[point]);
            RemoveTokenFromModel(point);
        }

        private void DespawnToken(Token2048 token2048) {
            TrashMan.despawn(token2048.gameObject);
        }
        
        
        public static event Action<int> IncValueEvent;
        
        public static event Action GameOverEvent;

        public static event Action<int> MoveDoneEvent;
        
        
        public static void OnIncValueEvent(int newValue) {
            IncValueEvent?.Invoke(newValue);
        }
        
        private static void OnGameOverEvent() {
            GameOverEvent?.Invoke();
        }

        private static void OnMoveDoneEvent(int movesLeft) {
            MoveDoneEvent?.Invoke(movesLeft);
        }
    }
}
