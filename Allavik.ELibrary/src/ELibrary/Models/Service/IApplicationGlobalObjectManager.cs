/*
 * Declares an object store with Get and Set keyed only by class type, plus SaveToRepository, which
 * takes a path array.
 */
using Allavik.Pattern.Mvvm.ApplicationServices;


namespace Allavik.ELibrary.Models.Service
{
    public interface IApplicationGlobalObjectManager : IApplicationService
    {
        T Get<T>() where T : class;

        void Set<T>(T obj) where T : class;


        void SaveToRepository<T>(string[] paths) where T : class;
    }
}
