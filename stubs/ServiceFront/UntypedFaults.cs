// Stand-in for the library's WCF service: sends untyped FaultExceptions as they are (Mono's host would hide them).
namespace Allavik.ELibrary.Service.StandIn
{
    using System;
    using System.Collections.ObjectModel;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;

    /// <summary>
    /// The refusals the contract declares no fault for (NotificationNotFound, a return of an unknown loan) go as
    /// untyped faults with their own code and reason, as the .NET host sends them; Mono's host would turn them into
    /// an internal error.
    /// </summary>
    internal class UntypedFaults : IServiceBehavior, IErrorHandler
    {
        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
                dispatcher.ErrorHandlers.Add(this);
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public bool HandleError(Exception error)
        {
            return false;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            var exception = error as FaultException;
            if (exception != null && !exception.GetType().IsGenericType)
                fault = Message.CreateMessage(version, exception.CreateMessageFault(), exception.Action);
        }
    }
}
