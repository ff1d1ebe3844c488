/*
 * Hands out one shared AS4Client, built on first request from the given config, data and audit
 * folders. Instance returns the cached client when there is one. Otherwise it may wipe parts of
 * the data folder, builds a wrapper and publishes it with an atomic compare-and-swap. Once a
 * client is cached, the folder arguments of later calls are ignored.
 */
using System;
using System.Threading;
using Common;
using IBM_AS4Client;

namespace SBR2Lodge
{
    /// <summary>
    /// AS4ClientSingleton class
    /// </summary>
    public class AS4ClientSingleton
    {
        static AS4ClientSingleton _instance;
        readonly AS4Client as4client;

        /// <summary>
        /// Singleton pattern
        /// 
        /// <remarks>
        /// The public API to get an instance is via a static 
        /// method; the constructor is private.
        /// </remarks>
        /// </summary>
        AS4ClientSingleton()
        { }

        AS4ClientSingleton(string configDir, string dataDir, string auditFolder)
        {
            //Password for certificate file is unecessary
            try
            {
                as4client = AS4ClientFactory.GetClient(configDir, dataDir, "CERTIFICATE_PASSWORD_PLACEHOLDER", auditFolder);
            }
            catch (Exception ex)
            {
                Common.Logger.Log.Error("Error in AS4ClientSingleton", ex);
                _instance = null;
                // Rethrows after logging, so the exception leaves Instance before CompareExchange
                // runs and no wrapper without a client is stored.
                throw;
            }
        }
        public static AS4Client Instance(string configDir, string dataDir, string auditFolder)
        {
            if (_instance != null && _instance.as4client != null)
            {
                return _instance.as4client;
            }

            //Clean dataDir if required
            try
            {
                // CLEAN_AS4 must parse as a boolean. Any cleanup failure, including a bad setting,
                // is only logged and does not stop the client from being created.
                if (Convert.ToBoolean(Utils.ReadSetting("CLEAN_AS4")))
                {
                    Utils.RemoveReadOnlyAttribute(dataDir);
                    Utils.DeleteDirectory(dataDir, "audit*");
                    Utils.DeleteDirectory(dataDir, "*provisioned*");
                }
            }
            catch (Exception ex)
            {
                Common.Logger.Log.Error("Clear " + dataDir + " fail", ex);
            }

            // The new wrapper is stored only if _instance is still null, so when calls race, the
            // first wrapper stored wins and the return reads that one.
            Interlocked.CompareExchange(ref _instance, new AS4ClientSingleton(configDir, dataDir, auditFolder), null);
            return _instance.as4client;
        }

    }
}
