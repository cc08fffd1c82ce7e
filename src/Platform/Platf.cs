/*
 * Gives global lazy access to the platform: the first read of Inst picks WinEditorPlatform in the
 * editor and AndroidPlatform elsewhere, then caches it.
 */
using UnityEngine;

namespace Platform
{
    public class Platf
    {
        #region Static fields

        private static AbstractPlatform _inst;

        #endregion

        #region Instance

        public static AbstractPlatform Inst
        {
            get
            {
                if (_inst != null) return _inst;


                _inst = Application.isEditor ? new WinEditorPlatform() : new AndroidPlatform();

                return _inst;
            }
        }

        /// <summary>
        /// Returns null when the cached instance isn't a T.
        /// </summary>
        public static T InstSpecific<T>() where T : AbstractPlatform
        {
            return Inst as T;
        }

        #endregion
    }
}
