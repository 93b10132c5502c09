/*
 * Remote command kinds; Resend and CloudBackup alias ResendMobileData and MobileBackup.
 */
namespace SYNOLIO.Mobile.Entity
{
    public enum RemoteCommandType
    {
        None,
        ResendMobileData,
        MobileBackup,
        Resend = ResendMobileData,
        CloudBackup = MobileBackup
    };
}
