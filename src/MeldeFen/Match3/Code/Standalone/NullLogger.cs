using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Code.Standalone
{
    /// <summary>
    /// The logger of the game build: moving marks are not recorded.
    /// </summary>
    public class NullLogger : ILogger
    {
        public void LogMarkAsMoving(AbstractToken token, string msg)
        {
        }

        public void LogClearMovingMark(AbstractToken token, string msg)
        {
        }
    }
}
