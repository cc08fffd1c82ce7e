/*
 * When a mechanic loads, scans the concrete node class with reflection and passes each public
 * field marked PoolIt, together with its Preload count, to AddRecycleBin.
 */
using System;
using System.Linq;
using System.Reflection;
using MeldeFen.Match3.Code.Pool;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class MechanicNode<T> : AbstractMechanicNode<T>
        where T : AbstractMechanicBehaviour
    {
        protected override void OnMechanicLoaded()
        {
            var type = GetType();
            // GetFields() with no flags returns public instance and static fields, so a public
            // static field with PoolIt would be registered as well.
            var publicFields = type.GetFields().Where(f => f.IsPublic);
            foreach (var field in publicFields)
            {
                if (!Attribute.IsDefined(field, typeof(PoolIt))) continue;
                var attributes = field.GetCustomAttributes(typeof(PoolIt), false);
                // Indexing [0] is safe because IsDefined already confirmed the attribute is
                // present.
                var pi = (PoolIt) attributes[0];
                // Passes the field's current value as it is, so null or array fields go to
                // AddRecycleBin unchanged.
                AddRecycleBin(field.GetValue(this), pi.Preload);
            }
        }
    }
}
