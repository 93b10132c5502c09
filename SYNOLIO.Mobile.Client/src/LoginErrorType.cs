/*
 * Login error codes. None is -1, and UnSpecified is 0, the enum's default value.
 */
namespace SYNOLIO.Mobile.Client
{
    public enum LoginErrorType
    {
        None = -1,
        UnSpecified = 0,
        LoginAttemptOtherThanDriver = 1,
        WrongLoginAttemptLogin = LoginAttemptOtherThanDriver
    }
}
