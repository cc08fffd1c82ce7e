/*
 * Gives a path cover a random slab sprite at start and offsets its depth by row.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Behaviour
{
    public class PathCoverBehaviour : MonoBehaviour
    {
        public tk2dSprite sprite;
        private void Start()
        {
            int i = Random.Range(1, 4);
            sprite.SetSprite("Slab" + i);
        }

        public void UpdateMechanicView(RectPoint point)
        {
            // Adds 0.001 per row on each call, so Y = 5 adds 0.005, and repeated calls add up.
            transform.SetLocalZ(transform.localPosition.z + 0.001f*point.Y);
        }
    }
}
