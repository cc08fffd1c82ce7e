namespace Assets.TK2DEasyBinding.Core
{
    /// <summary>
    /// A plain object made on first use and shared from then on.
    /// </summary>
    public class EasySingleton<T> where T : class, new()
    {
        private static T _instance;

        public static T Instance
        {
            get { return _instance ?? (_instance = new T()); }
        }
    }
}
