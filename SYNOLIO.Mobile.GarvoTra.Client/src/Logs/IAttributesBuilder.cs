/*
 * Contract for building a list of key-value attributes.
 */
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Logs
{
    public interface IAttributesBuilder
    {
        IList<KeyValuePair<string, object>> Build();
    }
}
