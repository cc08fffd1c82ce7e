using MeldeFen.M3Line.Code;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Utils;
using MeldeFen.Match3.Token;
using Assets.Scripts.Json;

namespace MeldeFen.Match3.Code.M3Line.Code
{
    /// <summary>
    /// An enemy weak to one colour: popped pieces of that colour hit it a second time. Only the
    /// enemy under attack is active, so only it listens for pops.
    /// </summary>
    public class ColorWeakEnemy : EnemyController
    {
        public TokenColor Color = TokenColor.Red;

        private void OnEnable()
        {
            M3Core.Instance.ColorTokenPoppedEvent += OnColorTokenPopped;
        }

        private void OnDisable()
        {
            // On scene teardown the core may already be gone.
            var core = M3Core.Instance;
            if (core != null)
            {
                core.ColorTokenPoppedEvent -= OnColorTokenPopped;
            }
        }

        private void OnColorTokenPopped(AbstractToken token)
        {
            if (token.Color != Color || IsDead)
            {
                return;
            }
            LineControl.Instance.DamageEnemy((int)(token.PopContext.atk * token.PopContext.multiplier));
        }

        /// <summary>
        /// The editor's click moves the weakness on to the next colour.
        /// </summary>
        public void OnClickInUI()
        {
            Color = Color.ShiftColorBy(1);
        }

        public override JsonTargetArgs GetArgs()
        {
            var args = base.GetArgs();
            args.ints["color"] = (int)Color;
            return args;
        }

        public override void LoadArgs(JsonTargetArgs args)
        {
            base.LoadArgs(args);
            int color;
            if (args.ints.TryGetValue("color", out color))
            {
                Color = (TokenColor)color;
            }
        }
    }
}
