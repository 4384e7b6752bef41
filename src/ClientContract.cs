using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using KactusDiscovery;


namespace KNmLipriBD.ServiceReference {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmLipriWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
  public interface IKNmLipriWCF {
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmLipriWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmLipriWCF/AS_ApplyUpdatesResponse")]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
  
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmLipriWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmLipriWCF/AS_GetRecordsResponse")]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmLipriWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmLipriWCF/AS_DataRequestResponse")]
    object AS_DataRequest(string ProviderName, object[] Data);

    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmLipriWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmLipriWCF/AS_GetProviderNamesResponse")]
    object AS_GetProviderNames();

    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmLipriWCF/AS_GetParams", ReplyAction="http://kactus/IKNmLipriWCF/AS_GetParamsResponse")]
    object AS_GetParams(string ProviderName, ref object OwnerData);

    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmLipriWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmLipriWCF/AS_RowRequestResponse")]
    object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmLipriWCF/AS_Execute", ReplyAction="http://kactus/IKNmLipriWCF/AS_ExecuteResponse")]
    void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmLipriWCF/ProgramLogin", ReplyAction="http://kactus/IKNmLipriWCF/ProgramLoginResponse")]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmLipriWCF/Generic", ReplyAction="http://kactus/IKNmLipriWCF/GenericResponse")]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    int Generic(object[] pDataIN, out object[] pDataOUT);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmLipriWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmLipriWCF/BuscarFechaServidorResponse")]
    System.DateTime BuscarFechaServidor();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmLipriWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmLipriWCF/ActualizarSalidasResponse")]
    void ActualizarSalidas(string pStCodProg);
    
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmLipriWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmLipriWCF/BuscarPathProgramaArregloResponse")]
    void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmLipriWCF/GenerarRMT", ReplyAction="http://kactus/IKNmLipriWCF/GenerarRMTResponse")]
    int GenerarRMT(object[] pDataIN);

    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmLipriWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmLipriWCF/AsignaEmpresaResponse")]
    void AsignaEmpresa(object[] pDataIN);

    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmLipriWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmLipriWCF/EjecutarSQLResponse")]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);

    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmLipriWCF/Procesar", ReplyAction="http://kactus/IKNmLipriWCF/ProcesarResponse")]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError);

    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmLipriWCF/Progreso", ReplyAction="http://kactus/IKNmLipriWCF/ProgresoResponse")]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError);

    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmLipriWCF/ConfirmarSimulacion", ReplyAction="http://kactus/IKNmLipriWCF/ConfirmarSimulacionResponse")]
    int ConfirmarSimulacion(object[] pDataIn, out object[] pDataOut, out string pStError);

    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmLipriWCF/AsignarLotes", ReplyAction="http://kactus/IKNmLipriWCF/AsignarLotesResponse")]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    int AsignarLotes(object[] pDataIn, out object[] pDataOut, out string pStError);

    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmLipriWCF/ExecRemoteFunction", ReplyAction="http://kactus/IKNmLipriWCF/ExecRemoteFunctionResponse")]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    int ExecRemoteFunction(string FunctionName, object[] pDataIn, out object[] pDataOut, out string pStError);
  }
}
