using PathologicalGames;

namespace Fx
{
    /// <summary>
    /// The pool that floating texts and flying resource icons are spawned from.
    /// </summary>
    public class SharedPool : AbstractHolder<SharedPool>
    {
        public SpawnPool Pool;
    }
}
