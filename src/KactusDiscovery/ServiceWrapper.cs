using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the sessionful channel to the application server: net.tcp, with no security, at
    /// net.tcp://{server}/{service}, server being host:port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string server, string service)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress(String.Format("net.tcp://{0}/{1}", server, service)));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
