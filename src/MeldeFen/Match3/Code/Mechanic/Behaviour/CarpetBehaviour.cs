/*
 * Sprite-holding component for a carpet; its lifecycle hooks and UpdateMechanicView have empty
 * bodies, so attaching it only exposes the sprite field.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Behaviour
{
    public class CarpetBehaviour : MonoBehaviour
    {
        public tk2dSprite sprite;

        private void Start()
        {
        }

        public void UpdateMechanicView(RectPoint point)
        {
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }
    }
}
