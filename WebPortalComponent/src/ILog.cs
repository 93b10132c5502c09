/*
 * Logging contract that takes a tag and a format string whose arguments are all strings.
 */
namespace WebPortalComponent
{
    public interface ILog
    {
        void Debug(string tag, string format, params string[] arguments);

        void Info(string tag, string format, params string[] arguments);

        void Warning(string tag, Exception exception, string format, params string[] arguments);
    }
}
