using System.ServiceModel;

namespace Jam.ServiceModel
{
    /// <summary>
    /// Creates client proxies for the services of a WCFServiceHost.
    /// </summary>
    public static class WCFClientChannelFactory
    {
        /// <summary>
        /// A proxy to the host's service of contract T, over the host's binding.
        /// </summary>
        public static T GetWCFObject<T>(WCFServiceHost pHost) where T : class
        {
            var lFactory = new ChannelFactory<T>(WCFServiceHost.CreateBinding(), new EndpointAddress(pHost.GetEndPointUrl(typeof(T))));
            return lFactory.CreateChannel();
        }
    }
}
