/*
 * Mechanic node singleton holding a token prefab and a bug transform, both marked with PoolIt,
 * plus a lid-removal sound clip.
 */
using MeldeFen.Match3.Code.Mechanic;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class BugsMechanicNode: MechanicNode<BugsMechanicNode>
    {        
        [PoolIt]
        public AbstractToken Token;

        [PoolIt]
        public Transform Bug;

        public AudioClip LidRemovalSound;
    }
}
