/*
 * Logs when a token is marked as moving and when that mark clears.
 */
using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Code.Standalone
{
    public interface ILogger
    {
        void LogMarkAsMoving(AbstractToken token, string msg);
        void LogClearMovingMark(AbstractToken token, string msg);
    }
}
