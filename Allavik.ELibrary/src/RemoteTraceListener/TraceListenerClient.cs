namespace Allavik.RemoteTraceListener {
    using System.Diagnostics;
    using System.ServiceModel;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class TraceListenerClient : System.ServiceModel.ClientBase<Allavik.RemoteTraceListener.ITraceListener>, Allavik.RemoteTraceListener.ITraceListener {
        
        public TraceListenerClient() {
        }
        
        public TraceListenerClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public TraceListenerClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public TraceListenerClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public TraceListenerClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void TraceData(string passportNameOrId, string serviceId, string userName, string callstack, System.DateTime dateTime, string[] logicalOperationStack, int processId, string threadId, long timestamp, string source, System.Diagnostics.TraceEventType eventType, int id, string[] data) {
            base.Channel.TraceData(passportNameOrId, serviceId, userName, callstack, dateTime, logicalOperationStack, processId, threadId, timestamp, source, eventType, id, data);
        }
        
        public void TraceEvent(string passportNameOrId, string serviceId, string userName, string callstack, System.DateTime dateTime, string[] logicalOperationStack, int processId, string threadId, long timestamp, string source, System.Diagnostics.TraceEventType eventType, int id, string message) {
            base.Channel.TraceEvent(passportNameOrId, serviceId, userName, callstack, dateTime, logicalOperationStack, processId, threadId, timestamp, source, eventType, id, message);
        }
        
        public void TraceTransfer(string passportNameOrId, string serviceId, string userName, string callstack, System.DateTime dateTime, string[] logicalOperationStack, int processId, string threadId, long timestamp, string source, int id, string message, System.Guid relatedActivityId) {
            base.Channel.TraceTransfer(passportNameOrId, serviceId, userName, callstack, dateTime, logicalOperationStack, processId, threadId, timestamp, source, id, message, relatedActivityId);
        }
    }
}
