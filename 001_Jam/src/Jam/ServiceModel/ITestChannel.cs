using System.ServiceModel;

namespace Jam.ServiceModel
{
    /// <summary>
    /// A call that does nothing, so a client can see that the channel to a service works.
    /// </summary>
    [ServiceContract]
    public interface ITestChannel
    {
        [OperationContract]
        void TestChannel();
    }
}
