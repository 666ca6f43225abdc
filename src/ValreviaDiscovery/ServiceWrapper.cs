using System.ServiceModel;

namespace ValreviaDiscovery
{
    // Canal al servidor de aplicaciones en el host y puerto que tenia la conexion por socket del cliente Delphi
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + host + ":" + port + "/"));
            // This must come before CreateChannel, which reads the contract's behaviors.
            KnownTypesBehavior.Apply(factory.Endpoint.Contract);
            Channel = factory.CreateChannel();
        }
    }
}
