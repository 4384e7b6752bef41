// Sustituto (stand-in) del servicio IKNmLipriWCF del servidor de aplicaciones, que es del
// fabricante y no se puede tener. Un objeto por sesión. Las tablas de los proveedores viven
// en memoria, compartidas por todas las sesiones; lo demás responde con lo que recibe.
using System;
using System.Collections.Generic;
using System.Linq;
using KNmLipriBD.ServiceReference;

namespace KNmLipriServer
{
  public class KNmLipriServicio : IKNmLipriWCF
  {
    private static readonly Dictionary<string, List<object>> g_tablas = new Dictionary<string, List<object>>();

    public string Usuario;

    public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
    {
      var usuario = pDataIN?.FirstOrDefault()?.ToString();
      if (string.IsNullOrEmpty(usuario))
      {
        pDataOUT = null;
        pStError = "Debe indicar el usuario para iniciar la sesión";
        return 1;
      }
      Usuario = usuario;
      pDataOUT = pDataIN;
      pStError = "";
      return 0;
    }

    public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
    {
      lock (g_tablas)
      {
        if (!g_tablas.TryGetValue(ProviderName, out var filas))
        {
          g_tablas[ProviderName] = filas = new List<object>();
        }
        filas.AddRange(Delta as object[] ?? new[] { Delta });
      }
      ErrorCount = 0;
      return null;
    }

    public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
    {
      lock (g_tablas)
      {
        g_tablas.TryGetValue(ProviderName, out var filas);
        var objResult = (filas ?? new List<object>()).Take(Count == -1 ? int.MaxValue : Count).ToArray();
        RecsOut = objResult.Length;
        return objResult;
      }
    }

    public object AS_GetProviderNames()
    {
      lock (g_tablas)
      {
        return g_tablas.Keys.ToArray<object>();
      }
    }

    public object AS_DataRequest(string ProviderName, object[] Data) => Data;

    public object AS_GetParams(string ProviderName, ref object OwnerData) => OwnerData;

    public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) => Row;

    public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
    {
    }

    public int Generic(object[] pDataIN, out object[] pDataOUT) => Devolver(pDataIN, out pDataOUT, out _);

    public DateTime BuscarFechaServidor() => DateTime.Now;

    public void ActualizarSalidas(string pStCodProg)
    {
    }

    public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
    {
      pDataOUT = pArrPrograma;
    }

    public int GenerarRMT(object[] pDataIN) => pDataIN.Length;

    public void AsignaEmpresa(object[] pDataIN)
    {
    }

    public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError) => Devolver(pDataIN, out pDataOUT, out pStError);

    public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError) => Devolver(pDataIn, out pDataOut, out pStError);

    public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError) => Devolver(pDataIn, out pDataOut, out pStError);

    public int ConfirmarSimulacion(object[] pDataIn, out object[] pDataOut, out string pStError) => Devolver(pDataIn, out pDataOut, out pStError);

    public int AsignarLotes(object[] pDataIn, out object[] pDataOut, out string pStError) => Devolver(pDataIn, out pDataOut, out pStError);

    public int ExecRemoteFunction(string FunctionName, object[] pDataIn, out object[] pDataOut, out string pStError) => Devolver(pDataIn, out pDataOut, out pStError);

    private static int Devolver(object[] pDataIn, out object[] pDataOut, out string pStError)
    {
      pDataOut = pDataIn;
      pStError = "";
      return pDataIn.Length;
    }
  }
}
