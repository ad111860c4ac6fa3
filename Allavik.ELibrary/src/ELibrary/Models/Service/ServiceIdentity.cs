namespace Allavik.ELibrary.Models.Service
{
    /// <summary>
    /// A user signed in to a service. Unlike <see cref="Identity"/>, it knows its service id.
    /// </summary>
    public class ServiceIdentity : Identity, IIdentity
    {
        private readonly string serviceId;

        public ServiceIdentity(string name, string serviceId)
            : base(name)
        {
            if (serviceId == null) { throw Error.ArgumentNull("serviceId"); }

            this.serviceId = serviceId;
        }

        public string ServiceId
        {
            get { return this.serviceId; }
        }
    }
}
