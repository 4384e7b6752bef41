using System.ServiceModel;

namespace KactusDiscovery
{
  // Crea el canal WCF (net.tcp, sin seguridad) hacia el servicio T del servidor de aplicaciones.
  public class ServiceWrapper<T>
  {
    public T Channel { get; private set; }

    public ServiceWrapper(string pStServidor, string pStPuerto)
    {
      var binding = new NetTcpBinding(SecurityMode.None);
      var address = new EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/" + typeof(T).Name);
      Channel = new ChannelFactory<T>(binding, address).CreateChannel();
    }
  }
}
