/*
 * Defines a closed set of four interaction patterns as shared instances, each carrying a display
 * string. The private constructor means no other instances exist, so callers can compare them by
 * reference, and FromString maps text back to one of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Common.Logger;

namespace SBR2Lodge
{
    class InteractionType
    {
        public static readonly InteractionType TWO_WAY_SYNC = new InteractionType("Two-Way/Sync");

        public static readonly InteractionType ONE_WAY_PUSH = new InteractionType("One-Way/Push");

        public static readonly InteractionType ONE_WAY_SELECT_PULL = new InteractionType("One-Way/Pull");

        public static readonly InteractionType TWO_WAY_PUSH_PULL = new InteractionType("Two-Way/Push-and-Pull");

        private string interactionType;

		/// <summary>
		/// Yields the four instances in declaration order, which is also the order FromString
		/// searches.
		/// </summary>
		public static IEnumerable<InteractionType> Values
		{
			get {
					yield return TWO_WAY_SYNC;
					yield return ONE_WAY_PUSH;
					yield return ONE_WAY_SELECT_PULL;
					yield return TWO_WAY_PUSH_PULL;
			}
		}

		public string GetInteractionType()
        {
            return this.interactionType;
        }

        public override String ToString()
        {
            return interactionType;
        }

        private InteractionType(String patternName)
        {
            interactionType = patternName;
        }

        /// <summary>
        /// Matching ignores case under the invariant culture, so "one-way/push" yields
        /// ONE_WAY_PUSH; null or unmatched text logs an error and returns null, which callers must
        /// handle.
        /// </summary>
        public static InteractionType FromString(String text)
        {
            if (text != null)
            {
                foreach (InteractionType ap in InteractionType.Values)
                {
                    if (text.Equals(ap.interactionType, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return ap;
                    }
                }
            }
            Log.Error("Unable to find any matching value in enum InteractionType.");
            return null;
        }
    }
}
