/*
 * Wraps the local spam-scanning daemon. SpamD controls its Windows service and exposes settings
 * read lazily through the SpamdOptions and SpamdServiceOptions singletons. SpamDTest sends
 * messages to the daemon through a SpamAssassinProtocol object. Learning makes one or two tell
 * calls on a shared argument object. Scanning makes one process call and copies the processed
 * message, score, header and report into a SpamTestResults. On a socket error, a scan starts the
 * service, refreshes the port, waits and retries until a deadline, extends that deadline once per
 * instance, and then throws SpamdTimeoutException.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.ServiceProcess;
using System.Globalization;
using System.Net.Sockets;
using System.Threading;
using Jam.Utils;
using Jam.IO;
using Jam.Net;
using Jam.SpamUtils;
using Jam.ServiceProcess;
using Jam.ExtensionMethods;
using SpamUtils.Properties;
using Jam.Configuration;

namespace SpamUtils
{
    [Serializable]
    public class SpamdTimeoutException : System.TimeoutException
    {
        public SpamdTimeoutException()
        {
        }

        public SpamdTimeoutException(String pMessage)
            : base(pMessage)
        {
        }

        public SpamdTimeoutException(String pMessage, Exception pInnerException)
            : base(pMessage, pInnerException)
        {
        }

        /// <summary>
        /// Serialization constructor that goes with the [Serializable] attribute, so the exception
        /// can be rebuilt from serialized data.
        /// </summary>
        protected SpamdTimeoutException(
            System.Runtime.Serialization.SerializationInfo pInfo,
            System.Runtime.Serialization.StreamingContext pContext)
            : base(pInfo, pContext)
        {
        }
    }

    /// <summary>
    /// Access to the SpamD service and its settings
    /// </summary>
    public static class SpamD
    {
        /// <summary>
        /// Used only by the SpamDTest constructors that take no port; the port the service actually
        /// listens on comes from ListeningPort.
        /// </summary>
        public const int cDefaultPort = 783;
        /// <summary>
        /// Default client timeout in milliseconds; Scan splits it into two halves for its retry
        /// deadlines.
        /// </summary>
        public const int cSpamCTimeOut = 50000;
        public const string cSpamDEXEFile = "spamd.exe";
        public const string cSpamDServiceName = "SpamdServiceControl";

        public static string BayesPath
        {
            get { return SpamdOptions.Instance.BayesPath; }
        }

        public static StringCollection CustomSettingsFiles
        {
            // Builds a new collection on every read. Directory.GetFiles throws if the site rules
            // folder is empty or missing.
            get { return new StringCollectionEx(Directory.GetFiles(SiteRulesFolder, SpamAssassinConstants.CustomRulesFilePattern, SearchOption.TopDirectoryOnly)); }
        }

        public static string EXEFileLocation
        {
            // A null SpamAssassinPath becomes empty, which makes the result the bare relative name
            // "spamd.exe".
            get { return Path.Combine(SpamdServiceOptions.Instance.SpamAssassinPath ?? string.Empty, cSpamDEXEFile); }
        }

        public static int ListeningPort
        {
            get { return SpamdOptions.Instance.ListenPort; }
        }

        public static string SiteRulesFolder
        {
            get { return SpamdOptions.Instance.SiteConfigPath; }
        }

        public static string UserPrefsPath
        {
            get { return SpamdServiceOptions.Instance.UserProfilePath; }
        }

        public static bool IsServiceRunning()
        {
            // Because && short-circuits, the status is queried only for an installed service; an
            // uninstalled one gives false.
            return Service.IsServiceInstalled(cSpamDServiceName)
                && Service.GetServiceStatus(cSpamDServiceName) == ServiceControllerStatus.Running;
        }

        public static void StartService()
        {
            // If the plain start fails and the service is disabled, its start mode is set to
            // Manual and the start is tried once more. The result of that second attempt is not
            // checked. If the service is not disabled, nothing more is done.
            if (!Service.SimpleStartService(cSpamDServiceName))
            {
                if (Service.IsServiceDisabled(cSpamDServiceName))
                {
                    Service.SetServiceStartMode(cSpamDServiceName, ServiceStartMode.Manual);
                    Service.SimpleStartService(cSpamDServiceName);
                }
            }
        }

        public static void StopService()
        {
            Service.SimpleStopService(cSpamDServiceName);
        }
    }

    /// <summary>
    /// Client for the SpamD service
    /// </summary>
    public class SpamDTest : ISpamTest
    {
        /// <summary>
        /// Milliseconds to sleep between scan retries. It is also subtracted from the first
        /// deadline and used as the divisor that turns the timeout into seconds in the error
        /// message.
        /// </summary>
        public const int cSpamCTimeoutWait = 1000;
        public const string cSpamDServerName = "127.0.0.1";

        private readonly Jam.SpamUtils.SpamAssassinProtocol m_SAProtocol;
        /// <summary>
        /// Result of the most recent scan, kept after Scan returns.
        /// </summary>
        private Jam.SpamUtils.SpamAssassinProcessResult m_SAResult;
        /// <summary>
        /// Set once the deadline has been extended. Nothing here resets it, so the extension
        /// happens at most once in an instance's lifetime.
        /// </summary>
        private bool m_SecondTry;
        private int m_SpamCTimeout;

        #region constructors
        /// <summary>
        /// Loopback address, port 783, a 50000 ms timeout and an empty user name.
        /// </summary>
        public SpamDTest()
            : this(cSpamDServerName, SpamD.cDefaultPort, SpamD.cSpamCTimeOut, "")
        {
        }

        public SpamDTest( int pClientTimeout )
            : this( cSpamDServerName, SpamD.cDefaultPort, pClientTimeout, "" )
        {
        }

        public SpamDTest(string pServerName, int pServerPort)
            : this(pServerName, pServerPort, SpamD.cSpamCTimeOut, "")
        {
        }

        public SpamDTest(string pServerName, int pServerPort, string pUserName)
            : this(pServerName, pServerPort, SpamD.cSpamCTimeOut, pUserName)
        {
        }

        /// <summary>
        /// The timeout is only stored for Scan's retry deadlines; it is not passed to the protocol
        /// object.
        /// </summary>
        public SpamDTest(string pServerName, int pServerPort, int pClientTimeout, string pUserName)
        {
            m_SpamCTimeout = pClientTimeout;
            m_SAProtocol = new Jam.SpamUtils.SpamAssassinProtocol(pServerName, pServerPort);
            m_SAProtocol.UserName = pUserName;
        }
        #endregion constructors

        ///<summary>
        ///Timeout on sending and receiving messages
        ///</summary>
        public int SpamCTimeOut
        {
            get { return m_SpamCTimeout; }
            set { m_SpamCTimeout = value; }
        }

        /// <summary>
        /// Learns a message
        /// </summary>
        /// <param name="pMail">mail contents to feed SpamD</param>
        /// <param name="pIsSpam">whether the mail is spam or not</param>
        /// <remarks>Documented 2005-09-22</remarks>
        public static bool? Learn( string pMail, bool pIsSpam )
        {
            // Uses a default instance and always forgets any earlier learning of the message
            // first.
            SpamDTest spamdc = new SpamDTest();
            return spamdc.Learn( pMail, pIsSpam, true );
        }

        /// <summary>
        /// Learns a message
        /// </summary>
        /// <param name="pMail">mail contents to feed SpamD</param>
        /// <param name="pIsSpam">whether the mail is spam or not</param>
        /// <remarks>Documented 2005-09-22</remarks>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "forget")]
        public bool? Learn(string pMail, bool pIsSpam,
            bool pForgetBeforeTelling)
        {
            // One argument object serves both calls, so SetAction must come before each
            // ExecuteTell. The result of the forget call is discarded.
            SpamAssassinTellArgs tellArgs = new SpamAssassinTellArgs();
            tellArgs.TextToCheck = pMail;
            if (pForgetBeforeTelling)
            {
                tellArgs.SetAction(Jam.SpamUtils.TellAction.ForgetLearnedMessage);
                m_SAProtocol.ExecuteTell(tellArgs);
            }
            if (pIsSpam)
            {
                tellArgs.SetAction(Jam.SpamUtils.TellAction.LearnMessageAsSpam);
            }
            else
            {
                tellArgs.SetAction(Jam.SpamUtils.TellAction.LearnMessageAsHam);
            }
            SpamAssassinTellResult res = m_SAProtocol.ExecuteTell(tellArgs);
            // Only the result of the final learn call is returned.
            return res.DidSet;
        }

        /// <summary>
        /// scan the message - a check operation result will be returned
        /// </summary>
        /// <param name="pMail">message to be checked</param>
        /// <returns><see cref="SpamTestResults"/></returns>
        /// <remarks>Documented by Dev03, 2008-07-24</remarks>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
        public SpamTestResults Scan( Stream pMail )
        {
            // Reads the whole stream into memory as a string, then scans that string.
            return Scan( pMail.ToStringBuilder().ToString() );
        }

        /// <summary>
        /// scan the message - a check operation result will be returned
        /// </summary>
        /// <param name="pMail">message to be checked</param>
        /// <returns><see cref="SpamTestResults"/></returns>
        /// <remarks>Documented by Dev03, 2008-07-24</remarks>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
        public SpamTestResults Scan( string pMail )
        {
            SpamTestResults r = new SpamTestResults();
            SpamAssassinProcessArgs args = new SpamAssassinProcessArgs();
            args.TextToCheck = pMail;
            DateTime startTime = DateTime.Now;
            // Integer arithmetic; with the default 50000 ms this gives 25000 - 1000 = 24000 ms
            // after the start time.
            DateTime maxFirstReconnectTime = startTime.AddMilliseconds( ( m_SpamCTimeout / 2 ) - cSpamCTimeoutWait );
            m_SAResult = InternalScan(m_SAProtocol, args, maxFirstReconnectTime );
            r.ScannedMail = m_SAResult.ProcessedMessage;
            r.Score = m_SAResult.Score;
            // The header is taken from the processed message, which carries the daemon's added
            // spam headers.
            r.ScannedHeader = MailHelpers.GetMailHeader(m_SAResult.ProcessedMessage);
            // The TestHits setter decodes this value and turns each "* " into a line break.
            r.TestHits = MailHelpers.GetHeaderFieldValues(r.ScannedHeader, "X-Spam-Report").Text;
            return r;
        }

        /// <summary>
        /// Only SocketException is caught; any other failure from the protocol reaches the caller
        /// unchanged.
        /// </summary>
        [ SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
        private SpamAssassinProcessResult InternalScan(SpamAssassinProtocol pSAProt, SpamAssassinProcessArgs pArgs,
                                                       DateTime pMaxTime)
        {
            try
            {
                return pSAProt.ExecuteProcess( pArgs );
            }
            catch (SocketException ex)
            {
                Debug.WriteLine( ex.ToString() );
                // Retries by recursion, so each attempt adds a stack frame. Errors from starting
                // the service or reading the port are only written to the debug output, so the
                // next attempt still runs.
                if ( pMaxTime > DateTime.Now )
                {
                    try
                    {
                        SpamD.StartService();
                    }
                    catch( Exception startEx )
                    {
                        Debug.WriteLine( startEx.ToString() );
                    }
                    try
                    {
                        // in case SpamD was reconfigured during the call and the port has changed
                        pSAProt.ServerPort = SpamD.ListeningPort;
                    }
                    catch( Exception ex2 )
                    {
                        Debug.WriteLine( ex2.ToString() );
                    }
                    // Gives the service time to start, and limits retries to about one per second.
                    Thread.Sleep( cSpamCTimeoutWait );
                    return InternalScan( pSAProt, pArgs, pMaxTime );
                }
                else if ( !m_SecondTry )
                {
                    // Example with the default: a deadline of start + 24000 ms becomes start +
                    // 49000 ms, about one wait short of the full 50000 ms.
                    m_SecondTry = true;
                    return InternalScan( pSAProt, pArgs, pMaxTime.AddMilliseconds( m_SpamCTimeout / 2 ) );
                }
                else
                {
                    // With the default timeout this reports 50000 / 1000 = 50 seconds, using
                    // integer division. The SocketException is kept as the inner exception.
                    throw new SpamdTimeoutException(string.Format(CultureInfo.InvariantCulture,
                        "Contacting spamd timed out ({0}s).", (m_SpamCTimeout / cSpamCTimeoutWait).ToString(CultureInfo.InvariantCulture)), ex);
                }
            }
        }
    }
}
