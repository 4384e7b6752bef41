/*
 * Starts the stub server as a child dotnet process on a free loopback port and kills it on
 * Dispose; the seconds argument is the stub's inactivity limit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace KNmLipriBD.Tests
{
  // Arranca el servidor sustituto (stubs/KNmLipriServer) en un puerto libre del loopback.
  public class Servidor : IDisposable
  {
    public readonly string Puerto;
    private readonly Process g_proceso;

    public Servidor() : this("600")
    {
    }

    internal Servidor(string segundos)
    {
      // Port 0 lets the system pick a free port; the listener is stopped at once so the child
      // process can bind that number.
      var libre = new TcpListener(IPAddress.Loopback, 0);
      libre.Start();
      Puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
      libre.Stop();
      var inicio = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
      inicio.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "KNmLipriServer.dll"));
      inicio.ArgumentList.Add(Puerto);
      inicio.ArgumentList.Add(segundos);
      g_proceso = Process.Start(inicio);
      // The stub prints one line once it is listening, so this read waits until the port is open;
      // null means the process ended first.
      if (g_proceso.StandardOutput.ReadLine() == null)
      {
        throw new InvalidOperationException("El servidor no inició");
      }
      // Drains the rest of the output, one line per request, so the child never blocks on a full
      // pipe.
      g_proceso.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
    }

    public void Dispose()
    {
      g_proceso.Kill();
      g_proceso.Dispose();
    }
  }
}
