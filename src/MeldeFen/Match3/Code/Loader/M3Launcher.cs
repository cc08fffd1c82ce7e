using System.Collections;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Mock;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Standalone;
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Loader
{
    /// <summary>
    /// Start of the level editor scene: wires the scene's M3Core to the editor's M3UIController,
    /// goal list and helpers, then opens PuzzleName. The game wires the core in
    /// M3BoardViewHandler.InitM3 instead.
    /// </summary>
    public class M3Launcher : Singleton<M3Launcher>
    {
        public tk2dUIItem BoardUIItem;
        public Transform BoardRoot;
        public M3SoundController SoundController;
        public PiggyBankController PiggyBank;

        /// <summary>
        /// Level opened at start, from M3Puzzles.
        /// </summary>
        public string PuzzleName = "puzzle-1";

        /// <summary>
        /// Hero and hero level that the editor's Z key asks GameBalance to mock.
        /// </summary>
        public string TestHero;
        public int TestLevel = 1;

        /// <summary>
        /// Runs before every Start, so M3UIController.Start finds the core wired.
        /// </summary>
        private void Awake()
        {
            DOTween.Init(true, true, LogBehaviour.Default);

            var core = Singleton<M3Core>.Instance;
            core.InitMouseHandlers(BoardUIItem);
            core.Init(new string[0]);

            core.Logger = new NullLogger();
            core.Pool = new Prime31Pool();
            core.Control = new ClassicM3Control(core);
            core.Transform = BoardRoot;
            core.UIController = Singleton<M3UIController>.Instance;
            core.UITargets = new TargetWrappedItems();
            core.SoundController = SoundController;
            core.EditorUtils = new M3EditorUtils(core);
            core.Gravity = new M3Gravity(core);
            core.Scanner = new M3Scanner(core);
            core.PiggyBankController = PiggyBank;
            // The toolbar that M3UIController.Start builds puts cell marks through the board's cells.
            core.EditorUtils.LoadPuzzle(PuzzleName);
        }

        /// <summary>
        /// Loading refreshes the undo and redo buttons that M3UIController.Start makes, so the
        /// level is opened one frame later, after every Start.
        /// </summary>
        private IEnumerator Start()
        {
            yield return null;
            Singleton<M3Core>.Instance.EditorUtils.LoadPuzzle(PuzzleName);
        }
    }
}
