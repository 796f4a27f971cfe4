using System;

namespace VelvoVia
{
    /// <summary>
    /// Only create instance when some other object needs it
    /// </summary>
    [AttributeUsage (AttributeTargets.Class)]
    public class MvvmLazySingleton : Attribute
    {
        /// <summary>
        /// Carries no data. Its effect comes from code that looks for it.
        /// </summary>
        public MvvmLazySingleton ()
        {
        }
    }
}
