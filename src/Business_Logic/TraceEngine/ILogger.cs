/*
 * Declares the three severity-level logging calls, each taking an error number and message; the
 * compiler fills the trailing three parameters with the caller's member name, source file path and
 * line.
 */
using System.Runtime.CompilerServices;

namespace Logger
{
    /// <summary>
    /// The logging methods of QBWCLogger, one for each error level.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// A wrapper that calls these without forwarding its own caller values would record the
        /// wrapper's own place instead.
        /// </summary>
        void LogError(int errorid,
            string message,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0);

        void LogFatalError(int errorid,
            string message,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0);

        void LogSevereError(int errorid,
            string message,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0);
    }
}
