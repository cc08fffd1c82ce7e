using System.Collections.Generic;
using Assets.Scripts.Json;
using UnityEngine;

namespace MeldeFen.M3Line.Code
{
    /// <summary>
    /// An enemy of the line mode. Popped pieces damage the enemies in turn; the level's args give
    /// each its kind (the class name) and health, and extra values are kept as they were loaded.
    /// </summary>
    public class EnemyController : MonoBehaviour
    {
        public int MaxHealth;

        public tk2dTextMesh HealthText;

        private JsonTargetArgs _args = new JsonTargetArgs();

        public int Health { get; private set; }

        public bool IsDead
        {
            get { return Health <= 0; }
        }

        /// <summary>
        /// Takes up to the enemy's health and returns the damage left over.
        /// </summary>
        public int Damage(int damage)
        {
            var taken = Mathf.Min(damage, Health);
            Health -= taken;
            UpdateView();
            return damage - taken;
        }

        public virtual JsonTargetArgs GetArgs()
        {
            var args = new JsonTargetArgs
            {
                ints = new Dictionary<string, int>(_args.ints),
                strings = new Dictionary<string, string>(_args.strings)
            };
            args.strings["type"] = GetType().Name;
            args.ints["maxHealth"] = MaxHealth;
            return args;
        }

        /// <summary>
        /// A missing health keeps the prefab's; the enemy starts at full health.
        /// </summary>
        public virtual void LoadArgs(JsonTargetArgs args)
        {
            _args = args;
            int maxHealth;
            if (args.ints.TryGetValue("maxHealth", out maxHealth))
            {
                MaxHealth = maxHealth;
            }
            Health = MaxHealth;
            UpdateView();
        }

        public void UpdateView()
        {
            if (HealthText != null)
            {
                HealthText.text = Health + "/" + MaxHealth;
            }
        }
    }
}
