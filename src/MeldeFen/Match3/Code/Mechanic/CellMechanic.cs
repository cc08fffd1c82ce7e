/*
 * Base types for mechanics. AbstractMechanic gives access to the M3Core singleton and declares
 * virtual gameplay and editor hooks that do nothing or return a fixed value unless a subclass
 * overrides them; AbstractCellMechanic adds the cell the mechanic belongs to.
 */
using System;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using TokenColor = MeldeFen.Match3.Token.TokenColor;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Gamelogic.Grids;
using Random = UnityEngine.Random;
using JetBrains.Annotations;

namespace MeldeFen.Match3.Code.Mechanic {
    public abstract class AbstractCellMechanic : AbstractMechanic{
        protected readonly CellController Cell;
        protected AbstractCellMechanic(CellController cell){
            Cell = cell;
        }
    }

    public class AbstractMechanic {
        protected M3Core Core {
            get { return M3Core.Instance; }
        }

        /// <summary>
        /// Returns 0 unless a subclass overrides it.
        /// </summary>
        public virtual int ContainerLevel() {
            return 0;
        }

        /// <summary>
        /// Returns true unless a subclass overrides it.
        /// </summary>
        public virtual bool OnPop() {
            return true;
        }
        public virtual void ShiftToggle() {
        }
        /// <summary>
        /// Returns null unless a subclass overrides it.
        /// </summary>
        public virtual string SaveThisMechanicArgsImplicitly() {
            return null;
        }

        #region editor

        /// <summary>
        /// The editor hooks below are empty unless a subclass overrides them.
        /// </summary>
        public virtual void OnShiftPlus() {
        }

        public virtual void OnShiftMinus() {

        }

        public virtual void OnCtrlPlus() {

        }

        public virtual void OnCtrlMinus() {

        }

        public virtual void OnPageUp() {

        }

        public virtual void OnPageDown() {
        }

        public virtual void OnSelectedInToolbar() {

        }

        public virtual void RunOnEditorInsert() {
        }

        public virtual void FillHelpListImpl(Mock.HelpView.HelpData data) {
        }

        #endregion
    }
}
