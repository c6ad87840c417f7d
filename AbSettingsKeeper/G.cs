using System;
using log4net;

namespace AbSettingsKeeper
{
    /// <summary>
    /// The programs' logger.
    /// </summary>
    public static class G
    {
        /// <summary>
        /// Every message goes to the logger named "G", so the log4net configuration has to name
        /// that logger to route them.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger("G");

        public static void log(string message)
        {
            logger.Info(message);
        }

        public static void log(Exception exception)
        {
            // The exception must not be null. Its Message becomes the log line, and the exception
            // itself is passed on for the stack trace.
            logger.Error(exception.Message, exception);
        }
    }
}
