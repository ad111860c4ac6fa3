/*
 * Public enum of Windows releases and architectures, where each x64 value is its x86 value plus 9,
 * e.g. 610 and 619.
 */
namespace Allavik.ELibrary.Views.OmittedInstallation {
    
    
    public enum OSVersion : int {
        Windows7x86 = 610,
        Windows7x64 = 619,
        Windows8x86 = 620,
        Windows8x64 = 629,
        WindowsVISTAx86 = 600,
        WindowsVISTAx64 = 609,
        WindowsXPx86 = 510,
        WindowsXPx64 = 519,
    }
}
