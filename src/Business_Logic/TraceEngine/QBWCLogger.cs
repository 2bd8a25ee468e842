using System;
using System.Collections.Generic;
using Logger;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.IO;
using CLSCLientLibrary.Interface;
using CLSCLientLibrary;
using Microsoft.Win32;

namespace Logger
{
    /// <summary>
    /// Despite the name, this is a general logger that should be used for all logging purposes within QBWC.
    /// 
    /// QBWCLogger is a singleton that provides CLS/LED type logging.
    /// It has three error levels in decreasing order of severity - fatal, severe and error.
    /// 
    /// LED reports should be done only for specific things, so as not to spam the receivers with useless error reports.
    /// Each report carries the error id, the message, the caller's file, method and line number, the app name,
    /// the error severity, the QBWC version and a per-user QBWC GUID stored in the registry.
    /// </summary>
    public class QBWCLogger : ILogger
    {
        #region Private Members

        /// <summary>
        /// Stays null until the first LogLED call creates it; the same client is reused after that.
        /// </summary>
        private static ICloudLoggingService s_clsClient = null;
        /// <summary>
        /// Assigned once by the private constructor, which runs when the static instance field is
        /// initialized.
        /// </summary>
        private static ICloudLoggerFacade s_clFacade = null;

        #endregion


        #region Public methods

        //very simple singleton
        private QBWCLogger()
        {
            s_clFacade = new CloudLoggerFacade();
        }
        private static readonly QBWCLogger instance = new QBWCLogger();

        /// <summary>
        /// An explicit static constructor drops beforefieldinit, so the instance is built on first
        /// use of the type rather than at an earlier time the runtime chooses.
        /// </summary>
        static QBWCLogger() { }

        // public property to get a singleton instance of Logger
        public static QBWCLogger Instance
        {
            get
            {
                return instance;
            }
        }



        // Currently, there are three types of Log Levels: Error, FatalError and SevereError
        // FatalErrors, SevereErrors, and Regular Errors can be logged for CLS.
        public void LogError(int errorid,
            string message,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            String fileName = "";
            if (sourceFilePath != "")
            {
                // Keeps only the last backslash segment, e.g. C:\src\Logger\QBWCLogger.cs becomes
                // QBWCLogger.cs. A path with only forward slashes stays whole.
                string[] pathParts = sourceFilePath.Split('\\');
                fileName = pathParts[pathParts.Length - 1];
            }

            // Asynchronous, so the caller does not wait on the logging service.
            LogLED(errorid, fileName, memberName, sourceLineNumber, message, ERRORLEVEL_ERROR, true);
        }

        public void LogFatalError(int errorid,
        string message,
        [CallerMemberName] string memberName = "",
        [CallerFilePath] string sourceFilePath = "",
        [CallerLineNumber] int sourceLineNumber = 0)
        {
            String fileName = "";
            if (sourceFilePath != "")
            {
                string[] pathParts = sourceFilePath.Split('\\');
                fileName = pathParts[pathParts.Length - 1];
            }

            LogLED(errorid, fileName, memberName, sourceLineNumber, message, ERRORLEVEL_FATAL, true);
        }

        public void LogSevereError(int errorid,
        string message,
        [CallerMemberName] string memberName = "",
        [CallerFilePath] string sourceFilePath = "",
        [CallerLineNumber] int sourceLineNumber = 0)
        {
            String fileName = "";
            if (sourceFilePath != "")
            {
                string[] pathParts = sourceFilePath.Split('\\');
                fileName = pathParts[pathParts.Length - 1];
            }

            LogLED(errorid, fileName, memberName, sourceLineNumber, message, ERRORLEVEL_SEVERE, true);
        }

        #endregion

        #region CLS Logging
        /// <summary>
        /// Shared by the async and sync paths; the response is ignored.
        /// </summary>
        void HandleLEDResponse(CLSCLientLibrary.CLSResponse response)
        {

        }

        private const string ERRORLEVEL_SEVERE = "severe";
        private const string ERRORLEVEL_FATAL = "fatal";
        private const string ERRORLEVEL_ERROR = "error";

        private const string LOGDATA_ERROR_ID = "ErrorID";
        private const string LOGDATA_ERROR_MSG = "ErrorMessage";
        private const string LOGDATA_FILENAME = "FileName";
        private const string LOGDATA_FUNCNAME = "MethodName";
        private const string LOGDATA_LINENUM = "LineNum";
        private const string LOGDATA_PROJECTNAME = "ProjectName";
        private const string LOGDATA_APPNAME = "AppName";
        private const string LOGDATA_ERRORSEVERITY = "ErrorSeverity";
        private const string LOGDATA_QBWC_VERSION = "QBWCVersion";

        //LOG ACCESS to send log messages. DO NOT CHANGE THIS
        private const string LOG_TOKEN = "<LED_LOG_TOKEN>";


        //Important property vars
        private static string mProductVersion = "";

        //keep default as empty string instead of "QBWC".
        private static string mAppName = "";


        /// <summary>
        /// Read on every report, so only later reports carry the new value. It is "" until set.
        /// </summary>
        public void SetProductVersion(string version)
        {
            mProductVersion = version;
        }

        public void setAppName(string appname)
        {
            mAppName = appname;
        }

        //Registry location of the per-user QBWC GUID.
        private const string QBWC_REG_PATH = @"SOFTWARE\Intuit\QBWebConnector";
        /// <summary>
        /// Also used as the report key in LogLED, so renaming it changes both the registry value
        /// name and the reported field.
        /// </summary>
        private const string QBWC_GUID_KEYNAME = "QBWC_GUID";

        private void LogLED(int error_id, string file_name, string method_name, int line_num, string message, string errorLevel, bool isAsync = true)
        {
            // Every failure, including client creation, is swallowed here, so logging never throws
            // into the calling code.
            try
            {
                // If creation throws, the field stays null and the next report tries again. The
                // config file is looked up beside the executing assembly, e.g.
                // C:\App\CLSLibraryConfig.xml.
                if (s_clsClient == null)
                {
                    //We do not allow changing the following sent app info to CLS
                    s_clsClient = s_clFacade.GetLoggingService(LOG_TOKEN, "qbdt", "LED", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\CLSLibraryConfig.xml");
                }

                // Dictionary.Add throws on a duplicate key, and the catch below would then
                // silently drop the report, so all key constants must stay distinct.
                IDictionary<string, string> params_dictionary = new Dictionary<string, string>();
                params_dictionary.Add(LOGDATA_ERROR_ID, error_id.ToString());
                params_dictionary.Add(LOGDATA_ERROR_MSG, message);
                params_dictionary.Add(LOGDATA_FILENAME, file_name);
                params_dictionary.Add(LOGDATA_FUNCNAME, method_name);
                params_dictionary.Add(LOGDATA_LINENUM, line_num.ToString());

                params_dictionary.Add(LOGDATA_PROJECTNAME, "QBWC");
                params_dictionary.Add(LOGDATA_APPNAME, mAppName);
                params_dictionary.Add(LOGDATA_ERRORSEVERITY, errorLevel);
                // Reads the registry on every report; it sends "" when the GUID can't be read.
                params_dictionary.Add(QBWC_GUID_KEYNAME, readQBWCGuid());

                //IMPORTANT - do not change these values.
                IDictionary<string, string> userdata_dictionary = new Dictionary<string, string>();
                // The version goes in the user data, not in the params.
                userdata_dictionary.Add(LOGDATA_QBWC_VERSION, mProductVersion);

                //Furthermore, LED is, by its very definition, available only for errors.
                //No need to check for this because upstream caller will have already eliminated all calls to QBWCLogger where errors were not present.

                if (isAsync)
                {
                    s_clsClient.LogAsync("", MessageType.LED, params_dictionary, userdata_dictionary, HandleLEDResponse);
                }
                else
                {
                    // The public methods all pass true, so they never take this path.
                    CLSResponse response = s_clsClient.LogSync("", MessageType.LED, params_dictionary, userdata_dictionary);
                    HandleLEDResponse(response);
                }
            }
            catch (Exception)
            {
                //catch the generic exception - any error in the CLS process is not relevant to the actual QBWC application that
                //this logging operation is embedded in.
            }
        }


        /// <summary>
        /// Returns "" when the key does not exist (it isn't created here) or access fails.
        /// Otherwise it returns the stored GUID, creating and storing one the first time.
        /// </summary>
        private string readQBWCGuid()
        {
            string qbwcGuid = "";

            try
            {
                // Opened writable because SetValue may be needed below.
                RegistryKey oKey = Registry.CurrentUser.OpenSubKey(QBWCLogger.QBWC_REG_PATH, true);


                if (oKey != null)
                {
                    var storedGuid = oKey.GetValue(QBWCLogger.QBWC_GUID_KEYNAME);
                    if (storedGuid == null)
                    {
                        // Default format, 36 characters with hyphens.
                        qbwcGuid = Guid.NewGuid().ToString();
                        oKey.SetValue(QBWCLogger.QBWC_GUID_KEYNAME, qbwcGuid);
                    }
                    else
                    {
                        qbwcGuid = storedGuid.ToString();
                    }
                    oKey.Close();
                }


            }
            catch (Exception)
            {
                ; //can't do anything if things go wrong
            }

            return qbwcGuid;
        }
        #endregion

    }
}
