namespace Logger
{
    // See the corresponding interface ICloudLoggerFacade for details on how the GetLoggingService method is supposed to work.

    public class CloudLoggerFacade : ICloudLoggerFacade
    {
        /// <summary>
        /// Forwards all four arguments unchanged to the static client factory and caches nothing,
        /// so any reuse of the service is the caller's job.
        /// </summary>
        public CLSCLientLibrary.Interface.ICloudLoggingService GetLoggingService(string token, string appname, string appcontext, string configurationFilepath)
        {
            return CLSCLientLibrary.CloudLoggerServiceFactory.GetLoggingService(token, appname, appcontext, configurationFilepath);
        }
    }
}
