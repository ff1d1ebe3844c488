/*
 * Runs one lodgement from the command-line options and turns any failure into exit code 1. It
 * checks the endpoint and attachment-type names first, then loads the keystore and the AS4 client
 * from paths in the application settings and, when asked, gets a SAML token. It then builds the
 * request from the request folder under the named exchange profile, attaches its parts, sends it
 * and saves the reply's attachments. The profile that RequestFactory loads sets the interaction
 * pattern, which MessageAttachments uses both to attach the parts and, with the attachment type,
 * to save the reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using Abr.AuskeyManager.KeyStore;
using Common;
using Common.Logger;
using IBM_AS4Client;

namespace SBR2Lodge
{
    /// <summary>
    /// The start: lodges the request folder named on the command line and writes the reply's
    /// attachments to its Response folder.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Returns 0 when the reply is saved, and 1 with the error logged on any failure.
        /// </summary>
        public static int Main(string[] args)
        {
            try
            {
                Dictionary<Option, String> options = Option.getOptionsFromArgs(args);
                String error = null;

                // A name fromString cannot match gives null and fills error; the tests show names
                // are matched without regard to case, so "mock" passes.
                VanguardServiceType vanguardEndpoint = VanguardServiceType.fromString(Option.GetOption(Option.VANGUARD_ENDPOINT, options), ref error);
                if (vanguardEndpoint == null)
                {
                    throw new ArgumentException(error.Trim());
                }
                M2MServiceType m2mEndpoint = null;
                // The M2M endpoint and attachment type are optional, so they stay null unless
                // given; only a name that is given and unknown stops the run.
                if (Option.GetOption(Option.M2M_STS_ENDPOINT, options) != null)
                {
                    m2mEndpoint = M2MServiceType.fromString(Option.GetOption(Option.M2M_STS_ENDPOINT, options), ref error);
                    if (m2mEndpoint == null)
                    {
                        throw new ArgumentException(error.Trim());
                    }
                }
                AttachmentType attachmentType = null;
                if (Option.GetOption(Option.ATTACHMENT_TYPE, options) != null)
                {
                    attachmentType = AttachmentType.FromString(Option.GetOption(Option.ATTACHMENT_TYPE, options), ref error);
                    if (attachmentType == null)
                    {
                        throw new ArgumentException(error);
                    }
                }

                // An alias missing from the keystore is not found here but only when a token is
                // issued.
                AbrKeyStore keyStore = AUSKeyHandler.GetKeystore(SettingPath("KEYSTORE_FILE"));
                SecureString password = AUSKeyHandler.GetSecurePassword(Option.GetOption(Option.AUSKEY_PASSPHRASE, options));

                String dataDir = SettingPath("AS4_DATA_DIR");
                // Convert.ToBoolean gives false for a missing option, so no audit folder is made;
                // text other than true or false throws FormatException and ends the run with 1.
                String auditFolder = Convert.ToBoolean(Option.GetOption(Option.ENABLE_AUDIT, options)) ? Path.Combine(dataDir, "audit") : null;
                // The tests clear this singleton's private _instance field before each run, so
                // each run gets a client built from these folders.
                AS4Client client = AS4ClientSingleton.Instance(SettingPath("AS4_CONFIG_DIR"), dataDir, auditFolder);

                String token = null;
                if (Convert.ToBoolean(Option.GetOption(Option.SAML_FLAG, options)))
                {
                    String tokenFile = SettingPath("SAML_TOKEN_FILE");
                    // A null result means there is no token to reuse, so a new one is issued and
                    // written back for later runs.
                    token = AUSKeyHandler.ReuseSAMLToken(tokenFile);
                    if (token == null)
                    {
                        // An M2M endpoint, when given, takes precedence over the Vanguard endpoint
                        // for issuing the token.
                        String endpoint = m2mEndpoint != null ? m2mEndpoint.getM2MEndpoint() : vanguardEndpoint.getVanGuardEndpoint();
                        token = Vanguard.SecurityTokenService.Issue(endpoint, keyStore, Option.GetOption(Option.CERTIFICATE_ALIAS, options), password);
                        File.WriteAllText(tokenFile, token);
                    }
                }

                String requestFolder = Option.GetOption(Option.REQUEST_FOLDER, options);
                RequestFactory factory = new RequestFactory(Option.GetOption(Option.EXCHANGE_PROFILE, options));
                Request request = factory.GetRequest(requestFolder,
                                                     Option.GetOption(Option.OVERRIDE_OWNER_ORGANIZATION_NAME, options),
                                                     Option.GetOption(Option.OVERRIDE_OWNER_ORGANIZATION_ROLE, options),
                                                     Option.GetOption(Option.OVERRIDE_OWNER_ORGANIZATION_BUSINESS_ID, options),
                                                     Option.GetOption(Option.OVERRIDE_OWNER_ORGANIZATION_BUSINESS_ID_TYPE, options),
                                                     client);

                InteractionType interactionType = InteractionType.FromString(factory.Profile.GetPattern());
                // A profile pattern that InteractionType does not recognise ends the run with 1
                // before anything is sent.
                if (interactionType == null)
                {
                    return 1;
                }

                MessageAttachments attachments = new MessageAttachments(requestFolder, interactionType);
                // Parts must be attached before Send, since the client sends whatever the request
                // holds at that moment.
                attachments.AttachParts(request, attachmentType);
                Response response = client.Send(request, token);

                List<String> files = new List<String>();
                // In the tests, BBRP and One-Way/Push replies are saved as .txt files and others
                // as .xml.
                bool isBbrp = attachmentType == AttachmentType.BBRP || interactionType == InteractionType.ONE_WAY_PUSH;
                // SaveParts fills files with the saved paths, which are printed one per line, so
                // the last printed line is the last file saved.
                attachments.SaveParts(response, requestFolder + Path.DirectorySeparatorChar + "Response", ref files, isBbrp);
                foreach (String file in files)
                {
                    Console.WriteLine(file);
                }
                return 0;
            }
            catch (Exception ex)
            {
                // Only the exception's message is logged, as one ERROR line on standard error.
                Log.Error(ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// The path that a setting names, taken from the program's own folder when it is relative.
        /// </summary>
        private static String SettingPath(String key)
        {
            // Path.Combine returns the setting itself when it is absolute; a missing setting makes
            // it throw, which Main catches and turns into 1.
            return Path.Combine(AppContext.BaseDirectory, Utils.ReadSetting(key));
        }
    }
}
