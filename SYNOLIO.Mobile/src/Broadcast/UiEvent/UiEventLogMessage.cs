/*
 * Carries one UI event through the broadcast system, capturing its source, optional text, and the
 * managed thread id of the constructing thread as a string.
 */
namespace SYNOLIO.Mobile.Broadcast.UiEvent
{
    using System.Runtime.CompilerServices;

    using SYNOLIO.Broadcast;

    public class UiEventLogMessage : BroadcastMessage
    {
        public string Source { get; private set; }

        public string Message { get; private set; }

        public string Caller { get; }

        public int LineNumber { get; }

        public string ThreadId { get; private set; }

        /// <summary>
        /// Leave lineNumber and caller unset so the compiler fills in the call site's line and
        /// member name.
        /// </summary>
        public UiEventLogMessage(string source, string message = null, [CallerLineNumber] int lineNumber = 0 , [CallerMemberName] string caller = null)
        {
            this.Source = source;

            this.Message = message;

            this.LineNumber = lineNumber;

            this.Caller = caller;

            this.ThreadId = System.Environment.CurrentManagedThreadId.ToString();
        }
    }
}
