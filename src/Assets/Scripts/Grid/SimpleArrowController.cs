/*
 * Basic arrow that is made fully visible on Init and hands its disappearing animation to the
 * active effects controller.
 */
using Assets.Scripts.Input;
using Gamelogic.Extensions;

namespace Assets.Scripts.Grid
{
    public class SimpleArrowController : ArrowController
    {
        public void Disappear()
        {
            InputController.Instance.fxController.Disappear(this);
        }
        public override void Init()
        {
            this.transform.FadeTransformNow(1);
        }
    }
}
