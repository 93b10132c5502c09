/*
 * Shows a toast with a duration and a type. Both enums define many alias names over a few values.
 */
namespace SYNOLIO.Mobile.Client
{
    public interface IToaster
    {
        void ShowToast(string message, IToastDuration duration = IToastDuration.SHORT, IToastType type = IToastType.DEFAULT);
    }
    public enum IToastType
    {
        DEFAULT,
        SUCCESS,
        WARNING,
        ERROR,
        /// <summary>
        /// Aliases share the underlying value, so Info, Standard and the other aliases equal
        /// DEFAULT and compare equal to it.
        /// </summary>
        None = DEFAULT,
        Info = DEFAULT,
        INFO = DEFAULT,
        Standard = DEFAULT,
        Information = DEFAULT,
        Informing = DEFAULT,
        Success = SUCCESS,
        Warning = WARNING,
        Error = ERROR,
        Failure = ERROR
    }
    public enum IToastDuration
    {
        /// <summary>
        /// SHORT is 1 and LONG is 2. No member is zero, so default(IToastDuration) matches no named
        /// value.
        /// </summary>
        SHORT = 1,
        LONG = 2,
        Short = SHORT,
        LENGTH_SHORT = SHORT,
        Medium = LONG,
        Long = LONG,
    }
}
