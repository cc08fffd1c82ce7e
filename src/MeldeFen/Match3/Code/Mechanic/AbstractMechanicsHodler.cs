/*
 * Keeps a component's mechanics in a string-keyed dictionary and resolves them lazily. Key and
 * type lookups only read the dictionary, while GetMechanic(key) and the integer indexer create a
 * missing entry through MECH.GetByKey, passing this holder, and store it. The same dictionary
 * drives saving (GetArgs merges every mechanic into one JsonArgs), the editor help and insert
 * hooks, and the IsFree check. ClearMechanics and Remove call Clear on each mechanic before
 * dropping it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Mechanic.Token;
using JetBrains.Annotations;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic
{
    public abstract class AbstractMechanicsHodler : MonoBehaviour
    {
        private M3Core _core;
        /// <summary>
        /// A later AddMechanic for an existing key replaces the entry without calling Clear on the
        /// old mechanic.
        /// </summary>
        protected readonly Dictionary<string, IMechanic> _mechanics = new Dictionary<string, IMechanic>();

        public M3Core Core
        {
            get
            {
                if (_core == null)
                {
                    _core = M3Core.Instance;
                }

                return _core;
            }
        }

        /// <summary>
        /// Reads 0 when the holder is empty, when the key is absent, or when its mechanic is not an
        /// IIntMechanic. Writing may create the mechanic first, so setting a value can add an entry
        /// to the dictionary.
        /// </summary>
        public int this[string key]
        {
            get
            {
                if (_mechanics.Count == 0)
                    return 0;
                IMechanic value;
                _mechanics.TryGetValue(key, out value);
                var mechOfType = value as IntMechanic.IIntMechanic;
                return mechOfType == null ? 0 : mechOfType.IntValue;
            }
            set
            {
                IMechanic m;

                _mechanics.TryGetValue(key, out m);
                var mechOfType = m as IntMechanic.IIntMechanic;
                if (mechOfType == null)
                {
                    mechOfType = MECH.GetByKey(key, this) as IntMechanic.IIntMechanic;
                    // The result is stored only when the cast succeeded, so a key whose module is
                    // not integer-valued keeps its current entry.
                    if (mechOfType != null)
                        AddMechanic(key, mechOfType);
                }

                if (mechOfType != null)
                {
                    mechOfType.IntValue = value;
                }
            }
        }

        /// <summary>
        /// Returns the stored mechanic, or creates it through MECH.GetByKey and stores it, so later
        /// calls with the same key return that same instance.
        /// </summary>
        [NotNull]
        public IMechanic GetMechanic(string key)
        {
            IMechanic m;
            _mechanics.TryGetValue(key, out m);

            if (m != null)
            {
                return m;
            }

            m = MECH.GetByKey(key, this);
            AddMechanic(key, m);


            return m;
        }

        private void AddMechanic(string key, IMechanic m)
        {
            _mechanics[key] = m;
        }

        [CanBeNull]
        public IMechanic TryGetMechanic(string key)
        {
            IMechanic m;
            _mechanics.TryGetValue(key, out m);
            return m;
        }

        /// <summary>
        /// Returns the first mechanic assignable to T in dictionary enumeration order, or
        /// default(T) when none matches.
        /// </summary>
        public T TryGetMechanicByType<T>()
        {
            return _mechanics.Values.OfType<T>().FirstOrDefault();
        }

        public int LazyIntMechanicValue<T>() where T : IntMechanic.AbstractIntMechanic
        {
            var firstOrDefault = _mechanics.Values.OfType<T>().FirstOrDefault();
            return firstOrDefault == null ? 0 : firstOrDefault.IntValue;
        }

        /// <summary>
        /// Unlike TryGetMechanicByType, First() throws InvalidOperationException when no stored
        /// mechanic is of type T.
        /// </summary>
        public T GetMechanic<T>()
        {
            return _mechanics.Values.OfType<T>().First();
        }

        public bool ContainsMechanic(string key)
        {
            return _mechanics.ContainsKey(key);
        }

        /// <summary>
        /// Each mechanic gets Clear before the dictionary is emptied. Clearing the dictionary
        /// inside the loop would invalidate the enumerator, so it is cleared after the loop.
        /// </summary>
        protected void ClearMechanics()
        {
            foreach (var kvp in _mechanics)
            {
                kvp.Value.Clear();
            }

            _mechanics.Clear();
        }

        public bool HasMoreThanOneMechanic
        {
            get { return _mechanics.Count > 1; }
        }

        public int MechanicsCount
        {
            get { return _mechanics.Count; }
        }

        /// <summary>
        /// Sums ContainerLevel over all mechanics; a holder with no mechanics sums to 0 and counts
        /// as free.
        /// </summary>
        public virtual bool IsFree
        {
           get { return _mechanics.Values.Sum(mechanic => mechanic.ContainerLevel()) == 0;  }
        }

        /// <summary>
        /// For each mechanic, a non-empty key from SaveThisMechanicArgsImplicitly is listed in
        /// ret.mechanics. The mechanic then writes its own fields into the shared ret through
        /// SetArgs, so all mechanics fill the one object.
        /// </summary>
        public virtual Assets.Scripts.Json.JsonArgs GetArgs()
        {
            Assets.Scripts.Json.JsonArgs ret = new Assets.Scripts.Json.JsonArgs();

            foreach (var kvp in _mechanics)
            {
                var key = kvp.Value.SaveThisMechanicArgsImplicitly();

                if (!string.IsNullOrEmpty(key))
                    ret.mechanics.Add(key);


                kvp.Value.SetArgs(ret);
            }

            return ret;
        }

        protected Assets.Scripts.Json.JsonArgs GetArgsNullable()
        {
            var args = GetArgs();
            return (args.IsTotallyEmpty()) ? (null) : (args);
        }

        public event Action UpdateForToolbarTileViewEvent;

        public void OnUpdateForToolbarTileViewEvent()
        {
            var handler = UpdateForToolbarTileViewEvent;
            if (handler != null)
            {
                handler();
            }
        }

        public virtual void RunOnEditorInsert()
        {
            print("on insert " + _mechanics.Count);
            foreach (var kvp in _mechanics)
            {
                kvp.Value.RunOnEditorInsert();
            }
        }

        /// <summary>
        /// Fills help in this order: the runtime type name as title, the holder's own
        /// FillHelpListImpl, each mechanic's FillHelpListImpl, then the extra entries when a
        /// level-changing or collectable mechanic is found.
        /// </summary>
        public void FillHelpList(Mock.HelpView.HelpData data)
        {
            data.title = GetType().Name;
            FillHelpListImpl(data);

            foreach (var kvp in _mechanics)
            {
                kvp.Value.FillHelpListImpl(data);
            }

            ICanChangeLevelMechanic canChangeLevelMechanic;
            TryGetCanChangeLevelMechanic(out canChangeLevelMechanic);
            if (canChangeLevelMechanic != null)
            {
                data.dictionary.Add("Shift+", "Увеличить уровень");
                data.dictionary.Add("Shift-", "Уменьшить уровень");
            }

            ICollectableMechanic list;
            TryGetCollectableMechanic(out list);
            if (list != null)
            {
                data.dictionary.Add("Колесико", "Добавить в задания");
            }
        }


        public virtual void FillHelpListImpl(Mock.HelpView.HelpData dictionary)
        {
        }


        /// <summary>
        /// Returns the first mechanic implementing ICollectableMechanic. If none does, it falls
        /// back to the holder itself, which gives null when the holder does not implement the
        /// interface; TryGetCanChangeLevelMechanic below works the same way.
        /// </summary>
        public void TryGetCollectableMechanic(out ICollectableMechanic collectable)
        {
            foreach (var kvp in _mechanics)
            {
                collectable = kvp.Value as ICollectableMechanic;
                if (collectable != null)
                    return;
            }

            collectable = this as ICollectableMechanic;
        }

        public void TryGetCanChangeLevelMechanic(out ICanChangeLevelMechanic collectable)
        {
            foreach (var kvp in _mechanics)
            {
                collectable = kvp.Value as ICanChangeLevelMechanic;
                if (collectable != null)
                    return;
            }

            collectable = this as ICanChangeLevelMechanic;
        }

        /// <summary>
        /// Calls Clear on the mechanic before dropping it; an absent key changes nothing.
        /// </summary>
        public void Remove(string key)
        {
            if (_mechanics.ContainsKey(key))
            {
                _mechanics[key].Clear();
            }

            _mechanics.Remove(key);
        }
    }
}
