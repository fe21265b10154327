/*
 * Hosts the spam helper WCF service, either from a standalone executable or through a COM-visible
 * class. StartWcfHost names the host and then starts a new thread. That thread registers
 * JamSpamdHelper under the IJamSpamdHelper contract, hooks the WinForms ApplicationExit event to
 * destroy the services, and starts them. StartWcfHost returns the endpoint URL without waiting for
 * that thread. Main shows the URL in a message box and returns once the user dismisses it.
 */
using System;
using System.Runtime.InteropServices;
using Jam.ExtensionMethods;
using Jam.ServiceModel;
using System.Threading;

namespace Jam.WcfSpamd
{
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IJamSpamdWcfHost))]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("AE5345EF-D545-4DA6-B7D0-B0A35CEC610B")]
    public class JamSpamdWcfHost : IJamSpamdWcfHost
    {
        readonly WCFServiceHost m_WCFServiceHost = new WCFServiceHost();

        public string Initialize()
        {
            return StartWcfHost();
        }
        [STAThread]
        static void Main()
        {
            JamSpamdWcfHost jhost = new JamSpamdWcfHost();
            var sUrl = jhost.StartWcfHost();
            System.Windows.Forms.MessageBox.Show(
                "WCF service running at '{0}'.".FormatString(sUrl) + Environment.NewLine + "Hit Ok to stop WCF service.");

        }
        string StartWcfHost()
        {
            m_WCFServiceHost.ProductName = "SpamAssassin";
            new Thread(() =>
            {
                System.Windows.Forms.Application.ApplicationExit += new EventHandler(Application_ApplicationExit);
                m_WCFServiceHost.AddService<IJamSpamdHelper>(
                    typeof(JamSpamdHelper),
                    false,
                    null);
                m_WCFServiceHost.StartServices();

            }).Start();
            return m_WCFServiceHost.GetEndPointUrl(typeof(IJamSpamdHelper)).AbsoluteUri;
        }
        void Application_ApplicationExit(object sender, EventArgs e)
        {
            m_WCFServiceHost.DestroyServices();
        }
    }

    [ComVisible(true)]
    [Guid("9818D456-2400-4580-BEFB-FD60FB11C1A7")]
    public interface IJamSpamdWcfHost
    {
        /// <summary>
        /// Starts the hosted service and returns its endpoint URL as an absolute URI string.
        /// </summary>
        string Initialize();
    }
}
