/*
 * Converts between enum values and strings, resolving the enum type from its assembly-qualified
 * name, and maps names to positions in a dictionary built from an enum's values. A name that
 * cannot be matched gives a default, either the zero value or 0, rather than an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.Client.Configuration
{
    public static class EnumHelper
    {


        public static object GetEnumFromString(string enumTypeAssemblyQualifiedName, string enumNameAsString)
        {
            object convertedEnum = null;

            var enumType = Type.GetType(enumTypeAssemblyQualifiedName);

            try
            {
                // Enum.Parse is case-sensitive here and also accepts numeric text, so "2" yields
                // the value 2 even when no member defines it.
                convertedEnum = Enum.Parse(enumType, enumNameAsString);
            }
            catch (Exception)
            {
                // Any parse failure falls back to the enum's zero value.
                convertedEnum = Enum.ToObject(enumType, 0);
            }

            return convertedEnum;
        }


        public static int GetIntFromEnumDictionary(string enumName, Dictionary<int, string> enumDictionary)
        {
            var enumNameAsInt = 0;

            if (!string.IsNullOrEmpty(enumName))
            {
                if (enumDictionary.ContainsValue(enumName))
                {
                    // Returns the key of the first entry whose value equals the name exactly; a
                    // null, empty or absent name gives 0.
                    enumNameAsInt = enumDictionary.FirstOrDefault(x => x.Value == enumName).Key;
                }
            }
            return enumNameAsInt;
        }

        public static Dictionary<int, string> GetEnumsAsDictionary(string enumTypeAssemblyQualifiedName)
        {
            var enumDictionary = new Dictionary<int, string>();

            try
            {
                var enums = Enum.GetValues(Type.GetType(enumTypeAssemblyQualifiedName));

                foreach (var anEnum in enums)
                {
                    // Keys are positions in Enum.GetValues order, not underlying values: for an
                    // enum with A = 5 and B = 10 the result is {0: "A", 1: "B"}.
                    enumDictionary.Add(Array.IndexOf(enums, anEnum), anEnum.ToString());
                }
            }
            catch (Exception)
            {
            }
            // An unresolvable type name or any other failure returns whatever was added so far,
            // which may be an empty dictionary.
            return enumDictionary;
        }
    }
}
