/*
 * Contract for a match-three board controller: it takes touches through ITouchHandler, manages
 * hint and shake waiting, builds bombs from matched token lists, removes matches of three, runs
 * pop updates, and supplies the folders, token makers, side and tile names used to load puzzles
 * and editor mockups.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Grids;
using static M3Core;

namespace MeldeFen.Match3.Code.Control
{
    public interface IControl : ITouchHandler
    {
        void SetUpWaitingForShake();
        
        void StopHintAnimation();
        
        void StopWaitingForHint();
    
        void OnFixedUpdate();

        /// <summary>
        /// IsCreatesBomb below takes the same list and host, without the collateral bomb list.
        /// </summary>
        AbstractBomb CreateBomb(List<AbstractToken> list, AbstractToken host, List<AbstractToken> collateralBombs);

        bool IsCreatesBomb(List<AbstractToken> list, AbstractToken host);

        float GetDelayToToken(AbstractToken t1, AbstractToken t2, PopContext ctx);
        void RemoveMatchesBy3(bool keepFixedColors = false);

        bool IsGoodBoard();
        
        void Update_Pop();

        void Clear();

        void ResetCheck();

        string FolderName { get; } 

        /// <summary>
        /// Token makers are keyed by string; each value is a delegate returning an AbstractToken.
        /// </summary>
        IEnumerable<KeyValuePair<string, Func<AbstractToken>>> TokenMakers { get; }

        string NodesFolder { get; } 

        int Side { get; } 

        void OnPuzzleLoaded();

        void OnTokenSelected(RectPoint point, bool value);

        void ClearBombsOnWin();

        void EnsureMoveAvailable();

        void AddMockupUIItems();
        bool CanAffectOnPop(RectPoint point, RectPoint direction);

        void OnLoadUIMockup();

        void UpdateRainbowView();

        NewPuzzleJson CreateEmptyPuzzle();

        int[] GetSpriteIds(tk2dBaseSprite sprite);

        string[] GetTileNames();
        void NextMove();
    }
}
