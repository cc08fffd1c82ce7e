/*
 * Gives any type with a parameterless constructor one shared instance, created on the first
 * Instance read and reused afterwards.
 */
namespace Assets.MeldeFen.Common.Utils
{
    public class SimpleSingleton<T> where T : new()
    {
        protected static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new T();
                }
                return instance;
            }
        }
    }
}
