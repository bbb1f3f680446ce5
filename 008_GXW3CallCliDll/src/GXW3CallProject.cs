/*
 * Keeps one shared, lazily built GXW3CallProject. The first GetInstance call runs
 * Module1.CoInitialize, and GXW3CallProjectRelease clears that instance and calls
 * Module1.CoUninitialize.
 */
using System;

namespace GXW3CallCliDll
{
    public class GXW3CallProject
    {
        private static GXW3CallProject instance;

        /// <summary>
        /// Builds the object only while the field is null, so CoInitialize runs once per
        /// create–release cycle.
        /// </summary>
        public static GXW3CallProject GetInstance()
        {
            if (null == instance)
            {
                instance = new GXW3CallProject();
            }

            return instance;
        }

        public void GXW3CallProjectRelease()
        {
            if (instance != null)
            {
                IDisposable disposable = instance as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }

                // Nulling the field lets the next GetInstance build a fresh object and initialize
                // again.
                instance = null;
            }
            Module1.CoUninitialize();
        }

        private unsafe GXW3CallProject()
        {
            Module1.CoInitialize(0);
        }
    }
}
