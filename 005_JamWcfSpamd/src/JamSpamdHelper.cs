/*
 * Implements the spam helper service. Each call decodes the mail bytes as UTF-8 and passes the
 * text to a new SpamDTest for learning or scanning. Static members lazily create a shared
 * WCFServiceHost and get a client proxy bound to it. Shutdown runs on a separate thread, so
 * ShutdownApplication returns without waiting for the exit.
 */
using System;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Jam.ServiceModel;
using SpamUtils;


namespace Jam.WcfSpamd
{
    public class JamSpamdHelper : SpamDTest, IJamSpamdHelper
    {
        static WCFServiceHost m_HostInstance;
        public static WCFServiceHost HostInstance
        {
            get
            {
                if (m_HostInstance == null)
                {
                    m_HostInstance = new WCFServiceHost();
                    // Uses the same product name that JamSpamdWcfHost gives its host.
                    m_HostInstance.ProductName = "SpamAssassin";
                }
                return m_HostInstance;
            }
            set { m_HostInstance = value; }
        }
        public static IJamSpamdHelper Instance
        {
            get 
            {
                // Each read calls the factory with the current HostInstance, which creates the
                // default host on first use.
                return WCFClientChannelFactory.GetWCFObject<IJamSpamdHelper>(HostInstance);
            }
        }
        public void TestChannel() { }
        public bool TrainBayes(byte[] pMail, bool pIsSpam, bool pForgetBeforeTelling)
        {
            var sMail = Encoding.UTF8.GetString(pMail);
            SpamDTest sdTest = new SpamDTest();
            var bRet = sdTest.Learn(sMail, pIsSpam, pForgetBeforeTelling);
            // A null result from Learn is reported as false, the same as an explicit false.
            if (bRet.HasValue && bRet.Value)
                return true;

            else
                return false;
        }
        public SpamTestResults SpamTest(byte[] pMail)
        {
            var sMail = Encoding.UTF8.GetString(pMail);
            SpamDTest sdTest = new SpamDTest();
            return sdTest.Scan(sMail);
        }
        public void ShutdownApplication()
        {
            new Thread(() =>
            {
                Thread.Sleep(1);
                Environment.Exit(0);
            }).Start();
        }
    }
}
