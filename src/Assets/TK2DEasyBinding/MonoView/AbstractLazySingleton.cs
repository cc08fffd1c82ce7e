namespace MeldeFen.TK2DEasyBinding.MonoView
{
    internal interface ILazySingleton
    {
        void SetupOnce();
    }

    /// <summary>
    /// A singleton made on first use of Instance: the scene's object of type T, else a new
    /// GameObject carrying T. Setup runs once, right after the instance is known, so code inside
    /// Setup may already use Instance.
    /// </summary>
    public abstract class AbstractLazySingleton<T> : AbstractMonoView<T>, ILazySingleton where T : AbstractLazySingleton<T>
    {
        private bool _isSetUp;

        void ILazySingleton.SetupOnce()
        {
            if (_isSetUp)
                return;
            _isSetUp = true;
            Setup();
        }

        protected virtual void Setup()
        {
        }
    }
}
