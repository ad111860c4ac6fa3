/*
 * Extends INamed with a read-only ServiceId, and is the type of IServiceManager.CurrentUser.
 */
namespace Allavik.ELibrary.Models.Service
{
    public interface IIdentity : INamed
    {
        string ServiceId { get; }
    }
}
