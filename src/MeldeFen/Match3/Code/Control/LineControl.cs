using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.M3Line.Code;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mock;
using MeldeFen.Match3.Mechanic.Logic;
using MeldeFen.Match3.Token;
using MeldeFen.TK2DEasyBinding.MonoView;
using UnityEngine;

namespace MeldeFen.Match3.Code.Control
{
    /// <summary>
    /// The line mode: heroes, one per piece colour, fight a row of enemies. Popped pieces damage
    /// the enemies one after another and charge the hero of their colour. A level's goal is either
    /// its enemies or a number of points.
    /// </summary>
    public class LineControl : AbstractMonoView<LineControl>
    {
        private readonly List<EnemyController> _enemies = new List<EnemyController>();

        private List<HeroController> _heroes;

        /// <summary>
        /// The level's enemies in fighting order.
        /// </summary>
        public List<EnemyController> Enemies
        {
            get { return _enemies; }
        }

        /// <summary>
        /// The node's hero prefabs, made once, at level 1 of the game balance.
        /// </summary>
        private List<HeroController> Heroes
        {
            get
            {
                if (_heroes == null)
                {
                    _heroes = new List<HeroController>();
                    foreach (var prefab in LineMechanicNode.Instance.Heroes)
                    {
                        var hero = Instantiate(prefab, transform);
                        hero.HeroData = SimpleSingleton<GameBalance>.Instance.GetMockHeroByLevel(prefab.name, 1);
                        _heroes.Add(hero);
                    }
                }
                return _heroes;
            }
        }

        /// <summary>
        /// The line sprites are named after the colour they show.
        /// </summary>
        public string GetSpriteNameByColor(TokenColor color)
        {
            return color.ToString();
        }

        /// <summary>
        /// A colour without a hero gets the node's empty hero, which has no bonus.
        /// </summary>
        public HeroController GetHeroByColor(TokenColor color)
        {
            var hero = Heroes.FirstOrDefault(h => h.Color == color);
            return hero != null ? hero : LineMechanicNode.Instance.EmptyHeroController;
        }

        /// <summary>
        /// Replaces the enemies with copies of the given prefabs, in order.
        /// </summary>
        public void LoadEnemies(List<EnemyController> prefabs)
        {
            foreach (var enemy in _enemies)
            {
                Destroy(enemy.gameObject);
            }
            _enemies.Clear();
            foreach (var prefab in prefabs)
            {
                _enemies.Add(Instantiate(prefab, transform));
            }
            UpdateEnemyView();
        }

        /// <summary>
        /// The damage goes to the first living enemy and what is left over to the next; each kill
        /// counts towards the Enemies goal.
        /// </summary>
        public void DamageEnemy(int damage)
        {
            foreach (var enemy in _enemies)
            {
                if (damage <= 0)
                {
                    break;
                }
                if (enemy.IsDead)
                {
                    continue;
                }
                damage = enemy.Damage(damage);
                if (enemy.IsDead)
                {
                    M3Core.Instance.PuzzleValues.IncTarget(PuzzleTargetType.Enemies, TokenColor.All, 1);
                }
            }
            UpdateEnemyView();
        }

        /// <summary>
        /// Only the enemy under attack is shown; the editor's enemy list is refreshed when present.
        /// </summary>
        public void UpdateEnemyView()
        {
            var current = _enemies.FirstOrDefault(e => !e.IsDead);
            foreach (var enemy in _enemies)
            {
                enemy.gameObject.SetActive(enemy == current);
                enemy.UpdateView();
            }

            var mockUI = FindObjectOfType<LineControlMockUI>();
            if (mockUI != null)
            {
                mockUI.UpdateEnemiesDetailsView(_enemies);
            }
        }

        public PuzzleTargetInst FindPointsTarget()
        {
            return M3Core.Instance.targets.Find(t => t.Type == PuzzleTargetType.Points);
        }

        public PuzzleTargetInst FindEnemiesTarget()
        {
            return M3Core.Instance.targets.Find(t => t.Type == PuzzleTargetType.Enemies);
        }

        /// <summary>
        /// Switches the level's goal between enemies and points. Enemies become a points goal of
        /// their total health that keeps their args, so switching back brings the same enemies.
        /// A points goal without kept args switches to one enemy of each kind the node has, given
        /// the extra args.
        /// </summary>
        public void ToggleEnemies_Points(Dictionary<string, int> args = null)
        {
            var core = M3Core.Instance;
            var enemiesTarget = FindEnemiesTarget();
            var pointsTarget = FindPointsTarget();
            core.targets.Remove(enemiesTarget);
            core.targets.Remove(pointsTarget);

            if (enemiesTarget != null)
            {
                pointsTarget = PuzzleTargetInst.GetByType(PuzzleTargetType.Points);
                pointsTarget.amount = _enemies.Sum(e => e.MaxHealth);
                pointsTarget.argsList = enemiesTarget.GetArgsList();
                core.targets.Add(pointsTarget);
                LoadEnemies(new List<EnemyController>());
            }
            else
            {
                var enemiesArgs = pointsTarget != null && pointsTarget.argsList.Count > 0
                    ? pointsTarget.argsList
                    : LineMechanicNode.Instance.Enemies.Select(prefab => NewEnemyArgs(prefab, args)).ToList();
                core.targets.Add(PuzzleTargetInst.GetByJson(new PuzzleTarget
                {
                    type = PuzzleTargetType.Enemies,
                    amount = enemiesArgs.Count,
                    argsList = enemiesArgs
                }));
            }

            core.SetTargetsText();
            core.UIController.OnChange();
        }

        private static JsonTargetArgs NewEnemyArgs(EnemyController prefab, Dictionary<string, int> args)
        {
            var enemyArgs = prefab.GetArgs();
            if (args != null)
            {
                foreach (var pair in args)
                {
                    enemyArgs.ints[pair.Key] = pair.Value;
                }
            }
            return enemyArgs;
        }
    }
}
