namespace Allavik.RemoteTraceListener {
    
    [System.Runtime.Serialization.DataContractAttribute(Name="InvalidPassport", Namespace="http://schemas.datacontract.org/2004/07/SelvaRix.Services.TraceMonitori" +
        "ng")]
    [System.SerializableAttribute()]
    public partial class InvalidPassport : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="RemoteTraceListener.ITraceListener")]
    public interface ITraceListener {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITraceListener/TraceData", ReplyAction="http://tempuri.org/ITraceListener/TraceDataResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.RemoteTraceListener.InvalidPassport), Action="http://tempuri.org/ITraceListener/TraceDataInvalidPassportFault", Name="InvalidPassport", Namespace="http://schemas.datacontract.org/2004/07/SelvaRix.Services.TraceMonitori" +
            "ng")]
        void TraceData(string passportNameOrId, string serviceId, string userName, string callstack, System.DateTime dateTime, string[] logicalOperationStack, int processId, string threadId, long timestamp, string source, System.Diagnostics.TraceEventType eventType, int id, string[] data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITraceListener/TraceEvent", ReplyAction="http://tempuri.org/ITraceListener/TraceEventResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.RemoteTraceListener.InvalidPassport), Action="http://tempuri.org/ITraceListener/TraceEventInvalidPassportFault", Name="InvalidPassport", Namespace="http://schemas.datacontract.org/2004/07/SelvaRix.Services.TraceMonitori" +
            "ng")]
        void TraceEvent(string passportNameOrId, string serviceId, string userName, string callstack, System.DateTime dateTime, string[] logicalOperationStack, int processId, string threadId, long timestamp, string source, System.Diagnostics.TraceEventType eventType, int id, string message);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITraceListener/TraceTransfer", ReplyAction="http://tempuri.org/ITraceListener/TraceTransferResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.RemoteTraceListener.InvalidPassport), Action="http://tempuri.org/ITraceListener/TraceTransferInvalidPassportFault", Name="InvalidPassport", Namespace="http://schemas.datacontract.org/2004/07/SelvaRix.Services.TraceMonitori" +
            "ng")]
        void TraceTransfer(string passportNameOrId, string serviceId, string userName, string callstack, System.DateTime dateTime, string[] logicalOperationStack, int processId, string threadId, long timestamp, string source, int id, string message, System.Guid relatedActivityId);
    }
}
