/*
 * Describes the recognised command-line flags as a fixed set of instances, each with its flag text
 * and whether it is required. getOptionsFromArgs walks the arguments as flag/value pairs into a
 * dictionary keyed by these instances. On malformed input it prints usage and throws
 * ArgumentException, and it then checks that every required flag was seen. GetOption reads a
 * single value back from that dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SBR2Lodge
{
    public class Option
    {
        /// <summary>
        /// The first six flags are required; the remaining seven are optional and appear bracketed
        /// in the usage line.
        /// </summary>
        public static readonly Option EXCHANGE_PROFILE = new Option("-exchangeProfile", true);
        public static readonly Option REQUEST_FOLDER = new Option("-requestFolder", true);
        public static readonly Option CERTIFICATE_ALIAS = new Option("-certificateAlias", true);
        public static readonly Option AUSKEY_PASSPHRASE = new Option("-ausKeyPassPhrase", true);
        public static readonly Option SAML_FLAG = new Option("-samlFlag", true);
        public static readonly Option VANGUARD_ENDPOINT = new Option("-vanguardEndpoint", true);
        public static readonly Option OVERRIDE_OWNER_ORGANIZATION_NAME = new Option("-overrideOwnerOrgName", false);
        public static readonly Option OVERRIDE_OWNER_ORGANIZATION_ROLE = new Option("-overrideOwnerOrgRole", false);
        public static readonly Option OVERRIDE_OWNER_ORGANIZATION_BUSINESS_ID = new Option("-overrideOwnerOrgBusinessId", false);
        public static readonly Option OVERRIDE_OWNER_ORGANIZATION_BUSINESS_ID_TYPE = new Option("-overrideOwnerOrgBusinessIdType", false);
        public static readonly Option ATTACHMENT_TYPE = new Option("-attachmentType", false);
        public static readonly Option ENABLE_AUDIT = new Option("-enableAudit", false);
        public static readonly Option M2M_STS_ENDPOINT = new Option("-M2MSTSEndpoint", false);

        private string optionFlag;

        private bool required;

        /// <summary>
        /// This order sets the order of the usage text and of the required-option check, so the
        /// first missing required flag in this list is the one reported.
        /// </summary>
        public static IEnumerable<Option> Values
		{
			get { 
					yield return EXCHANGE_PROFILE;
					yield return REQUEST_FOLDER;
					yield return CERTIFICATE_ALIAS;
					yield return AUSKEY_PASSPHRASE;
					yield return SAML_FLAG;
					yield return VANGUARD_ENDPOINT;
					yield return OVERRIDE_OWNER_ORGANIZATION_NAME;
					yield return OVERRIDE_OWNER_ORGANIZATION_ROLE;
					yield return OVERRIDE_OWNER_ORGANIZATION_BUSINESS_ID;
					yield return OVERRIDE_OWNER_ORGANIZATION_BUSINESS_ID_TYPE;
					yield return ATTACHMENT_TYPE;
					yield return ENABLE_AUDIT;
					yield return M2M_STS_ENDPOINT;
			}
		}

		public string getOptionFlag()
        {
            return optionFlag;
        }

        public bool isRequired()
        {
            return required;
        }

        private Option(string optionFlag, bool required)
        {
            this.optionFlag = optionFlag;
            this.required = required;
        }

        public static void PrintUsage()
        {
            StringBuilder usage = new StringBuilder();
            // Each option is printed as "flag <flag without its dash>", wrapped in brackets when it
            // is optional.
            usage.Append(System.Environment.NewLine + "usage: ReferenceClient_0_5" + System.Environment.NewLine);

            foreach (Option option in Values)
            {
                // For example, REQUEST_FOLDER gives " -requestFolder <requestFolder>" and
                // ATTACHMENT_TYPE gives " [-attachmentType <attachmentType>]".
                usage.Append((option.isRequired() ? " " : " [") +
                        option.getOptionFlag() + " <" +
                        option.getOptionFlag().Substring(1) + ">" +
                        (option.isRequired() ? "" : "]"));
            }

            usage.Append(System.Environment.NewLine);

            Console.WriteLine(usage.ToString());
        }

        public static Dictionary<Option, String> getOptionsFromArgs(String[] args)
        {
            Dictionary<Option, String> options = new Dictionary<Option, String>();

            // Arguments must alternate flag then value. For args {"-requestFolder", "req",
            // "-samlFlag", "true"}, index 0 matches, ++i consumes "req" at index 1, and the loop
            // resumes at index 2.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("-"))
                {
                    // A flag in the last position has no following value, so it is rejected here.
                    if (i < args.Length - 1)
                    {
                        bool foundOption = false;
                        foreach (Option option in Values)
                        {
                            // Flags match ignoring case, so "-REQUESTFOLDER" is accepted. The next
                            // argument is taken as the value even if it also begins with a dash.
                            if (option.getOptionFlag().Equals(args[i], StringComparison.InvariantCultureIgnoreCase))
                            {
                                foundOption = true;
                                // Dictionary.Add throws ArgumentException when the same flag
                                // appears twice, so a repeated flag ends parsing.
                                options.Add(option, args[++i]);
                                break;
                            }
                        }
                        if (!foundOption)
                        {
                            PrintUsage();
                            throw new ArgumentException(
                                    "Command line flag " + args[i] +
                                    " not recognized.");
                        }
                    }
                    else
                    {
                        PrintUsage();
                        throw new ArgumentException(
                                "Command line flag " + args[i] +
                                " has no option.");
                    }
                }
                else
                {
                    // Any argument standing where a flag is expected but lacking a leading dash
                    // lands here, such as a second value after one already consumed.
                    PrintUsage();
                    throw new ArgumentException(
                            "Command line option " + args[i] +
                            " has no flag.");
                }
            }

            foreach (Option option in Values)
            {
                if (option.isRequired() &&
                        !options.ContainsKey(option))
                {
                    // Unlike the parsing errors above, this failure does not print usage first.
                    throw new ArgumentException(
                            "Required option " + option.getOptionFlag() +
                            " not found.");
                }
            }

            return options;
        }


        public static String GetOption(Option option, Dictionary<Option, String> options)
        {
            // TryGetValue always assigns its out parameter, so a missing key leaves null here
            // rather than the empty string. Optional options that were not given therefore come
            // back as null.
            String optionValue = "";

            options.TryGetValue(option, out optionValue);

            if (option.isRequired() && optionValue == null)
            {
                PrintUsage();
                throw new ArgumentException(
                        "Required option " + option.getOptionFlag() +
                        " not found.");
            }

            return optionValue;
        }

    }

}
