using Logger;
using Microsoft.Win32;

namespace Example
{
    // Reports errors the way the Web Connector does, through the CLS stand-in in stubs/, which prints each report.
    public class Program
    {
        public static void Main(string[] args)
        {
            //the installer makes the per-user key; the logger keeps its GUID there
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Intuit\QBWebConnector").Close();

            // Set first so that the reports below carry this app name and version.
            QBWCLogger.Instance.SetProductVersion("2.3.0.215");
            QBWCLogger.Instance.setAppName("Example Web App");

            // Cast to int since the logger takes an int ID; the report shows this one as 1003.
            QBWCLogger.Instance.LogError((int)ErrorCodes.QBWC1003_APPSUPPORT_COULD_NOT_BE_REACHED, "AppSupport URL could not be reached");
            QBWCLogger.Instance.LogSevereError((int)ErrorCodes.QBWC1012_AUTHENTICATE_CALL_FAILED, "Authenticate call failed");
            QBWCLogger.Instance.LogFatalError((int)ErrorCodes.QBWC1033_QBWC_UNABLE_TO_LOAD, "Web Connector is unable to load");
        }
    }
}
