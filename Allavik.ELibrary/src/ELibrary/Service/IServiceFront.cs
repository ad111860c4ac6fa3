namespace Allavik.ELibrary.Service {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
    [System.Xml.Serialization.XmlRootAttribute("InvalidPassword", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faul" +
        "ts", IsNullable=false)]
    public partial class InvalidPassword : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
    [System.Xml.Serialization.XmlRootAttribute("InvalidUserName", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faul" +
        "ts", IsNullable=false)]
    public partial class InvalidUserName : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
    [System.Xml.Serialization.XmlRootAttribute("PcKeyNotMatched", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faul" +
        "ts", IsNullable=false)]
    public partial class PcKeyNotMatched : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
    [System.Xml.Serialization.XmlRootAttribute("Unauthenticated", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faul" +
        "ts", IsNullable=false)]
    public partial class Unauthenticated : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
    [System.Xml.Serialization.XmlRootAttribute("CoverArtNotFound", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faul" +
        "ts", IsNullable=false)]
    public partial class CoverArtNotFound : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
    [System.Xml.Serialization.XmlRootAttribute("ContentNotFound", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faul" +
        "ts", IsNullable=false)]
    public partial class ContentNotFound : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
    [System.Xml.Serialization.XmlRootAttribute("MediaNotFound", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faul" +
        "ts", IsNullable=false)]
    public partial class MediaNotFound : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
    [System.Xml.Serialization.XmlRootAttribute("NotARentStatus", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faul" +
        "ts", IsNullable=false)]
    public partial class NotARentStatus : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
    [System.Xml.Serialization.XmlRootAttribute("ContentAlreadyReturned", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Servic" +
        "e.Faults", IsNullable=false)]
    public partial class ContentAlreadyReturned : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
    [System.Xml.Serialization.XmlRootAttribute("TicketNotFound", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faul" +
        "ts", IsNullable=false)]
    public partial class TicketNotFound : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
    [System.Xml.Serialization.XmlRootAttribute("InvalidRequest", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faul" +
        "ts", IsNullable=false)]
    public partial class InvalidRequest : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
    [System.Xml.Serialization.XmlRootAttribute("NotificationNotFound", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Serv" +
        "ice.Faults", IsNullable=false)]
    public partial class NotificationNotFound : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
    [System.Xml.Serialization.XmlRootAttribute("DownloadFailed", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Fau" +
        "lts", IsNullable=false)]
    public partial class DownloadFailed : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
    [System.Xml.Serialization.XmlRootAttribute("RegisterFailed", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Fau" +
        "lts", IsNullable=false)]
    public partial class RegisterFailed : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ELibrary.Service.IServiceFront")]
    public interface IServiceFront {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceFront/GetDesIV", ReplyAction="http://tempuri.org/IServiceFront/GetDesIVResponse")]
        byte[] GetDesIV();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceFront/GetDesKey", ReplyAction="http://tempuri.org/IServiceFront/GetDesKeyResponse")]
        byte[] GetDesKey();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceFront/Login", ReplyAction="http://tempuri.org/IServiceFront/LoginResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.InvalidPassword), Action="http://tempuri.org/IServiceFront/LoginInvalidPasswordFault", Name="InvalidPassword", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.InvalidUserName), Action="http://tempuri.org/IServiceFront/LoginInvalidUserNameFault", Name="InvalidUserName", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        void Login(string userId, string password, string machineHash, bool overwriteMachineHash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceFront/Logout", ReplyAction="http://tempuri.org/IServiceFront/LogoutResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.PcKeyNotMatched), Action="http://tempuri.org/IServiceFront/LogoutPcKeyNotMatchedFault", Name="PcKeyNotMatched", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.Unauthenticated), Action="http://tempuri.org/IServiceFront/LogoutUnauthenticatedFault", Name="Unauthenticated", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        void Logout();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceFront/IssueAuthenticationToken", ReplyAction="http://tempuri.org/IServiceFront/IssueAuthenticationTokenResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.PcKeyNotMatched), Action="http://tempuri.org/IServiceFront/IssueAuthenticationTokenPcKeyNotMatchedFault", Name="PcKeyNotMatched", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.Unauthenticated), Action="http://tempuri.org/IServiceFront/IssueAuthenticationTokenUnauthenticatedFault", Name="Unauthenticated", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        string IssueAuthenticationToken(string machineHash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceFront/LoginWithAuthenticationToken", ReplyAction="http://tempuri.org/IServiceFront/LoginWithAuthenticationTokenResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.InvalidRequest), Action="http://tempuri.org/IServiceFront/LoginWithAuthenticationTokenInvalidRequestFault", Name="InvalidRequest", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.TicketNotFound), Action="http://tempuri.org/IServiceFront/LoginWithAuthenticationTokenTicketNotFoundFault", Name="TicketNotFound", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        Allavik.ELibrary.Service.LoginResponse LoginWithAuthenticationToken(string authenticationToken, string machineHash, bool overwriteMachineHash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceFront/GetUserContents", ReplyAction="http://tempuri.org/IServiceFront/GetUserContentsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.PcKeyNotMatched), Action="http://tempuri.org/IServiceFront/GetUserContentsPcKeyNotMatchedFault", Name="PcKeyNotMatched", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.Unauthenticated), Action="http://tempuri.org/IServiceFront/GetUserContentsUnauthenticatedFault", Name="Unauthenticated", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        Allavik.ELibrary.Models.Service.ContentRental[] GetUserContents(System.TimeSpan eLibraryOffset);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceFront/GetCoverArtStream", ReplyAction="http://tempuri.org/IServiceFront/GetCoverArtStreamResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.PcKeyNotMatched), Action="http://tempuri.org/IServiceFront/GetCoverArtStreamPcKeyNotMatchedFault", Name="PcKeyNotMatched", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.CoverArtNotFound), Action="http://tempuri.org/IServiceFront/GetCoverArtStreamCoverArtNotFoundFault", Name="CoverArtNotFound", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.ContentNotFound), Action="http://tempuri.org/IServiceFront/GetCoverArtStreamContentNotFoundFault", Name="ContentNotFound", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.Unauthenticated), Action="http://tempuri.org/IServiceFront/GetCoverArtStreamUnauthenticatedFault", Name="Unauthenticated", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        Allavik.ELibrary.Service.StreamResponse GetCoverArtStream(Allavik.ELibrary.Service.ContentRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceFront/GetMediaStream", ReplyAction="http://tempuri.org/IServiceFront/GetMediaStreamResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.MediaNotFound), Action="http://tempuri.org/IServiceFront/GetMediaStreamMediaNotFoundFault", Name="MediaNotFound", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.NotARentStatus), Action="http://tempuri.org/IServiceFront/GetMediaStreamNotARentStatusFault", Name="NotARentStatus", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.PcKeyNotMatched), Action="http://tempuri.org/IServiceFront/GetMediaStreamPcKeyNotMatchedFault", Name="PcKeyNotMatched", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.ContentNotFound), Action="http://tempuri.org/IServiceFront/GetMediaStreamContentNotFoundFault", Name="ContentNotFound", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.Unauthenticated), Action="http://tempuri.org/IServiceFront/GetMediaStreamUnauthenticatedFault", Name="Unauthenticated", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.ContentAlreadyReturned), Action="http://tempuri.org/IServiceFront/GetMediaStreamContentAlreadyReturnedFault", Name="ContentAlreadyReturned", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        Allavik.ELibrary.Service.MediaStreamResponse GetMediaStream(Allavik.ELibrary.Service.MediaStreamRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceFront/GetMediaFragmentStream", ReplyAction="http://tempuri.org/IServiceFront/GetMediaFragmentStreamResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.MediaNotFound), Action="http://tempuri.org/IServiceFront/GetMediaFragmentStreamMediaNotFoundFault", Name="MediaNotFound", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.ContentNotFound), Action="http://tempuri.org/IServiceFront/GetMediaFragmentStreamContentNotFoundFault", Name="ContentNotFound", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.ContentAlreadyReturned), Action="http://tempuri.org/IServiceFront/GetMediaFragmentStreamContentAlreadyReturnedFault", Name="ContentAlreadyReturned", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.Unauthenticated), Action="http://tempuri.org/IServiceFront/GetMediaFragmentStreamUnauthenticatedFault", Name="Unauthenticated", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.PcKeyNotMatched), Action="http://tempuri.org/IServiceFront/GetMediaFragmentStreamPcKeyNotMatchedFault", Name="PcKeyNotMatched", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        Allavik.ELibrary.Service.MediaStreamResponse GetMediaFragmentStream(Allavik.ELibrary.Service.MediaStreamRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceFront/GetNotifications", ReplyAction="http://tempuri.org/IServiceFront/GetNotificationsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.PcKeyNotMatched), Action="http://tempuri.org/IServiceFront/GetNotificationsPcKeyNotMatchedFault", Name="PcKeyNotMatched", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.Unauthenticated), Action="http://tempuri.org/IServiceFront/GetNotificationsUnauthenticatedFault", Name="Unauthenticated", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        Allavik.ELibrary.Models.Service.Notification[] GetNotifications();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceFront/DeleteNotification", ReplyAction="http://tempuri.org/IServiceFront/DeleteNotificationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.PcKeyNotMatched), Action="http://tempuri.org/IServiceFront/DeleteNotificationPcKeyNotMatchedFault", Name="PcKeyNotMatched", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.Unauthenticated), Action="http://tempuri.org/IServiceFront/DeleteNotificationUnauthenticatedFault", Name="Unauthenticated", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        void DeleteNotification(int notificationId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceFront/MarkNotificationAsRead", ReplyAction="http://tempuri.org/IServiceFront/MarkNotificationAsReadResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.PcKeyNotMatched), Action="http://tempuri.org/IServiceFront/MarkNotificationAsReadPcKeyNotMatchedFault", Name="PcKeyNotMatched", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(Allavik.ELibrary.Service.Unauthenticated), Action="http://tempuri.org/IServiceFront/MarkNotificationAsReadUnauthenticatedFault", Name="Unauthenticated", Namespace="http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults")]
        void MarkNotificationAsRead(int notificationId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceFront/GetDeviceModels", ReplyAction="http://tempuri.org/IServiceFront/GetDeviceModelsResponse")]
        Allavik.ELibrary.Models.Components.DeviceModelDescriptor[] GetDeviceModels(string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceFront/DoReturnContents", ReplyAction="http://tempuri.org/IServiceFront/DoReturnContentsResponse")]
        void DoReturnContents(int rentalId, string barcode, string subBarcode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceFront/GetServiceVersion", ReplyAction="http://tempuri.org/IServiceFront/GetServiceVersionResponse")]
        string[] GetServiceVersion();
    }
}
