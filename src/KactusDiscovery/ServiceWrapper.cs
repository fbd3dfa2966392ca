using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds a session channel to the application server's service over net.tcp.
    /// host is the server's host name or address and port its port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/"));
            Channel = factory.CreateChannel();
        }

        /// <summary>
        /// The channel that the factory created for net.tcp://host:port/.
        /// </summary>
        public T Channel { get; private set; }
    }
}
