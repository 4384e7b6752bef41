// Sustituto (stand-in) del servidor de aplicaciones que atiende el servicio IKNmLipriWCF por
// net.tcp. El servidor real es del fabricante y aquí no hay host WCF para .NET 10, así que este
// programa habla el framing de net.tcp (sesión duplex) y lee y escribe los mensajes con el
// codificador binario del propio paquete cliente de WCF.
// Uso: dotnet run --project stubs/KNmLipriServer -- PUERTO [SEGUNDOS]
// SEGUNDOS: inactividad tras la que cierra la sesión (600 por defecto).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using System.Xml.Linq;
using KNmLipriBD.ServiceReference;

namespace KNmLipriServer
{
  public static class Program
  {
    private const string Ns = "http://kactus";
    private static readonly Type[] g_conocidos = { typeof(object[]) };
    private static readonly BufferManager g_buffers = BufferManager.CreateBufferManager(0, int.MaxValue);
    private static int g_segundos;

    public static void Main(string[] args)
    {
      g_segundos = args.Length > 1 ? int.Parse(args[1]) : 600;
      var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
      listener.Start();
      Console.WriteLine("Escuchando en net.tcp://localhost:" + args[0] + "/IKNmLipriWCF");
      while (true)
      {
        var cliente = listener.AcceptTcpClient();
        Task.Run(() => Atender(cliente));
      }
    }

    // Una conexión es una sesión: preámbulo, mensajes (SizedEnvelope) y End.
    private static void Atender(TcpClient cliente)
    {
      using (cliente)
      {
        cliente.ReceiveTimeout = g_segundos * 1000;
        var lector = new BinaryReader(cliente.GetStream());
        var escritor = new BinaryWriter(cliente.GetStream());
        var encoder = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().CreateSessionEncoder();
        var servicio = new KNmLipriServicio();
        for (var registro = lector.ReadByte(); registro != 0x0C; registro = lector.ReadByte())
        {
          lector.ReadBytes(registro == 0x00 ? 2 : registro == 0x02 ? lector.Read7BitEncodedInt() : 1);
        }
        escritor.Write((byte)0x0B);
        byte tipo;
        while ((tipo = lector.ReadByte()) == 0x06)
        {
          var pedido = encoder.ReadMessage(new ArraySegment<byte>(lector.ReadBytes(lector.Read7BitEncodedInt())), g_buffers);
          var bytes = encoder.WriteMessage(Responder(servicio, pedido), int.MaxValue, g_buffers);
          escritor.Write((byte)0x06);
          escritor.Write7BitEncodedInt(bytes.Count);
          escritor.Write(bytes.Array, bytes.Offset, bytes.Count);
        }
        if (tipo == 0x07)
        {
          escritor.Write((byte)0x07);
        }
      }
    }

    private static Message Responder(KNmLipriServicio servicio, Message pedido)
    {
      var operacion = pedido.Headers.Action.Substring(pedido.Headers.Action.LastIndexOf('/') + 1);
      var metodo = typeof(IKNmLipriWCF).GetMethod(operacion);
      var parametros = metodo.GetParameters();
      var entradas = parametros.Where(p => !p.IsOut).ToArray();
      var argumentos = new object[parametros.Length];
      using (var cuerpo = pedido.GetReaderAtBodyContents())
      {
        cuerpo.ReadStartElement(operacion, Ns);
        foreach (var p in entradas)
        {
          argumentos[p.Position] = Serializador(p.Name, p.ParameterType).ReadObject(cuerpo);
        }
      }
      Console.WriteLine(operacion + "(" + string.Join(", ", entradas.Select(p => Texto(argumentos[p.Position]))) + ")");

      Message respuesta;
      try
      {
        if (operacion != "ProgramLogin" && servicio.Usuario == null)
        {
          throw new FaultException("La sesión no ha sido iniciada, por favor ingrese nuevamente");
        }
        var resultado = metodo.Invoke(servicio, BindingFlags.DoNotWrapExceptions, null, argumentos, null);
        var respuestaXml = new XDocument();
        using (var escritor = respuestaXml.CreateWriter())
        {
          escritor.WriteStartElement(operacion + "Response", Ns);
          if (metodo.ReturnType != typeof(void))
          {
            Serializador(operacion + "Result", metodo.ReturnType).WriteObject(escritor, resultado);
          }
          foreach (var p in parametros.Where(p => p.ParameterType.IsByRef))
          {
            Serializador(p.Name, p.ParameterType).WriteObject(escritor, argumentos[p.Position]);
          }
          escritor.WriteEndElement();
        }
        respuesta = Message.CreateMessage(pedido.Version, pedido.Headers.Action + "Response", respuestaXml.CreateReader());
      }
      catch (FaultException e)
      {
        respuesta = Message.CreateMessage(pedido.Version, e.Code, e.Message, "http://www.w3.org/2005/08/addressing/soap/fault");
      }
      respuesta.Headers.RelatesTo = pedido.Headers.MessageId;
      return respuesta;
    }

    private static DataContractSerializer Serializador(string nombre, Type tipo)
    {
      return new DataContractSerializer(tipo.IsByRef ? tipo.GetElementType() : tipo, nombre, Ns, g_conocidos);
    }

    private static string Texto(object valor)
    {
      return valor is object[] arreglo ? "[" + string.Join(", ", arreglo.Select(Texto)) + "]" : valor == null ? "null" : valor.ToString();
    }
  }
}
