/*
 * Models a closed, enum-like set of three Vanguard service kinds, each pairing a label with an
 * endpoint read from settings. Callers turn a label into its instance with fromString, which scans
 * Values.
 */
using System;
using System.Collections.Generic;
using Common;

namespace SBR2Lodge
{
    class VanguardServiceType
    {
        public static IEnumerable<VanguardServiceType> Values
        {
            get
            {
                // The yield order sets the order in which fromString tries the labels.
                yield return MOCK_ENDPOINT;
                yield return TEST_ENDPOINT;
                yield return PROD_ENDPOINT;
            }
        }

        /// <summary>
        /// Each endpoint setting is read once, when the type is initialized.
        /// </summary>
        public static readonly VanguardServiceType MOCK_ENDPOINT =
            new VanguardServiceType(Utils.ReadSetting("VANGUARD_ENDPOINT_MOCK"), "MOCK");

        public static readonly VanguardServiceType TEST_ENDPOINT =
            new VanguardServiceType(Utils.ReadSetting("VANGUARD_ENDPOINT_TEST"), "TEST");

        public static readonly VanguardServiceType PROD_ENDPOINT =
            new VanguardServiceType(Utils.ReadSetting("VANGUARD_ENDPOINT_PROD"), "PROD");


        private string vanGuardEndpoint;
        private string type;


        public string getVanGuardEndpoint()
        {
            return vanGuardEndpoint;
        }

        public string getType()
        {
            return type;
        }

        /// <summary>
        /// The private constructor limits instances to the three static fields.
        /// </summary>
        private VanguardServiceType(string endpoint, string type)
        {
            vanGuardEndpoint = endpoint;
            this.type = type;
        }

        public static VanguardServiceType fromString(string type, ref string ErrorMsg)
        {
            if (type != null)
            {
                foreach (VanguardServiceType ap in VanguardServiceType.Values)
                {
                    // The match ignores case, so "prod" returns PROD_ENDPOINT.
                    if (type.Equals(ap.type, StringComparison.InvariantCultureIgnoreCase))
                        return ap;
                }
            }

            // Reached on null or unmatched input; a successful match leaves ErrorMsg untouched.
            ErrorMsg = "Unable to find any matching value in enum VanguardServiceType!!" + Environment.NewLine;
            return null;
        }
    }
}
