namespace Logger
{
    /// <summary>
    /// Facade over the CLS client factory.
    /// More fields to configure means that it becomes an unwieldy constructor. Instead add more facility methods to the facade
    /// if need different types of Cls behaviors.
    /// </summary>
    public interface ICloudLoggerFacade
    {
        /// <summary>
        /// Returns the CLS logging service for the given token, app name, context and configuration
        /// file path.
        /// </summary>
        CLSCLientLibrary.Interface.ICloudLoggingService GetLoggingService(string token, string appname, string appcontext, string configurationFilepath);
    }
}
