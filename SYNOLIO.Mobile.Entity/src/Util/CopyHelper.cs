using System;
using System.Reflection;

namespace SYNOLIO.Mobile.Entity.Util
{
    /// <summary>
    /// Used for generic copy of entity object
    /// </summary>
    public class CopyHelper
    {
        /// <summary>
        /// Copies the values of settable properties from source to destination where a property of the same name and type exists
        /// </summary>
        public static void CopyEntity(object source, object destination)
        {
            // Only properties with a public setter on the source are copied, so read-only source
            // properties are skipped even when the destination could take them.
            PropertyInfo[] sourceProperties = source.GetType().GetProperties();

            Type destinationType = destination.GetType();

            foreach (PropertyInfo currentSourceProperty in sourceProperties)
            {
                if (currentSourceProperty.GetSetMethod() != null)
                {
                    PropertyInfo currentDestinationProperty = destinationType.GetProperty(currentSourceProperty.Name);

                    // Types are matched by full name, so an int source never feeds a long or
                    // nullable int destination of the same name.
                    if (currentDestinationProperty != null && currentDestinationProperty.GetSetMethod() != null && currentDestinationProperty.PropertyType.FullName == currentSourceProperty.PropertyType.FullName)
                    {
                        // Reference values are assigned as they are, so both objects then share
                        // the same lists and nested records.
                        object sourceValue = currentSourceProperty.GetValue(source, null);
                        currentDestinationProperty.SetValue(destination, sourceValue, null);
                    }
                }
            }
        }
    }
}
