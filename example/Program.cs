// Ejemplo: hace la parte del programa cliente Delphi, que crea el componente
// KNmLipriBD.KNmLipri, lo conecta al servidor de aplicaciones y lo llama.
// Uso: dotnet run --project example -- HOST PUERTO USUARIO
using System;
using KNmLipriBD;

namespace KNmLipriEjemplo
{
  public static class Program
  {
    /// <summary>
    /// args must hold host, port and user, in that order; with fewer than three the indexing below
    /// throws before anything is sent.
    /// </summary>
    public static void Main(string[] args)
    {
      var lipri = new KNmLipri();
      lipri.Set_Appserver(args[0], args[1]);
      var resultado = lipri.ProgramLogin(new object[] { args[2] }, out var dataOut, out var txtError);
      Console.WriteLine("ProgramLogin: " + resultado + " " + txtError);
      // Only 0 means the session was opened; any other result leaves the error text in txtError,
      // and the rest of the calls are skipped.
      if (resultado == 0)
      {
        Console.WriteLine("BuscarFechaServidor: " + lipri.BuscarFechaServidor());
        object ownerData = null;
        // The row is stored under provider EJEMPLO and read back below, e.g. user X on port 9000
        // of localhost gives { "X", "localhost:9000" }.
        var fila = new object[] { args[2], args[0] + ":" + args[1] };
        lipri.AS_ApplyUpdates("EJEMPLO", new object[] { fila }, 0, out var errores, ref ownerData);
        Console.WriteLine("AS_ApplyUpdates: " + errores + " errores");
        object parametros = DBNull.Value;
        // A Count of -1 asks for every row of the provider.
        var filas = (object[])lipri.AS_GetRecords("EJEMPLO", -1, out var recsOut, 0, "", ref parametros, ref ownerData);
        Console.WriteLine("AS_GetRecords: " + recsOut + " filas");
        foreach (object[] registro in filas)
        {
          Console.WriteLine("  " + string.Join(", ", registro));
        }
        Console.WriteLine("AS_GetProviderNames: " + string.Join(", ", (object[])lipri.AS_GetProviderNames()));
      }
      lipri.Dispose();
    }
  }
}
