using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds a session channel to the application server's service over net.tcp.
    /// valueA is the server's host name or address and valueB its port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/"));
            Channel = factory.CreateChannel();
        }

        /// <summary>
        /// The channel that the factory created for net.tcp://valueA:valueB/.
        /// </summary>
        public T Channel { get; private set; }
    }
}
