/*
 * Stores objects in an Android Bundle as JSON strings under a key and reads them back, so a value
 * written by PutSerializedObject is read by GetSerializedObject with the same key and type.
 */
using Android.OS;
using Newtonsoft.Json;
using System;

namespace SYNOLIO.Mobile.Client.Android.Util
{
    public static class BundleExtensions
    {
        public static T GetSerializedObject<T>(this Bundle bundle, string key, bool throwExceptions = false)
        {
            try
            {
                var json = bundle.GetString(key);

                // A missing or empty entry yields default(T), such as null for a class or 0 for an
                // int.
                if (!string.IsNullOrEmpty(json))
                {
                    return JsonConvert.DeserializeObject<T>(json);
                }

                return default;
            }
            catch (Exception)
            {
                // Unless throwExceptions is set, errors are swallowed, so callers cannot tell a
                // failed read from a missing value.
                if (throwExceptions)
                {
                    throw;
                }

                return default;
            }
        }

        public static bool PutSerializedObject<T>(this Bundle bundle, string key, T obj, bool throwExceptions = false)
        {
            try
            {
                var serializedObj = JsonConvert.SerializeObject(obj);
                bundle.PutString(key, serializedObj);
                return true;
            }
            catch (Exception)
            {
                if (throwExceptions)
                {
                    throw;
                }

                return false;
            }
        }
    }
}
