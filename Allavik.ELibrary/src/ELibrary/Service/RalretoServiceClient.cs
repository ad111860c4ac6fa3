namespace Allavik.ELibrary.Service {
    using System.ServiceModel;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ContentRequest", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class ContentRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Barcode;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Scheme;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string SubBarcode;
        
        public ContentRequest() {
        }
        
        public ContentRequest(string Barcode, string Scheme, string SubBarcode) {
            this.Barcode = Barcode;
            this.Scheme = Scheme;
            this.SubBarcode = SubBarcode;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="StreamResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class StreamResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public System.Nullable<long> Length;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.IO.Stream Stream;
        
        public StreamResponse() {
        }
        
        public StreamResponse(System.Nullable<long> Length, System.IO.Stream Stream) {
            this.Length = Length;
            this.Stream = Stream;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="MediaStreamRequest", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class MediaStreamRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Barcode;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public System.Nullable<long> MaxDataLength;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string MediaId;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public System.Nullable<long> MediaVersion;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Scheme;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public long StartPosition;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string SubBarcode;
        
        public MediaStreamRequest() {
        }
        
        public MediaStreamRequest(string Barcode, System.Nullable<long> MaxDataLength, string MediaId, System.Nullable<long> MediaVersion, string Scheme, long StartPosition, string SubBarcode) {
            this.Barcode = Barcode;
            this.MaxDataLength = MaxDataLength;
            this.MediaId = MediaId;
            this.MediaVersion = MediaVersion;
            this.Scheme = Scheme;
            this.StartPosition = StartPosition;
            this.SubBarcode = SubBarcode;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="MediaStreamResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class MediaStreamResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public System.Nullable<long> Length;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public long MediaLength;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public System.Nullable<long> MediaVersion;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public long StartPosition;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.IO.Stream Stream;
        
        public MediaStreamResponse() {
        }
        
        public MediaStreamResponse(System.Nullable<long> Length, long MediaLength, System.Nullable<long> MediaVersion, long StartPosition, System.IO.Stream Stream) {
            this.Length = Length;
            this.MediaLength = MediaLength;
            this.MediaVersion = MediaVersion;
            this.StartPosition = StartPosition;
            this.Stream = Stream;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ServiceFrontClient : System.ServiceModel.ClientBase<IServiceFront>, IServiceFront {
        
        public ServiceFrontClient() {
        }
        
        public ServiceFrontClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ServiceFrontClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ServiceFrontClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ServiceFrontClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public byte[] GetDesIV() {
            return base.Channel.GetDesIV();
        }
        
        public byte[] GetDesKey() {
            return base.Channel.GetDesKey();
        }
        
        public void Login(string userId, string password, string machineHash, bool overwriteMachineHash) {
            base.Channel.Login(userId, password, machineHash, overwriteMachineHash);
        }
        
        public void Logout() {
            base.Channel.Logout();
        }

        public string IssueAuthenticationToken(string machineHash) {
            return base.Channel.IssueAuthenticationToken(machineHash);
        }
        
        public LoginResponse LoginWithAuthenticationToken(string authenticationToken, string machineHash, bool overwriteMachineHash) {
            return base.Channel.LoginWithAuthenticationToken(authenticationToken, machineHash, overwriteMachineHash);
        }

        public Allavik.ELibrary.Models.Service.ContentRental[] GetUserContents(System.TimeSpan eLibraryOffset) {
            return base.Channel.GetUserContents(eLibraryOffset);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        StreamResponse IServiceFront.GetCoverArtStream(ContentRequest request) {
            return base.Channel.GetCoverArtStream(request);
        }
        
        public System.Nullable<long> GetCoverArtStream(string Barcode, string Scheme, string SubBarcode, out System.IO.Stream Stream) {
            ContentRequest inValue = new ContentRequest();
            inValue.Barcode = Barcode;
            inValue.Scheme = Scheme;
            inValue.SubBarcode = SubBarcode;
            StreamResponse retVal = ((IServiceFront)(this)).GetCoverArtStream(inValue);
            Stream = retVal.Stream;
            return retVal.Length;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        MediaStreamResponse IServiceFront.GetMediaStream(MediaStreamRequest request) {
            return base.Channel.GetMediaStream(request);
        }
        
        public System.Nullable<long> GetMediaStream(string Barcode, System.Nullable<long> MaxDataLength, string MediaId, ref System.Nullable<long> MediaVersion, string Scheme, ref long StartPosition, string SubBarcode, out long MediaLength, out System.IO.Stream Stream) {
            MediaStreamRequest inValue = new MediaStreamRequest();
            inValue.Barcode = Barcode;
            inValue.MaxDataLength = MaxDataLength;
            inValue.MediaId = MediaId;
            inValue.MediaVersion = MediaVersion;
            inValue.Scheme = Scheme;
            inValue.StartPosition = StartPosition;
            inValue.SubBarcode = SubBarcode;
            MediaStreamResponse retVal = ((IServiceFront)(this)).GetMediaStream(inValue);
            MediaLength = retVal.MediaLength;
            MediaVersion = retVal.MediaVersion;
            StartPosition = retVal.StartPosition;
            Stream = retVal.Stream;
            return retVal.Length;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        MediaStreamResponse IServiceFront.GetMediaFragmentStream(MediaStreamRequest request) {
            return base.Channel.GetMediaFragmentStream(request);
        }
        
        public System.Nullable<long> GetMediaFragmentStream(string Barcode, System.Nullable<long> MaxDataLength, string MediaId, ref System.Nullable<long> MediaVersion, string Scheme, ref long StartPosition, string SubBarcode, out long MediaLength, out System.IO.Stream Stream) {
            MediaStreamRequest inValue = new MediaStreamRequest();
            inValue.Barcode = Barcode;
            inValue.MaxDataLength = MaxDataLength;
            inValue.MediaId = MediaId;
            inValue.MediaVersion = MediaVersion;
            inValue.Scheme = Scheme;
            inValue.StartPosition = StartPosition;
            inValue.SubBarcode = SubBarcode;
            MediaStreamResponse retVal = ((IServiceFront)(this)).GetMediaFragmentStream(inValue);
            MediaLength = retVal.MediaLength;
            MediaVersion = retVal.MediaVersion;
            StartPosition = retVal.StartPosition;
            Stream = retVal.Stream;
            return retVal.Length;
        }
        
        public Allavik.ELibrary.Models.Service.Notification[] GetNotifications() {
            return base.Channel.GetNotifications();
        }
        
        public void DeleteNotification(int notificationId) {
            base.Channel.DeleteNotification(notificationId);
        }
        
        public void MarkNotificationAsRead(int notificationId) {
            base.Channel.MarkNotificationAsRead(notificationId);
        }

        public Allavik.ELibrary.Models.Components.DeviceModelDescriptor[] GetDeviceModels(string version) {
            return base.Channel.GetDeviceModels(version);
        }

        public void DoReturnContents(int rentalId, string barcode, string subBarcode) {
            base.Channel.DoReturnContents(rentalId, barcode, subBarcode);
        }

        public string[] GetServiceVersion() {
            return base.Channel.GetServiceVersion();
        }
    }
}
