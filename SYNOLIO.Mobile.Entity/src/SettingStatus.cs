/*
 * Setting editability; ReadWrite and DisplayOnly alias Editable and ReadOnly.
 */
namespace SYNOLIO.Mobile.Entity
{
    public enum SettingStatus
    {
        Editable,
        Hidden,
        ReadOnly,
        ReadWrite = Editable,
        DisplayOnly = ReadOnly
    }
}
