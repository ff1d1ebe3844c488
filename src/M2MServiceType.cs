/*
 * Typed enumeration of the mock, test and production service targets. Each target pairs an
 * endpoint address read from settings with its type name. fromString selects a target by type
 * name, not by endpoint.
 */
using System;
using System.Collections.Generic;

namespace SBR2Lodge
{
    class M2MServiceType
    {
        private string M2MEndpoint;
        private string type;

        /// <summary>
        /// The yield order decides the order in which fromString checks the instances.
        /// </summary>
        public static IEnumerable<M2MServiceType> Values
        {
            get
            {
                yield return MOCK_ENDPOINT;
                yield return TEST_ENDPOINT;
                yield return PROD_ENDPOINT;
            }
        }
        /// <summary>
        /// These endpoints are read once, when the type is initialised, so these instances do not
        /// see later changes to the settings.
        /// </summary>
        public static readonly M2MServiceType MOCK_ENDPOINT = new M2MServiceType(Common.Utils.ReadSetting("M2M_ENDPOINT_MOCK"), "MOCK");
        public static readonly M2MServiceType TEST_ENDPOINT = new M2MServiceType(Common.Utils.ReadSetting("M2M_ENDPOINT_TEST"), "TEST");
        public static readonly M2MServiceType PROD_ENDPOINT = new M2MServiceType(Common.Utils.ReadSetting("M2M_ENDPOINT_PROD"), "PROD");

        public string getM2MEndpoint()
        {
            return M2MEndpoint;
        }
        public string getType()
        {
            return type;
        }
        private M2MServiceType(string endpoint, string type)
        {
            M2MEndpoint = endpoint;
            this.type = type;
        }
        /// <summary>
        /// Comparison ignores case, so "prod" selects PROD_ENDPOINT. Null or unmatched input sets
        /// ErrorMsg to a message ending in a newline and returns null.
        /// </summary>
        public static M2MServiceType fromString(string type, ref string ErrorMsg)
        {
            if (type != null)
            {
                foreach (M2MServiceType myenum in M2MServiceType.Values)
                {
                    if (string.Compare(type, myenum.type, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return myenum;
                    }
                }
            }

            ErrorMsg = "Unable to find any matching value in enum M2MServiceType!!" + Environment.NewLine;
            return null;
        }
    }
}
