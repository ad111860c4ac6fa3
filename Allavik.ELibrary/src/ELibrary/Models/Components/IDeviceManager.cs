/*
 * Declares an application service that raises property-change notifications and exposes the
 * current Device along with its supported media types.
 */
using System.ComponentModel;

using Allavik.Pattern.Mvvm.ApplicationServices;
using Allavik.Pattern.Mvvm;

namespace Allavik.ELibrary.Models.Components
{
    public interface IDeviceManager : IApplicationService, INotifyPropertyChanged
    {
        IDevice Device { get; }

        SupportedMediaTypes GetDeviceMediaTypes();        
      
    }
}
