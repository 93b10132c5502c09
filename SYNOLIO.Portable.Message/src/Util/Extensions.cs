using System;

namespace SYNOLIO.Portable.Message.Util
{
    /// <summary>
    /// Provides a set of extensions for a variety of convenient uses
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// An object extension performing typing with delegate evaluation
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="type"></param>
        /// <param name="ifIsDoThis"></param>
        /// <returns></returns>
        public static bool IfIs(this object obj, Type type, Action<object> ifIsDoThis = null)
        {
            // A null obj throws NullReferenceException here, while the generic overload returns
            // false for null.
            if (type.IsAssignableFrom(obj.GetType()))
            {
                if (ifIsDoThis != null)
                    ifIsDoThis(obj);

                return true;
            }

            return false;
        }

        /// <summary>
        /// An object extension performing typing with delegate evaluation
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="ifIsDoThis"></param>
        /// <returns></returns>
        public static bool IfIs<T>(this object obj, Action<T> ifIsDoThis = null)
        {
            // For a null obj, 'is' returns false, so the action is not run.
            if (obj is T)
            {
                if (ifIsDoThis != null)
                    ifIsDoThis((T)obj);

                return true;
            }

            return false;
        }
    }
}
