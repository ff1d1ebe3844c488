/*
 * Typed enumeration of attachment kinds with two fixed instances, BBRP and SRP, whose text
 * ToString returns.
 */
using System;
using System.Collections.Generic;

namespace SBR2Lodge
{
    class AttachmentType
    {
        private string attachmentType;

        /// <summary>
        /// Yields the instances in the order that FromString checks them.
        /// </summary>
        public static IEnumerable<AttachmentType> Values
        {
            get
            {
                yield return BBRP;
                yield return SRP;
            }
        }

        public static readonly AttachmentType BBRP = new AttachmentType("BBRP");
        public static readonly AttachmentType SRP = new AttachmentType("SRP");

        public override String ToString()
        {
            return attachmentType;
        }
        private AttachmentType(string attachmentType)
        {
            this.attachmentType = attachmentType;
        }
        /// <summary>
        /// Matching ignores case, so "bbrp" returns BBRP. Null or unknown text sets Error and
        /// returns null instead of throwing.
        /// </summary>
        public static AttachmentType FromString(String text, ref string Error)
        {
            if (text != null)
            {
                foreach (AttachmentType bEnum in AttachmentType.Values)
                {
                    if (string.Compare(text, bEnum.attachmentType, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return bEnum;
                    }
                }
            }

            Error = "Unable to find any matching value in enum AttachmentType.";
            return null;
        }
    }
}
