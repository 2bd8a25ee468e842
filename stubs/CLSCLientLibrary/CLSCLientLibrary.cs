// Stand-in for Intuit's Cloud Logging Service (CLS) client library, which cannot be had here.
// It holds only the members that the Logger calls. Instead of sending a message to the cloud service,
// a logging service writes it to standard output as one line: the app name and context it was made with,
// the message type and the message text, if any, then every pair of the two dictionaries as key=value.
// The token and the configuration file's path are taken and not used: there is no service to sign in to
// and no settings to read.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CLSCLientLibrary.Interface
{
    public interface ICloudLoggingService
    {
        void LogAsync(string message, MessageType type, IDictionary<string, string> parameters, IDictionary<string, string> userData, Action<CLSResponse> callback);

        CLSResponse LogSync(string message, MessageType type, IDictionary<string, string> parameters, IDictionary<string, string> userData);
    }
}

namespace CLSCLientLibrary
{
    public enum MessageType
    {
        LED
    }

    public class CLSResponse
    {
    }

    public static class CloudLoggerServiceFactory
    {
        public static Interface.ICloudLoggingService GetLoggingService(string token, string appname, string appcontext, string configurationFilepath)
        {
            return new ConsoleLoggingService(appname, appcontext);
        }
    }

    internal class ConsoleLoggingService : Interface.ICloudLoggingService
    {
        private readonly string mAppName;
        private readonly string mAppContext;

        public ConsoleLoggingService(string appname, string appcontext)
        {
            mAppName = appname;
            mAppContext = appcontext;
        }

        // Threads are foreground by default, so a program that reports just before it exits still gets its lines out.
        public void LogAsync(string message, MessageType type, IDictionary<string, string> parameters, IDictionary<string, string> userData, Action<CLSResponse> callback)
        {
            new Thread(() => callback(LogSync(message, type, parameters, userData))).Start();
        }

        public CLSResponse LogSync(string message, MessageType type, IDictionary<string, string> parameters, IDictionary<string, string> userData)
        {
            string pairs = string.Join("; ", parameters.Concat(userData).Select(pair => pair.Key + "=" + pair.Value));
            string text = message == "" ? "" : " " + message;
            Console.WriteLine(mAppName + "/" + mAppContext + " " + type + text + ": " + pairs);
            return new CLSResponse();
        }
    }
}
