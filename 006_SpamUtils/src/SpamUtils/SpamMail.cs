/*
 * Holds the names of the spam-report headers, each with its trailing colon, and builds a copy of
 * that list with the subject header added at the end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using Jam.SpamUtils;
using Jam.Utils;
using Jam.Net;
using Jam.IO;

namespace SpamUtils
{
    /// <remarks>Documented by Dev05, 2008-03-06</remarks>
    public static class SpamMail
    {
        /// <summary>
        /// A public, non-readonly array: any caller can replace it or change its elements, and
        /// Spam_Header_Plus_Subject reads whatever it holds at call time.
        /// </summary>
        [SuppressMessage( "Microsoft.Usage", "CA2211:NonConstantFieldsShouldNotBeVisible" )]
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed. Suppression is OK here.")]
        public static string[] SPAM_HEADERS = { "X-Spam-Report:", "X-Spam-Summary:", "X-Spam-Status:", "X-Spam-Level:", "X-Spam-Checker-Version:", "X-Spam-Flag:" };

        /// <value>The spam header names followed by the subject header name.</value>
        /// <remarks>Documented by Dev02, 2008-04-03</remarks>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public static string[] Spam_Header_Plus_Subject
        {
            get
            {
                // A new array on every read. With six names it has length 7, and "Subject:" goes
                // at index 6.
                string[] result = new string[SPAM_HEADERS.Length + 1];
                SPAM_HEADERS.CopyTo(result, 0);
                result[SPAM_HEADERS.Length] = "Subject:";
                return result;
            }
        }
    }
}
