/*
 * Saves and restores the enemy set for an enemies puzzle target. GetArgsList adds the args of the
 * first amount enemies held by LineControl to the base list. LoadArgs builds LineControl's enemies
 * from the prefabs named by each arg's "type" string, gives each loaded enemy its matching arg,
 * and then refreshes the enemy view. The remaining count comes from the core's recorded targets
 * for the Enemies type.
 */
using System;
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Core;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.M3Line.Code;
using MeldeFen.TK2DEasyBinding.MonoView;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class EnemiesTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type{ get { return PuzzleTargetType.Enemies; } }

        public override Func<object> IconGO
        {
            get { return () => { return LineMechanicNode.Instance.EnemyTargetIcon; }; }
        }

        public override List<JsonTargetArgs> GetArgsList()
        {
            var list = base.GetArgsList();
            var enemies = LineControl.Instance.Enemies;
            // Enemies are read by position from 0 up to amount, so LineControl must already hold
            // at least amount enemies when this runs.
            for(var i = 0; i < amount; i ++)
            {
                if(i == 0)
                {
                    UnityEngine.MonoBehaviour.print(enemies[0].GetArgs().ints.Count);
                }
                list.Add(enemies[i].GetArgs());
            }
            return list;
        }

        public override void LoadArgs(PuzzleTarget json)
        {
            base.LoadArgs(json);
            var lineMechanicNode = LineMechanicNode.Instance;
            var lineControl = LineControl.Instance;
            var enemies = new List<EnemyController>();
            foreach(var arg in argsList)
            {
                enemies.Add(lineMechanicNode.GetEnemyPrefabByName(arg.strings["type"]));
            }
            lineControl.LoadEnemies(enemies);
            UnityEngine.MonoBehaviour.print("LOAD " + enemies.Count);
            var enemyPrefabs = lineControl.Enemies;
            // Enemies and argsList are paired by index, so argsList must have at least as many
            // entries as LineControl holds enemies. With 3 args, the enemies at 0, 1 and 2 receive
            // args 0, 1 and 2.
            for(var i = 0; i < enemyPrefabs.Count; i ++)
            {
                var e = enemyPrefabs[i];
                e.LoadArgs(argsList[i]);
            }
            // The view is refreshed only after every enemy has its args, so it shows the loaded
            // state.
            LineControl.Instance.UpdateEnemyView();
        }

        public override int CountTargets()
        {
            return GetFromCoreTargets(Type);
        }
    }
}
