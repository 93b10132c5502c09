using System.Collections.Generic;

namespace SYNOLIO.Mobile.Entity.Mapping
{
    /// <summary>
    /// Defines if Info Window is not used, store a collection of items or a single string.
    /// </summary>
    public enum InfoWindowContentsType
    {
        /// <summary>
        /// No Info Window will be displayed
        /// </summary>
        None,

        /// <summary>
        /// Collection of items is to be used to store Info Window details, with key and value.
        /// 
        /// Note: Caller should be filling IMarker.InfoWindowDictionary.
        /// </summary>
        Dictionary,

        /// <summary>
        /// A single string is to be used to store Info Window details.
        /// 
        /// Note: Caller should be providing IMarker.InfoWindowString.
        /// </summary>
        SingleString,
        Basic,
        InfoOnly,
        Other,
        RouteItem,
        Default = None,
        KeyValuePair = Dictionary
    }
}
