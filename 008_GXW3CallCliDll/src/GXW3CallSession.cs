/*
 * Holds one shared GXW3CallSession, built on first GetInstance. Construction calls
 * Module1.CoInitialize, and GXW3CallSessionRelease forgets the instance before calling
 * Module1.CoUninitialize.
 */
using System;

namespace GXW3CallCliDll
{
    public class GXW3CallSession
    {
        private static GXW3CallSession instance;

        /// <summary>
        /// Later calls return the same object until a release clears the field.
        /// </summary>
        public static GXW3CallSession GetInstance()
        {
            if (null == instance)
            {
                instance = new GXW3CallSession();
            }

            return instance;
        }

        public void GXW3CallSessionRelease()
        {
            if (instance != null)
            {
                IDisposable disposable = instance as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }

                // After this, GetInstance creates a new session and calls CoInitialize again.
                instance = null;
            }
            Module1.CoUninitialize();
        }

        private unsafe GXW3CallSession()
        {
            Module1.CoInitialize(0);
        }
    }
}
