/*
 * Runs the KNmLipri client against the stub server and checks what each call returns. One Servidor
 * process is shared by every test in the class through IClassFixture. The stub keeps its provider
 * tables in static memory, so rows written by one test stay visible to later ones. Most tests log
 * in first through Conectar, because the stub answers any operation other than ProgramLogin with a
 * fault until a user is set.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

namespace KNmLipriBD.Tests
{
  public class KNmLipriTests : IClassFixture<Servidor>
  {
    private readonly Servidor g_servidor;

    public KNmLipriTests(Servidor servidor)
    {
      g_servidor = servidor;
    }

    /// <summary>
    /// Each call builds a new client and session; the stub accepts the login because the first
    /// element, ANA, is not empty.
    /// </summary>
    private static KNmLipri Conectar(string puerto)
    {
      var lipri = new KNmLipri();
      lipri.Set_Appserver("localhost", puerto);
      Assert.Equal(0, lipri.ProgramLogin(new object[] { "ANA", "clave" }, out _, out _));
      return lipri;
    }

    [Fact]
    public void ProgramLogin_IniciaSesionOFallaConElTexto()
    {
      var lipri = new KNmLipri();
      lipri.Set_Appserver("localhost", g_servidor.Puerto);
      // An empty first element makes the stub reject the login with 1 and its message; the same
      // client then logs in on the next call.
      Assert.Equal(1, lipri.ProgramLogin(new object[] { "" }, out _, out var txtError));
      Assert.Equal("Debe indicar el usuario para iniciar la sesión", txtError);
      Assert.Equal(0, lipri.ProgramLogin(new object[] { "ANA", "clave" }, out var dataOut, out txtError));
      Assert.Equal(new object[] { "ANA", "clave" }, dataOut);
    }

    [Fact]
    public void AppServer_GuardaYDevuelveLosDatosDelProveedor()
    {
      Midas.IAppServer appServer = Conectar(g_servidor.Puerto);
      object ownerData = null;
      var delta = new object[] { new object[] { "1", "Ana" }, new object[] { "2", "Luis" } };
      // The stub returns null here; the test expects the client to give it back as DBNull.Value.
      Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("EMPLEADOS", delta, 0, out var errores, ref ownerData));
      Assert.Equal(0, errores);
      object parametros = DBNull.Value;
      Assert.Equal(delta, appServer.AS_GetRecords("EMPLEADOS", -1, out var recsOut, 0, null, ref parametros, ref ownerData));
      Assert.Equal(2, recsOut);
      Assert.Equal("", parametros);
      Assert.Contains("EMPLEADOS", (object[])appServer.AS_GetProviderNames());
      // The stub returns Data unchanged, so a DBNull.Value argument is expected to arrive as a
      // one-element array holding an empty string.
      Assert.Equal(new object[] { "" }, appServer.AS_DataRequest("EMPLEADOS", DBNull.Value));
      Assert.Equal("fila", appServer.AS_RowRequest("EMPLEADOS", "fila", 0, ref ownerData));
      ownerData = "dueno";
      Assert.Equal("dueno", appServer.AS_GetParams("EMPLEADOS", ref ownerData));
      appServer.AS_Execute("EMPLEADOS", "BORRAR", ref parametros, ref ownerData);
    }

    [Fact]
    public void Generic_Y_ExecRemoteFunction()
    {
      var lipri = Conectar(g_servidor.Puerto);
      // The stub returns the length of what it received, so 1 means the one-element array that
      // DBNull.Value becomes.
      Assert.Equal(1, lipri.Generic(DBNull.Value, out var dataOut));
      Assert.Equal(new object[] { "" }, dataOut);
      Assert.Equal(2, lipri.ExecRemoteFunction("Calcular", new object[] { "a", 7 }, out dataOut, out _));
      Assert.Equal(new object[] { "a", 7 }, dataOut);
    }

    [Fact]
    public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
    {
      var lipri = Conectar(g_servidor.Puerto);
      var antes = DateTime.Now;
      // Holds only because the stub runs on this machine and answers with its own DateTime.Now,
      // which must fall between the two readings.
      Assert.InRange(lipri.BuscarFechaServidor(), antes, DateTime.Now);
    }

    [Fact]
    public void BuscarPathProgramaArreglo_Y_ActualizarSalidas()
    {
      var lipri = Conectar(g_servidor.Puerto);
      lipri.BuscarPathProgramaArreglo(new object[] { "NMLIPRI" }, "", "A", "ANA", out var dataOut);
      Assert.Equal(new object[] { "NMLIPRI" }, dataOut);
      lipri.ActualizarSalidas("NMLIPRI");
    }

    [Fact]
    public void AsignaEmpresa_Y_EjecutarSQL()
    {
      var lipri = Conectar(g_servidor.Puerto);
      lipri.AsignaEmpresa(new object[] { "01" });
      Assert.Equal(1, lipri.EjecutarSQL(new object[] { "SELECT 1" }, out var dataOut, out var error));
      Assert.Equal(new object[] { "SELECT 1" }, dataOut);
      Assert.Equal("", error);
    }

    [Fact]
    public void LlamadasDeProceso()
    {
      var lipri = Conectar(g_servidor.Puerto);
      var lote = new object[] { "LOTE1", "2026" };
      Assert.Equal(2, lipri.Procesar(lote, out var dataOut, out _));
      Assert.Equal(lote, dataOut);
      Assert.Equal(2, lipri.Progreso(lote, out dataOut, out _));
      Assert.Equal(lote, dataOut);
      Assert.Equal(2, lipri.ConfirmarSimulacion(lote, out dataOut, out _));
      Assert.Equal(lote, dataOut);
      Assert.Equal(2, lipri.AsignarLotes(lote, out dataOut, out _));
      Assert.Equal(lote, dataOut);
      Assert.Equal(2, lipri.GenerarRMT(lote));
    }

    [Fact]
    public void LlamadaSinSesion_DaCOMExceptionConElTextoDelServidor()
    {
      var lipri = new KNmLipri();
      lipri.Set_Appserver("localhost", g_servidor.Puerto);
      // With no user logged in on the session the stub throws a fault; the test expects a
      // COMException carrying the fault text.
      var e = Assert.Throws<COMException>(() => lipri.BuscarFechaServidor());
      Assert.Equal("La sesión no ha sido iniciada, por favor ingrese nuevamente", e.Message);
    }

    [Fact]
    public void SesionCaducada_SeReconectaOProcesarDevuelveElError()
    {
      // A separate server with a one-second inactivity limit; each 2.5-second sleep outlasts it,
      // so the stub closes the connection.
      using (var servidor = new Servidor("1"))
      {
        var lipri = Conectar(servidor.Puerto);
        object ownerData = null;
        lipri.AS_ApplyUpdates("NOMINA", new object[] { "fila" }, 0, out _, ref ownerData);
        Thread.Sleep(2500);
        object parametros = "";
        // The test expects the client to reconnect and log in again; the row is still there
        // because the stub's tables live on in its process.
        Assert.Equal(new object[] { "fila" }, lipri.AS_GetRecords("NOMINA", -1, out var recsOut, 0, "", ref parametros, ref ownerData));
        Assert.Equal(1, recsOut);
        Thread.Sleep(2500);
        // For Procesar the test expects no reconnection: 0 instead of the input length 1, with the
        // error text filled in.
        Assert.Equal(0, lipri.Procesar(new object[] { "LOTE1" }, out _, out var error));
        Assert.NotEmpty(error);
      }
    }

    [Fact]
    public void Dispose_CierraElCanal()
    {
      var lipri = Conectar(g_servidor.Puerto);
      lipri.Dispose();
      var e = Assert.Throws<COMException>(() => lipri.BuscarFechaServidor());
      Assert.Contains("ObjectDisposedException", e.Message);
    }
  }
}
