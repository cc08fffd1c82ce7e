/*
 * Base for mechanics bound to one token; it keeps the token given to the constructor for
 * subclasses to read.
 */
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic;
using MeldeFen.Match3.Mechanic.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic
{
    public abstract class AbstractTokenMechanic : AbstractMechanic
    {
        protected readonly AbstractToken Token;

        protected AbstractTokenMechanic(AbstractToken token)
        {
            Token = token;
        }
    }
}
