using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;

namespace Jam.ServiceModel
{
    /// <summary>
    /// Hosts the product's WCF services on this machine. A service's address follows from the
    /// product name and its contract alone (http://localhost:port/ProductName/Contract), so a
    /// client can find it without the host.
    /// </summary>
    public class WCFServiceHost
    {
        #region Fields

        public const int cDefaultPort = 8733;
        private readonly List<Action> m_PendingServices = new List<Action>();
        private readonly List<ServiceHost> m_ServiceHosts = new List<ServiceHost>();

        #endregion

        #region Constructors

        public WCFServiceHost()
        {
            Port = cDefaultPort;
        }

        #endregion

        #region Properties

        public int Port { get; set; }

        public string ProductName { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// The binding of every service and client: whole mails travel in the messages, so the
        /// size limits are lifted.
        /// </summary>
        public static Binding CreateBinding()
        {
            return new BasicHttpBinding
            {
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
                ReaderQuotas = XmlDictionaryReaderQuotas.Max,
                SendTimeout = TimeSpan.FromMinutes(5),
                ReceiveTimeout = TimeSpan.FromMinutes(5)
            };
        }

        /// <summary>
        /// Adds a service to be opened by StartServices.
        /// </summary>
        /// <param name="pServiceType">the class that implements TContract</param>
        /// <param name="pIncludeExceptionDetailInFaults">whether faults carry the exception details</param>
        /// <param name="pSingletonInstance">an instance to serve every call, or null for one instance a call</param>
        public void AddService<TContract>(Type pServiceType, bool pIncludeExceptionDetailInFaults, object pSingletonInstance)
        {
            m_PendingServices.Add(() =>
            {
                var lHost = pSingletonInstance == null ? new ServiceHost(pServiceType) : new ServiceHost(pSingletonInstance);
                lHost.AddServiceEndpoint(typeof(TContract), CreateBinding(), GetEndPointUrl(typeof(TContract)));
                var lDebug = lHost.Description.Behaviors.Find<System.ServiceModel.Description.ServiceDebugBehavior>();
                if (lDebug == null)
                    lHost.Description.Behaviors.Add(lDebug = new System.ServiceModel.Description.ServiceDebugBehavior());
                lDebug.IncludeExceptionDetailInFaults = pIncludeExceptionDetailInFaults;
                lHost.Open();
                m_ServiceHosts.Add(lHost);
            });
        }

        public void DestroyServices()
        {
            foreach (var lHost in m_ServiceHosts)
                lHost.Close();
            m_ServiceHosts.Clear();
        }

        public Uri GetEndPointUrl(Type pContract)
        {
            return new Uri(string.Format("http://localhost:{0}/{1}/{2}", Port, ProductName, pContract.Name));
        }

        /// <summary>
        /// Opens the services added since the last call.
        /// </summary>
        public void StartServices()
        {
            foreach (var lStart in m_PendingServices)
                lStart();
            m_PendingServices.Clear();
        }

        #endregion
    }
}
