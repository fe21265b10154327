using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace Jam.SpamUtils
{
    /// <summary>
    /// Client of the spamd protocol (SPAMC/SPAMD 1.x): one TCP connection a call.
    /// </summary>
    public class SpamAssassinProtocol
    {
        #region Fields

        /// <summary>
        /// 1.3 or higher, or spamd sends no "Spam:" header and so no score.
        /// </summary>
        private const string cProtocolVersion = "SPAMC/1.5";
        private readonly string m_ServerName;
        private int m_ServerPort;

        #endregion

        #region Constructors

        public SpamAssassinProtocol(string pServerName, int pServerPort)
        {
            m_ServerName = pServerName;
            m_ServerPort = pServerPort;
            UserName = string.Empty;
        }

        #endregion

        #region Properties

        public int ServerPort
        {
            get { return m_ServerPort; }
            set { m_ServerPort = value; }
        }

        /// <summary>
        /// The spamd user whose settings apply; empty sends no User header.
        /// </summary>
        public string UserName { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Has spamd check the mail (PROCESS): the mail comes back with spamd's headers.
        /// </summary>
        /// <exception cref="SocketException">spamd could not be reached</exception>
        /// <exception cref="ProtocolViolationException">spamd's reply was an error or unreadable</exception>
        public SpamAssassinProcessResult ExecuteProcess(SpamAssassinProcessArgs pArgs)
        {
            var lReply = Execute("PROCESS", pArgs.TextToCheck, new List<string>());
            if (lReply.Code < 0)
                throw new ProtocolViolationException("spamd's reply could not be read: " + lReply.StatusLine);
            return new SpamAssassinProcessResult(lReply.Headers, lReply.Body);
        }

        /// <summary>
        /// Tells spamd how to learn or report the mail (TELL).
        /// </summary>
        /// <exception cref="SocketException">spamd could not be reached</exception>
        /// <exception cref="ProtocolViolationException">spamd's reply was an error</exception>
        public SpamAssassinTellResult ExecuteTell(SpamAssassinTellArgs pArgs)
        {
            var lHeaders = new List<string>();
            if (pArgs.MessageClass.HasValue)
                lHeaders.Add("Message-class: " + pArgs.MessageClass.Value);
            if (pArgs.SetLocations != Locations.None)
                lHeaders.Add("Set: " + LocationsText(pArgs.SetLocations));
            if (pArgs.RemoveLocations != Locations.None)
                lHeaders.Add("Remove: " + LocationsText(pArgs.RemoveLocations));
            var lReply = Execute("TELL", pArgs.TextToCheck, lHeaders);
            return new SpamAssassinTellResult(lReply.Code < 0 ? (bool?)null : Regex.IsMatch(lReply.Headers, @"^DidSet:", RegexOptions.Multiline | RegexOptions.IgnoreCase));
        }

        private static string LocationsText(Locations pLocations)
        {
            return pLocations == Locations.Both ? "local, remote" : pLocations.ToString().ToLowerInvariant();
        }

        private SpamdReply Execute(string pCommand, string pMail, List<string> pHeaders)
        {
            var lMail = Encoding.UTF8.GetBytes(pMail ?? string.Empty);
            var lRequest = new StringBuilder(pCommand + " " + cProtocolVersion + "\r\n");
            lRequest.Append("Content-length: " + lMail.Length.ToString(CultureInfo.InvariantCulture) + "\r\n");
            if (!string.IsNullOrEmpty(UserName))
                lRequest.Append("User: " + UserName + "\r\n");
            foreach (var lHeader in pHeaders)
                lRequest.Append(lHeader + "\r\n");
            lRequest.Append("\r\n");

            using (var lClient = new TcpClient())
            {
                lClient.Connect(m_ServerName, m_ServerPort);
                using (var lStream = lClient.GetStream())
                {
                    var lRequestBytes = Encoding.ASCII.GetBytes(lRequest.ToString());
                    lStream.Write(lRequestBytes, 0, lRequestBytes.Length);
                    lStream.Write(lMail, 0, lMail.Length);
                    lClient.Client.Shutdown(SocketShutdown.Send);
                    using (var lReply = new MemoryStream())
                    {
                        lStream.CopyTo(lReply);
                        return new SpamdReply(Encoding.UTF8.GetString(lReply.ToArray()));
                    }
                }
            }
        }

        #endregion

        #region Nested types

        /// <summary>
        /// spamd's reply: "SPAMD/1.1 code message", headers, an empty line, the body.
        /// </summary>
        private class SpamdReply
        {
            public SpamdReply(string pReply)
            {
                var lHeaderEnd = pReply.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                var lHead = lHeaderEnd < 0 ? pReply : pReply.Substring(0, lHeaderEnd);
                Body = lHeaderEnd < 0 ? string.Empty : pReply.Substring(lHeaderEnd + 4);
                var lLineEnd = lHead.IndexOf("\r\n", StringComparison.Ordinal);
                StatusLine = lLineEnd < 0 ? lHead : lHead.Substring(0, lLineEnd);
                Headers = lLineEnd < 0 ? string.Empty : lHead.Substring(lLineEnd + 2);
                var lStatus = Regex.Match(StatusLine, @"^SPAMD/\d+\.\d+\s+(\d+)\s*(.*)$");
                Code = lStatus.Success ? int.Parse(lStatus.Groups[1].Value, CultureInfo.InvariantCulture) : -1;
                if (Code > 0)
                    throw new ProtocolViolationException("spamd answered " + StatusLine);
            }

            public string Body { get; private set; }

            /// <summary>The response code; -1 when there was no readable status line.</summary>
            public int Code { get; private set; }

            public string Headers { get; private set; }

            public string StatusLine { get; private set; }
        }

        #endregion
    }

    /// <summary>
    /// What a PROCESS call sends.
    /// </summary>
    public class SpamAssassinProcessArgs
    {
        /// <summary>The whole raw mail.</summary>
        public string TextToCheck { get; set; }
    }

    /// <summary>
    /// What spamd answered to PROCESS.
    /// </summary>
    public class SpamAssassinProcessResult
    {
        public SpamAssassinProcessResult(string pHeaders, string pProcessedMessage)
        {
            ProcessedMessage = pProcessedMessage;
            // "Spam: True ; 1002.5 / 5.0"
            var lScore = Regex.Match(pHeaders, @"^Spam:[^;]*;\s*(-?[\d.]+)\s*/", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            Score = lScore.Success ? double.Parse(lScore.Groups[1].Value, CultureInfo.InvariantCulture) : global::SpamUtils.SpamTestResults.ScanErrorScore;
        }

        /// <summary>The mail with spamd's headers.</summary>
        public string ProcessedMessage { get; private set; }

        public double Score { get; private set; }
    }

    /// <summary>
    /// What a TELL call sends: the mail, its class and where it is learned or forgotten.
    /// </summary>
    public class SpamAssassinTellArgs
    {
        public MessageClass? MessageClass { get; private set; }

        public Locations RemoveLocations { get; private set; }

        public Locations SetLocations { get; private set; }

        /// <summary>The whole raw mail.</summary>
        public string TextToCheck { get; set; }

        /// <summary>
        /// Replaces the whole state of the request with the one of the action.
        /// </summary>
        public void SetAction(TellAction pAction)
        {
            MessageClass = null;
            SetLocations = Locations.None;
            RemoveLocations = Locations.None;
            switch (pAction)
            {
                case TellAction.LearnMessageAsSpam:
                    MessageClass = SpamUtils.MessageClass.spam;
                    SetLocations = Locations.Local;
                    break;
                case TellAction.LearnMessageAsHam:
                    MessageClass = SpamUtils.MessageClass.ham;
                    SetLocations = Locations.Local;
                    break;
                case TellAction.ForgetLearnedMessage:
                    RemoveLocations = Locations.Local;
                    break;
                case TellAction.ReportSpamMessage:
                    MessageClass = SpamUtils.MessageClass.spam;
                    SetLocations = Locations.Both;
                    break;
                case TellAction.RevokeHamMessage:
                    MessageClass = SpamUtils.MessageClass.ham;
                    SetLocations = Locations.Local;
                    RemoveLocations = Locations.Remote;
                    break;
                case TellAction.ReportSpamMessageWithoutBayes:
                    MessageClass = SpamUtils.MessageClass.spam;
                    SetLocations = Locations.Remote;
                    break;
                case TellAction.RevokeHamMessageWithoutBayes:
                    MessageClass = SpamUtils.MessageClass.ham;
                    RemoveLocations = Locations.Remote;
                    break;
            }
        }
    }

    /// <summary>
    /// What spamd answered to TELL.
    /// </summary>
    public class SpamAssassinTellResult
    {
        public SpamAssassinTellResult(bool? pDidSet)
        {
            DidSet = pDidSet;
        }

        /// <summary>
        /// true when spamd set the message class (a DidSet header came back), false when it
        /// answered without one (already learned, Bayes off), null when there was no usable answer.
        /// </summary>
        public bool? DidSet { get; private set; }
    }
}
