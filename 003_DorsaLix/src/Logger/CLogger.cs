using System;

namespace SELDAREX_Logger
{
    /// <summary>
    /// Logs the errors of the library to the standard error
    /// </summary>
    public static class CLogger
    {
        /// <summary>
        /// Writes an exception to the standard error
        /// </summary>
        /// <param name="exception">the exception to log</param>
        public static void Error(Exception exception)
        {
            Console.Error.WriteLine(exception);
        }
    }
}
