using System;
using Assets.MeldeFen.Common.Utils;

namespace Assets.Scripts.Grid
{
    /// <summary>
    /// A gun is a piece that never jumps; a cat hopping over it sets it off and it leaves the board.
    /// </summary>
    public abstract class GunController : MapEntity
    {
        public override bool IsObstacle
        {
            get { return true; }
        }

        /// <summary>
        /// The part a gun kind adds to its sprite names.
        /// </summary>
        public virtual string GetPostfix()
        {
            return string.Empty;
        }

        public override void OnHoppedOver(Action callback)
        {
            SimpleSingleton<EntitiesController>.Instance.Remove(this);
            InputController.Instance.fxController.Boom(this);
            callback();
        }
    }
}
