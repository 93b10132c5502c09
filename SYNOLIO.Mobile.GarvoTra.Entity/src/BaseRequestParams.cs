/*
 * Lets a request parameter class write itself to XML and read back through CompactSerialiser bound
 * to the type argument T.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    // ReSharper disable once UnusedMember.Global
    public abstract class BaseRequestParams<T> where T : class, new()
    {
        public string Serialize()
        {
            return new CompactSerialiser(typeof(T)).SerialiseToXmlString(this);
        }

        public static T Deserialize(object content)
        {
            var s = content as string;

            // Content that is not a string, or is empty, yields null. So does a result that is not
            // a T, through the as cast.
            return string.IsNullOrEmpty(s)
                   ? null
                   : new CompactSerialiser(typeof(T)).DeserializeFromXmlString(s) as T;
        }
    }
}
