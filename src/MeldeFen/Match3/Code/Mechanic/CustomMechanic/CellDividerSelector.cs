/*
 * Editor handle for the divider between two neighbouring cells, _p1 and _p2. It is placed and
 * rotated on a cell, reads the divider level from both cells' CellDividers mechanics, and changes
 * the level through a ChangeDividerLevelCommand run by the core's command manager. Placing it on a
 * pair with no border adds a first level at once.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.M3EditorUI;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.CustomMechanic
{
    public class CellDividerSelector
    {
        public Transform Instance;
        private RectPoint _p1;
        private RectPoint _p2;

        public void SetPosition(CellController cell, int index, RectPoint p1, RectPoint p2)
        {
            _p1 = p1;
            _p2 = p2;
            Instance.transform.position = cell.transform.position;
            // Each index step turns the handle a further -90 degrees about Z; for example, index 2
            // gives -180.
            Instance.transform.SetRotationZ(-90 * index);
            AddFirstLevelAutomatically();
        }

        private void AddFirstLevelAutomatically()
        {
            if (!CellDividersMechanicNode.IsThereBorderBetween(_p1, _p2))
            {
                // A negative InitBorderValue gives a delta of 4; otherwise the delta is one more
                // than it, so a value of 1 gives 2.
                if (CellDividersMechanicNode.InitBorderValue < 0)
                {
                    ChangeValue(4);
                }
                else
                {
                    ChangeValue(CellDividersMechanicNode.InitBorderValue + 1);
                }
            }
        }

        public void SetVisible(bool isVisible)
        {
            Instance.gameObject.SetActive(isVisible);
        }

        public void ChangeValue(int delta)
        {
            Singleton<M3Core>.Instance.EditorUtils.CommandManager.ExecuteCmd(new ChangeDividerLevelCommand(_p1, _p2, delta));
        }

        public int GetValue()
        {
            if (CellDividersMechanicNode.IsThereBorderBetween(_p1, _p2))
            {
                CellController cell1 = Singleton<M3Core>.Instance.Cells[_p1];
                CellController cell2 = Singleton<M3Core>.Instance.Cells[_p2];

                var firstMechanic = (CellDividersMechanic) cell1.TryGetMechanic("CellDividers");
                var secondMechanic = (CellDividersMechanic) cell2.TryGetMechanic("CellDividers");

                // A side without the mechanic reads -1, and the larger side wins; for example, b1
                // = 2 and b2 = -1 return 2.
                int b1 = firstMechanic == null ? -1 : firstMechanic.GetBorderLivesWith(_p2);
                int b2 = secondMechanic == null ? -1 : secondMechanic.GetBorderLivesWith(_p1);

                MonoBehaviour.print("b1:b2 " + b1 + ":" + b2);

                return Mathf.Max(b1, b2);
            }

            else
            {
                return 0;
            }
        }

        public void Remove()
        {
            if (CellDividersMechanicNode.IsThereBorderBetween(_p1, _p2))
            {
                CellController cell1 = Singleton<M3Core>.Instance.Cells[_p1];
                CellController cell2 = Singleton<M3Core>.Instance.Cells[_p2];

                var firstMechanic = (CellDividersMechanic) cell1.TryGetMechanic("CellDividers");
                var secondMechanic = (CellDividersMechanic) cell2.TryGetMechanic("CellDividers");

                // Each side removes the border by the offset toward the other cell, then
                // CellDividersMechanicNode.UpdateDividers runs. Unlike ChangeValue, this does not
                // go through the command manager.
                if (firstMechanic != null)
                {
                    firstMechanic.RemoveBorder(_p2 - _p1);
                }

                if (secondMechanic != null)
                {
                    secondMechanic.RemoveBorder(_p1 - _p2);
                }

                CellDividersMechanicNode.UpdateDividers();
            }
        }
    }
}
