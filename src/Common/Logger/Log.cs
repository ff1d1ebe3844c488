using System;

namespace Common.Logger
{
    /// <summary>
    /// Writes one line a message on the console; errors go to standard error.
    /// </summary>
    public static class Log
    {
        public static void Info(String message)
        {
            Console.WriteLine("INFO  " + message);
        }

        public static void Error(String message)
        {
            Console.Error.WriteLine("ERROR " + message);
        }

        public static void Error(String message, Exception ex)
        {
            Error(message + ": " + ex.Message);
        }
    }
}
