/*
 * Exposes a WCF service to COM clients: KNmLipri implements the COM-visible IKNmLipri and
 * Midas.IAppServer and forwards its calls to an IKNmLipriWCF channel, casting the COM variants
 * (typed object) to the object[] arrays the contract expects and handing the results back as
 * object. Set_Appserver must run first to build the channel, then ProgramLogin, whose input is
 * kept so InicializaServer can build a new channel and log in again. After a communication failure
 * or timeout, some methods reconnect and retry once, ProgramLogin and Procesar return 0 with the
 * error text, and the rest throw a COMException. Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using KNmLipriBD.ServiceReference;
using KactusDiscovery;
using System.ServiceModel;

namespace KNmLipriBD
{
    /// <summary>
    /// COM contract with a fixed GUID; array arguments are typed object so COM callers can pass
    /// variants, and KNmLipri casts them to object[] before calling the service.
    /// </summary>
    [Guid("B3F479F1-AA3B-4098-9FD6-C77D8B4FA2DA"), ComVisible(true)]
    public interface IKNmLipri
    {
        void Set_Appserver(string pStServidor, string pStPuerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
        int ConfirmarSimulacion(object pDataIn, out object pDataOut, out string pStError);
        int AsignarLotes(object pDataIn, out object pDataOut, out string pStError);
        int ExecRemoteFunction(string FunctionName, object pDataIn, out object pDataOut, out string pStError);
    }

    /// <summary>
    /// AutoDual publishes the class interface for early and late binding, and the ProgId lets COM
    /// clients create the object by name; the AS_ members come from Midas.IAppServer.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual), Guid("A0FD1441-5C15-494E-8748-CDB3C85D8451"), ProgId("KNmLipriBD.KNmLipri"), ComVisible(true)]
    public class KNmLipri : IKNmLipri, Midas.IAppServer, IDisposable
    {
        #region "Variables Globales"

      /// <summary>
      /// Service channel, null until Set_Appserver runs; a call made before that fails with
      /// NullReferenceException, which the final catch clause turns into a COMException.
      /// </summary>
      private IKNmLipriWCF com;
      /// <summary>
      /// Input of the last ProgramLogin call, kept so InicializaServer can log in again on a new
      /// channel; the contract requires a session, so a new channel starts without the old login.
      /// </summary>
      private object g_data_in;
      /// <summary>
      /// Receives the output of the login that InicializaServer repeats; nothing else here reads
      /// it.
      /// </summary>
      private object g_data_out;
      /// <summary>
      /// Error text from the login that InicializaServer repeats, used as the COMException message
      /// when that login returns 1.
      /// </summary>
      private string g_Txterror;
      /// <summary>
      /// Server and port from the last Set_Appserver call, reused by InicializaServer to build the
      /// replacement channel.
      /// </summary>
      private string g_Servidor;
      private string g_Puerto;

      #endregion

      #region "Metodos ApServer"


      public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
      {

        object objResult;

        try
        {
          // A null result from the service becomes DBNull.Value, so the COM caller receives a null
          // variant instead of an empty one.
          objResult= com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
          if (objResult == null)
          {
            return DBNull.Value;
          }
          else
          {
            return objResult;
          }
          
        }
        catch (FaultException e)
        {
          // FaultException derives from CommunicationException, so this clause has to stay above
          // the CommunicationException one; otherwise a fault sent by the service would trigger a
          // reconnect and a second call.
          throw new COMException(e.Message);
        }
        catch (CommunicationException )
        {
          // Rebuilds the channel, logs in again with the saved input and repeats the call once; an
          // exception from the repeat leaves the method unwrapped, because sibling catch clauses
          // do not cover code inside a catch block.
          InicializaServer();
          objResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
          if (objResult == null)
          {
            return DBNull.Value;
          }
          else
          {
            return objResult;
          }
        }
        catch (TimeoutException )
        {
          InicializaServer();
          objResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
          if (objResult == null)
          {
            return DBNull.Value;
          }
          else
          {
            return objResult;
          }
        }
        catch (Exception e)
        {
                // Any other failure reaches COM with the exception's type name put directly in
                // front of its message.
                throw new COMException(e.GetType().FullName + e.Message);
        }

      }

      public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
      {
        // The contract takes a string and an array, so COM nulls are replaced: a DBNull Params
        // becomes "" and is then wrapped below as the one-element array {""}.
        if (CommandText == null) CommandText = "";
        if (Params is DBNull) Params = "";
        object[] objArg;
        // An object[] passes through unchanged; any single value is wrapped, for example Params =
        // 5 is sent as {5}.
        if (Params is object[] && !(Params is DBNull))
        {
          objArg = (object[])Params;
        }
        else
        {
          objArg	= new object[1];
          objArg[0] = Params;
        }

        try
        {
          var objResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objArg, ref OwnerData);
          // Params goes back to the caller as an empty string; the array the service wrote into
          // objArg stays local to this method.
          Params = "";
          return objResult;
         
        }
        catch (FaultException e)
        {
          throw new COMException(e.Message);
        }
        catch (CommunicationException )
        {
          InicializaServer();
          var objResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objArg, ref OwnerData);
          Params = "";
          return objResult;
        }
        catch (TimeoutException )
        {
          InicializaServer();
          var objResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objArg, ref OwnerData);
          Params = "";
          return objResult;
        }
        catch (Exception e)
        {
                throw new COMException(e.GetType().FullName + e.Message);
        }
     
      }            

      public object AS_DataRequest(string ProviderName, object Data)
      {
        object[] objArg;

        // Any Data that is not DBNull is cast to object[]; this cast runs outside the try block,
        // so a non-array raises InvalidCastException rather than a COMException.
        if (Data is DBNull == false)
        {
          objArg = (object[])Data;
        }
        else
        {
          // DBNull is sent as the one-element array {""}, since the contract takes an array.
          objArg	= new object[1];
          objArg[0] = "";
        }

        try
        {
          return com.AS_DataRequest(ProviderName, objArg);
          
        }
        catch (FaultException e)
        {
          throw new COMException(e.Message);
        }
        catch (CommunicationException )
        {
          InicializaServer();
          return com.AS_DataRequest(ProviderName, objArg);
        }
        catch (TimeoutException e)
        {
                // A timeout here is not retried; the COM error text is the exception's type name
                // followed by the fixed Message field rather than the timeout's own message.
                throw new COMException(e.GetType().FullName + Message);
        }
        catch (Exception e)
        {
          throw new COMException(e.GetType().FullName + e.Message);
        }
       
      }

      public object AS_GetProviderNames()
      {
        
        try
        {
          return com.AS_GetProviderNames();
          
        }
        catch (FaultException e)
        {
          throw new COMException(e.Message);
        }
        catch (CommunicationException )
        {
          InicializaServer();
          return com.AS_GetProviderNames();
        }
        catch (TimeoutException e)
        {
                throw new COMException(e.GetType().FullName + Message);
        }
        catch (Exception e)
        {
                throw new COMException(e.GetType().FullName + e.Message);
        }
     
      }

      public object AS_GetParams(string ProviderName, ref object OwnerData)
      {
        try
        {
          return com.AS_GetParams(ProviderName, ref OwnerData);
          
        }
        catch (FaultException e)
        {
          throw new COMException(e.Message);
        }
        catch (CommunicationException )
        {
          InicializaServer();
          return com.AS_GetParams(ProviderName, ref OwnerData);
        }
        catch (TimeoutException e)
        {
                throw new COMException(e.GetType().FullName + Message);
        }
        catch (Exception e)
        {
                throw new COMException(e.GetType().FullName + e.Message);
        }
     
      }

      public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
      {
       
        try
        {
          return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
          
        }
        catch (FaultException e)
        {
          throw new COMException(e.Message);
        }
        catch (CommunicationException )
        {
          InicializaServer();
          return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
        }
        catch (TimeoutException e)
        {
                throw new COMException(e.GetType().FullName + Message);
        }
        catch (Exception e)
        {
                throw new COMException(e.GetType().FullName + e.Message);
        }

      }

      public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
      {
        try
        {
          // This call has no reconnect: a communication failure goes straight back to COM with its
          // own message.
          com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
        }
        catch (FaultException e)
        {
          throw new COMException(e.Message);
        }
        catch (CommunicationException e)
        {
          throw new COMException(e.Message);
        }
        catch (TimeoutException e)
        {
                throw new COMException(e.GetType().FullName + Message);
        }
        catch (Exception e)
        {
                throw new COMException(e.GetType().FullName + e.Message);
        }

      }

      #endregion

        #region "Metodos"

      public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
      {
        try
        {
          // Saved before the call, so even a failed login leaves the input that InicializaServer
          // will replay.
          g_data_in = p_data_in;
          
          // A non-array input raises InvalidCastException here, which the last catch clause turns
          // into a COMException with only its message.
          object[] objArgIN = (object[])p_data_in;
          object[] objArgOUT;
          int intResult = com.ProgramLogin(objArgIN, out objArgOUT, out p_txtError);
          p_data_out = objArgOUT;
          return intResult;
        }
        catch (FaultException e)
        {
          throw new COMException(e.Message);
        }
        catch (CommunicationException e)
        {
          // Communication failures and timeouts do not throw here: the caller gets 0 as result,
          // the boxed integer 0 as output and the exception message in p_txtError.
          // InicializaServer relies on this and only throws when the result is 1.
          p_data_out = 0;
          p_txtError = e.Message;
          return 0;   
        }
        catch (TimeoutException e)
        {
          p_data_out = 0;
          p_txtError = e.Message;
          return 0;
        }
        catch (Exception e)
        {
          throw new COMException(e.Message);
        }

      }

      public int Generic(object pDataIN, out object pDataOUT)
      {
        object[] objArgIN;

        // DBNull is sent as {""}; any other value is cast to object[] before the try block, so a
        // non-array raises InvalidCastException unwrapped.
        if (pDataIN is DBNull)
        {
          objArgIN = new object[1];
          objArgIN[0] = "";
          
        }
        else
        {
          objArgIN = (object[])pDataIN;
        }

        try
        {
          object[] objArgOUT;
          var intResult = com.Generic(objArgIN, out objArgOUT);
          pDataOUT = objArgOUT;
          return intResult;
         
        }
        catch (FaultException e)
        {
          throw new COMException(e.Message);
        }
        catch (CommunicationException e)
        {
          // No reconnect here; both communication failures and timeouts become a COMException
          // carrying the type name and the fixed Message text.
          throw new COMException(e.GetType().FullName + Message);
        }
        catch (TimeoutException e)
        {
          throw new COMException(e.GetType().FullName + Message);
        }
        catch (Exception e)
        {
                throw new COMException(e.GetType().FullName + e.Message);
        }
      
      }
      
      public DateTime BuscarFechaServidor()
      {
       
        try
        {
          return com.BuscarFechaServidor();
          
        }
        catch (FaultException e)
        {
          throw new COMException(e.Message);
        }
        catch (CommunicationException e)
        {
          // The COM error text is the type name, two spaces and the fixed Message text.
          throw new COMException(e.GetType().FullName + "  " + Message);
        }
        catch (TimeoutException e)
        {
          throw new COMException(e.GetType().FullName + "  " + Message);
        }
        catch (Exception e)
        {
          throw new COMException(e.GetType().FullName + "  " + e.Message);
        }

      }

      public void ActualizarSalidas(string pStCodProg)
      {
       
        try
        {
          com.ActualizarSalidas(pStCodProg);
        }
        catch (FaultException e)
        {
          throw new COMException(e.Message);
        }
        catch (CommunicationException e)
        {
          throw new COMException(e.GetType().FullName + "  " + Message);
        }
        catch (TimeoutException e)
        {
          throw new COMException(e.GetType().FullName + "  " + Message);
        }
        catch (Exception e)
        {
          throw new COMException(e.GetType().FullName + "  " + e.Message);
        }
     
      }

      public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua,
                                             string pStCodUsua, out object pDataOUT)
      {
        
        try
        {
          // The program array is cast inside the try block, so a non-array input reaches COM as a
          // COMException.
          var objPrograma = (object[]) pArrPrograma;
          object[] objArgOUT;
          com.BuscarPathProgramaArreglo(objPrograma, pStParams, pStTipUsua, pStCodUsua, out objArgOUT);
          pDataOUT = objArgOUT;
        }
        catch (FaultException e)
        {
          throw new COMException(e.Message);
        }
        catch (CommunicationException e)
        {
          throw new COMException(e.GetType().FullName + "  " + Message);
        }
        catch (TimeoutException e)
        {
          throw new COMException(e.GetType().FullName + "  " + Message);
        }
        catch (Exception e)
        {
          throw new COMException(e.GetType().FullName + "  " + e.Message);
        }

      }

      public int GenerarRMT(object pDataIN)
      {
       
        try
        {
          // The input must be an object[]; the int the service returns is passed to COM unchanged.
          var dataIN = (object[]) pDataIN;
          return com.GenerarRMT(dataIN);
        }
        catch (FaultException e)
        {
          throw new COMException(e.Message);
        }
        catch (CommunicationException e)
        {
          throw new COMException(e.GetType().FullName + "  " + Message);
        }
        catch (TimeoutException e)
        {
          throw new COMException(e.GetType().FullName + "  " + Message);
        }
        catch (Exception e)
        {
          throw new COMException(e.GetType().FullName + "  " + e.Message);
        }

      }

      public void AsignaEmpresa(object pDataIN)
      {
       
        try
        {
          var dataIN = (object[]) pDataIN;
          com.AsignaEmpresa(dataIN);
        }
        catch (FaultException e)
        {
          throw new COMException(e.Message);
        }
        catch (CommunicationException e)
        {
          throw new COMException(e.GetType().FullName + "  " + Message);
        }
        catch (TimeoutException e)
        {
          throw new COMException(e.GetType().FullName + "  " + Message);
        }
        catch (Exception e)
        {
          throw new COMException(e.GetType().FullName + "  " + e.Message);
        }

      }

      public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
      {
        
        try
        {
          // The cast is repeated in each retry clause because variables declared in the try block
          // are out of scope in its catch clauses.
          var dataIN = (object[]) pDataIN;
          
          object[] objArgOUT;
          var intResult = com.EjecutarSQL(dataIN, out objArgOUT, out pStError);
          pDataOUT = objArgOUT;
          return intResult;
        }
        catch (FaultException e)
        {
          throw new COMException(e.Message);
        }
        catch (CommunicationException )
        {
          // One reconnect and retry; if InicializaServer throws because the login returned 1, that
          // COMException reaches the caller in place of the SQL result.
          InicializaServer();
          var dataIN = (object[])pDataIN;
          object[] objArgOUT;
          var intResult = com.EjecutarSQL(dataIN, out objArgOUT, out pStError);
          pDataOUT = objArgOUT;
          return intResult;
        }
        catch (TimeoutException)
        {
         InicializaServer();
          var dataIN = (object[])pDataIN;
          object[] objArgOUT;
          var intResult = com.EjecutarSQL(dataIN, out objArgOUT, out pStError);
          pDataOUT = objArgOUT;
          return intResult;
        }
        catch (Exception e)
        {
          throw new COMException(e.GetType().FullName + "  " + e.Message);
        }

      }

      public int Procesar(object pDataIn, out object pDataOut, out string  pStError)
      {
      
        try
        {
          object[] objArg = (object[]) pDataIn;
          object[] objArgOut;
          int intResult = com.Procesar(objArg, out objArgOut, out pStError);
          pDataOut = objArgOut;
          return intResult;

        }
        catch (FaultException e)
        {
          throw new COMException(e.Message);
        }
        catch (CommunicationException e)
        {
          // Like ProgramLogin, a communication failure or timeout returns 0 with the message in
          // pStError and the boxed 0 in pDataOut, so callers must check pStError as well as the
          // result.
          pDataOut = 0;
          pStError = e.Message;
          return 0;  
        }
        catch (TimeoutException e)
        {
          pDataOut = 0;
          pStError = e.Message;
          return 0;

        }
        catch (Exception e)
        {
          throw new COMException(e.GetType().FullName + "  " + e.Message);
        }

      }

      public int Progreso(object pDataIn, out object pDataOut, out string pStError)
      {
        
      try
        {
          object[] objArg = (object[]) pDataIn;
          object[] objArgOut;
          int intResult = com.Progreso(objArg, out objArgOut, out pStError);
          pDataOut = objArgOut;
          return intResult;


        }
        catch (FaultException e)
      {
          throw new COMException(e.Message);
      }
      catch(CommunicationException )
        {
          // Progreso reconnects and retries once on a communication failure or timeout, unlike
          // Procesar, which reports the failure through pStError.
          InicializaServer();
          object[] objArg = (object[])pDataIn;
          object[] objArgOut;
          int intResult = com.Progreso(objArg, out objArgOut, out pStError);
          pDataOut = objArgOut;
          return intResult;
        }
        catch (TimeoutException)
        {
            InicializaServer();
            object[] objArg = (object[])pDataIn;
            object[] objArgOut;
            int intResult = com.Progreso(objArg, out objArgOut, out pStError);
            pDataOut = objArgOut;
            return intResult;

        }
      catch (Exception e)
      {
          throw new COMException(e.GetType().FullName + "  " + e.Message);
      }
      }

      public int ConfirmarSimulacion(object pDataIn, out object pDataOut, out string pStError)
      {
       
        try
        {
          object[] objArg = (object[]) pDataIn;
          object[] objArgOut;
          int intResult = com.ConfirmarSimulacion(objArg, out objArgOut, out pStError);
          pDataOut = objArgOut;
          return intResult;

        }
        catch (FaultException e)
        {
          throw new COMException(e.Message);
        }
        catch (CommunicationException e)
        {
          // No retry: communication failures and timeouts become a COMException with the fixed
          // Message text.
          throw new COMException(e.GetType().FullName + "  " + Message);
        }
        catch (TimeoutException e)
        {
          throw new COMException(e.GetType().FullName + "  " + Message);
        }
        catch (Exception e)
        {
          throw new COMException(e.GetType().FullName + "  " + e.Message);
        }

      }

      public int AsignarLotes(object pDataIn, out object pDataOut, out string pStError)
      {
        
        try
        {
          object[] objArg = (object[]) pDataIn;
          object[] objArgOut;
          int intResult = com.AsignarLotes(objArg, out objArgOut, out pStError);
          pDataOut = objArgOut;
          return intResult;


        }
        catch (FaultException e)
        {
          throw new COMException(e.Message);
        }
        catch (CommunicationException e)
        {
          throw new COMException(e.GetType().FullName + "  " + Message);
        }
        catch (TimeoutException e)
        {
          throw new COMException(e.GetType().FullName + "  " + Message);
        }
        catch (Exception e)
        {
          throw new COMException(e.GetType().FullName + "  " + e.Message);
        }

      }

      public int ExecRemoteFunction(string FunctionName, object pDataIn, out object pDataOut, out string pStError)
      {
        try
        {
          object[] objArg = (object[]) pDataIn;
          object[] objArgOut;
          // FunctionName is passed through unchanged; the service decides which function runs.
          int intResult = com.ExecRemoteFunction(FunctionName, objArg, out objArgOut, out pStError);
          pDataOut = objArgOut;
          return intResult;

        }
        catch (FaultException e)
        {
          throw new COMException(e.Message);
        }
        catch (CommunicationException e)
        {
          throw new COMException(e.GetType().FullName + "  " + Message);
        }
        catch (TimeoutException e)
        {
          throw new COMException(e.GetType().FullName + "  " + Message);
        }
        catch (Exception e)
        {
          throw new COMException(e.GetType().FullName + "  " + e.Message);
        }
      }

      /// <summary>
      /// Fixed text used as the COM error message for communication failures and timeouts in
      /// methods that neither retry nor report through an error out parameter.
      /// </summary>
      private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        
      #endregion

       #region "Funciones de inicialización"
       
      /// <summary>
      /// Builds nothing; the channel comes from the later Set_Appserver call.
      /// </summary>
      public KNmLipri()
        {
            
        }

      /// <summary>
      /// Needs an earlier Set_Appserver and ProgramLogin, since it replays their saved arguments.
      /// If the service cannot be reached, ProgramLogin returns 0 without throwing, so this method
      /// returns normally and the caller's retry then fails on its own.
      /// </summary>
      private void InicializaServer()
      {

        Set_Appserver(g_Servidor, g_Puerto);
        // A login result of 1 is treated as failure and raised with the text the service returned.
        if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
        {
          throw new COMException(g_Txterror);
        }
      }
        
      public void Set_Appserver(string pStServidor, string pStPuerto)
        {

          g_Servidor = pStServidor;
          g_Puerto = pStPuerto;
          // Each call replaces com with a new channel taken from ServiceWrapper's Channel
          // property; InicializaServer calls this again with the saved server and port.
          com = new ServiceWrapper<IKNmLipriWCF>(pStServidor, pStPuerto).Channel;
        }

      void OnChannelFaulted(object sender, EventArgs e)
        {
        }

      public void Dispose()
      {
        if (com != null)
        {
          // A faulted WCF channel cannot be closed, since Close throws in that state, so it is
          // aborted instead; the cast works because the channel also implements IClientChannel.
          if (((IClientChannel)com).State == CommunicationState.Faulted)
          {
            ((IClientChannel)com).Abort();
          }
          else
          {
            ((IClientChannel)com).Close();
          }
        }
      }


        #endregion
    }
}
