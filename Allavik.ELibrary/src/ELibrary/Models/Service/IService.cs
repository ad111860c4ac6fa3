/*
 * Describes a service by its id, its name, an instance-contents flag and a device-models source
 * URL string.
 */
namespace Allavik.ELibrary.Models.Service
{
    public interface IService
    {
        string ServiceId { get; }

        string Name { get; }

        bool ProvidesInstanceContents { get; }

        string DeviceModelsSourceUrl { get; }
    }
}
