/*
 * Requirement levels for a field; NotSet is zero, so an unassigned value reads NotSet, while
 * Hidden, None and similar names all equal Unavailable.
 */
using System.Xml.Serialization;

namespace SYNOLIO.Mobile.Entity
{
    public enum RequirementLevelEnum
    {
        NotSet,
        Unavailable,
        Optional,
        Mandatory,
        Required = Mandatory,
        NotRequired = Optional,
        NotAvailable = Unavailable,
        Hidden = Unavailable,
        HideControl = Unavailable,
        None = Unavailable,
    }
}
