/*
 * When the dirt mechanic is removed from the level, the Dirt level of every token on the board is
 * reset to zero.
 */
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;

namespace MeldeFen.Match3.Code.Mechanic.JsonMechanic
{
    public class DirtJsonMechanic : Json.JsonMechanic
    {
        public override void OnRemove()
        {
            foreach (var token in M3Core.Instance.tokens.Values)
            {
                token[MECH.Dirt] = 0;
            }
        }
    }
}
