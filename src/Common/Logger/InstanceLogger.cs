using System;

namespace Common.Logger
{
    /// <summary>
    /// The log of this run, as the request's building and the reply's saving write it.
    /// </summary>
    public class InstanceLogger
    {
        public static readonly InstanceLogger InstanceLog = new InstanceLogger();

        public void Info(String message)
        {
            Log.Info(message);
        }
    }
}
