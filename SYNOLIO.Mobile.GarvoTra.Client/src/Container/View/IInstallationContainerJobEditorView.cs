/*
 * Adds an installation tag, a delivered serial number and a print hook with an enable switch to
 * the part-editable editor.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Container.View
{
    public interface IInstallationContainerJobEditorView : IPartEditableContainerJobView
    {
        Action Print { get; set; }
        void SetInstallationTag(string tag);
        void SetDeliveredSerialNumber(string serialNumber);
        void SetPrintingEnabled(bool isPrintingEnabled);
    }
}
