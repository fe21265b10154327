/*
 * Turns one raw reply from the ClamAV service into a classified result. The second constructor
 * stores the command and then hands the reply to Parse. Parse sets the result type and, for
 * infected scans, fills ScanSource and VirusDefinition through the two helper parsers. The first
 * constructor is for failures that never produced a reply: it marks the result as Error and sets
 * only ErrorMessage. No property changes after construction ends.
 */
#region

using System;
using Jam.ClamAV.Properties;
using Jam.ExtensionMethods;

#endregion

namespace Jam.ClamAV.Results
{
    /// <summary>
    ///     Result for a command issuen to the ClamAV service
    /// </summary>
    public class ClamAVCommandResult
    {
        #region Constructors

        /// <summary>
        /// RawCommandResponse, ScanSource and VirusDefinition stay null here, so callers must read
        /// ErrorMessage for the cause.
        /// </summary>
        public ClamAVCommandResult(string pErrorMsg)
        {
            ErrorMessage = pErrorMsg;
            m_CommandResultType = ClamAVCommandResultTypes.Error;
        }

        public ClamAVCommandResult(string pCommandResponse, ClamAVProtocol.ClamAVCommands pUsedCommand)
        {
            // The command must be stored before Parse runs, because Parse branches on UsedCommand
            // to decide whether OK and FOUND endings apply.
            m_UsedCommand = pUsedCommand;
            RawCommandResponse = pCommandResponse;
            m_CommandResultType = Parse(RawCommandResponse);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Its characters are used as a trim set, not as a prefix: every leading or trailing
        /// backslash or question mark is removed from the scan source.
        /// </summary>
        private const string cUnknownHostPathPrefix = "\\?";

        private const string cScanOkResult = "OK";
        private const string cErrorResult = "ERROR";
        private const string cScanVirusFoundResult = "FOUND";
        private readonly ClamAVCommandResultTypes m_CommandResultType;

        private readonly ClamAVProtocol.ClamAVCommands m_UsedCommand;

        #endregion

        #region Properties

        public string RawCommandResponse { get; private set; }

        public ClamAVProtocol.ClamAVCommands UsedCommand
        {
            get { return m_UsedCommand; }
        }

        public string VirusDefinition { get; private set; }

        public ClamAVCommandResultTypes CommandResultType
        {
            get { return m_CommandResultType; }
        }

        /// <summary>
        /// Clean, Infected and Response count as valid; only Error and Unknown make this true.
        /// </summary>
        public bool IsInvalid
        {
            get
            {
                if (m_CommandResultType == ClamAVCommandResultTypes.Error) {return true;}
                return m_CommandResultType == ClamAVCommandResultTypes.Unknown;
            }
        }

        public string ErrorMessage { get; private set; }

        public string ScanSource { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// An ERROR ending is checked first, so a scan reply ending in ERROR is never Clean or
        /// Infected. For commands other than Scan and Instream, any non-empty text without that
        /// ending becomes Response. A scan reply ending in neither OK nor FOUND falls through to
        /// Unknown with a parse error message.
        /// </summary>
        private ClamAVCommandResultTypes Parse(string pCommandResponse)
        {
            if (pCommandResponse.IsNullOrEmpty())
            {
                ErrorMessage = Resources.ClamAVCommandResult_Parse_Response_from_the_ClamAV_service_was_empty;
                return ClamAVCommandResultTypes.Unknown;
            }

            // Trailing NUL characters are stripped before the suffix tests, since EndsWith would
            // otherwise fail on a NUL-padded reply.
            RawCommandResponse = pCommandResponse.TrimEnd(new[] {'\0'});

            if (RawCommandResponse.EndsWith(cErrorResult, StringComparison.OrdinalIgnoreCase))
            {
                return ClamAVCommandResultTypes.Error;
            }

            if (UsedCommand == ClamAVProtocol.ClamAVCommands.Scan || UsedCommand == ClamAVProtocol.ClamAVCommands.Instream)
            {
                if (RawCommandResponse.EndsWith(cScanOkResult, StringComparison.OrdinalIgnoreCase))
                {
                    return ClamAVCommandResultTypes.Clean;
                }

                if (RawCommandResponse.EndsWith(cScanVirusFoundResult, StringComparison.OrdinalIgnoreCase))
                {
                    ScanSource = ParseScanSource(RawCommandResponse);
                    VirusDefinition = ParseVirusDefinition(RawCommandResponse);
                    return ClamAVCommandResultTypes.Infected;
                }
            }
            else
                return ClamAVCommandResultTypes.Response;

            ErrorMessage = Resources.ClamAVCommandResult_Parse_Response_from_the_ClamAV_service_could_not_be_parsed;
            return ClamAVCommandResultTypes.Unknown;
        }

        /// <summary>
        /// Takes everything before the last colon, so 'stream: Eicar-Test FOUND' gives 'stream'.
        /// With no colon, or a colon only at index 0, the result is empty.
        /// </summary>
        private static string ParseScanSource(string pRawResult)
        {
            string result;

            result = string.Empty;
            //we know that the responseString conatains ": OK" or ": %VIRUSNAME% FOUND"
            if (pRawResult.LastIndexOf(':') > 0)
                result = pRawResult.Substring(0, pRawResult.LastIndexOf(':'));
            //Sometimes ClamAV sends litte odd fiels paths, the "?\"-prefix needs to be removed
            if (result.IsNotNullOrEmpty())
                result = result.Trim(cUnknownHostPathPrefix.ToCharArray());
            return result;
        }

        private static string ParseVirusDefinition(string pRawResult)
        {
            var result = string.Empty;
            //we know that the responseString conatains ": OK" or ": %VIRUSNAME% FOUND"
            var iPos = pRawResult.LastIndexOf(':') + 1;
            // The name lies between the last colon and the last FOUND. For 'stream: Eicar-Test
            // FOUND' the colon is at 6, so iPos is 7, FOUND starts at 19, the length is 12, and
            // the trimmed text is 'Eicar-Test'. With no colon iPos is 0 and the result stays
            // empty.
            if (iPos > 0)
            {
                var iLength = pRawResult.LastIndexOf(cScanVirusFoundResult, StringComparison.OrdinalIgnoreCase) - iPos;
                result = pRawResult.Substring(iPos, iLength).Trim();
            }

            return result;
        }

        #endregion

        #region Nested type: ClamAVCommandResultTypes

        /// <summary>
        ///     Different type of results
        /// </summary>
        public enum ClamAVCommandResultTypes
        {
            /// <summary>
            ///     The scanned file/stream is clean
            /// </summary>
            Clean,

            /// <summary>
            ///     The scanned file/stream is Infected
            /// </summary>
            Infected,

            /// <summary>
            ///     An error happend while trying to execute the command
            /// </summary>
            Error,

            /// <summary>
            ///     Not a result of a scan-command, look in the RawCommandResponse-string for the result
            /// </summary>
            Response,

            /// <summary>
            ///     Could not parse the response from the ClamAV service
            /// </summary>
            Unknown
        }

        #endregion
    }
}
