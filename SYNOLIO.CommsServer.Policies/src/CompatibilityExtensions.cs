/*
 * Adds an IsInstanceOfType check built on TypeInfo.IsAssignableFrom. It returns false for null and
 * true when obj's runtime type is the type itself or derives from or implements it.
 */
using System;
using System.Reflection;

namespace SYNOLIO.CommsServer.Policies
{
    internal static class CompatibilityExtensions
    {
        public static bool IsInstanceOfType(this Type self, object obj)
        {
            if (obj == null)
            {
                return false;
            }

            return self.GetTypeInfo().IsAssignableFrom(obj.GetType().GetTypeInfo());
        }
    }
}
