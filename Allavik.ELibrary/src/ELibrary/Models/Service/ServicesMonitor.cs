/*
 * Declares a class that has no members, so it holds no state.
 */
namespace Allavik.ELibrary.Models.Service
{
    public class ServicesMonitor
    {
    }
}
