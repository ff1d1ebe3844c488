/*
 * Loads an ABR keystore from disk and offers helpers for building a SecureString and reusing a
 * cached SAML token. GetKeystore records software details from app settings before reading the
 * keystore stream. The constructor keeps the password and the loaded store. ReuseSAMLToken returns
 * a saved token only while its file is younger than a configured age.
 */
using System;
using System.Configuration;
using System.IO;
using System.Security;
using Abr.AuskeyManager.KeyStore;
using Common;

namespace SBR2Lodge
{
    class AUSKeyHandler
    {
        private string keyStorePassword;
        private AbrKeyStore keyStore;

        public AUSKeyHandler(string keyStorePass, string keyStoreFile, ref String Error)
        {
            keyStorePassword = keyStorePass;
            keyStore = GetKeystore(keyStoreFile);
        }

        public static AbrKeyStore GetKeystore(string keystoreFileName)
        {
            //Register with Auskey the Keystore file

            AbrProperties.SetSoftwareInfo(ConfigurationManager.AppSettings["ORGANISATION"], ConfigurationManager.AppSettings["PRODUCT"],
                                          ConfigurationManager.AppSettings["SOFTWARE_VERSION"],
                                          String.Format("{0:MMM yyyy}", DateTime.Now));

            AbrKeyStore keyStore;

            Common.Logger.Log.Info("Loading keystore " + keystoreFileName);
            // The file stream is disposed as soon as the AbrKeyStore constructor returns.
            using (FileStream fs = File.OpenRead(keystoreFileName))
            {
                keyStore = new AbrKeyStore(fs);
            }
            return keyStore;
        }

        /// <summary>
        /// Copies each character into a new SecureString, so an empty password yields an empty
        /// SecureString.
        /// </summary>
        public static SecureString GetSecurePassword(string password)
        {
            SecureString ss = new SecureString();
            foreach (char c in password)
                ss.AppendChar(c);

            return ss;
        }

        public static String ReuseSAMLToken(string tokenFilePath)
        {
            String tokenReused = null;

            if (File.Exists(tokenFilePath))
            {
                // The setting is compared against milliseconds. For example, 3600000 keeps a token
                // usable for one hour after its file was last written.
                long refreshtime_ms = Convert.ToInt64(Utils.ReadSetting("Token-Valid-Duration"));

                //The valid time duration of the file.
                DateTime lastModifiedTime = File.GetLastWriteTime(tokenFilePath);
                DateTime now = DateTime.Now;
                double tokenAge_ms = (now - lastModifiedTime).TotalMilliseconds;
                // Returns null when the file is missing or its age has reached the limit, so
                // callers must then obtain a new token.
                if (tokenAge_ms < refreshtime_ms)
                {
                    tokenReused = Utils.ReadFile2String(tokenFilePath);
                }
            }

            return tokenReused;
        }
    }
}
