/*
 * Keeps at most one object per type, keyed by the exact type argument T, and can pass a stored
 * object on to the application's state repository. Get returns null when nothing was stored for T,
 * Set replaces any earlier entry, and SaveToRepository reads through Get and does nothing when T
 * has no entry.
 */
namespace Allavik.ELibrary.Models.Service
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using Allavik.Pattern.Mvvm;
    using Allavik.Pattern.Mvvm.ApplicationServices;

    #endregion

    /// <summary>
    /// The application global object manager class.
    /// </summary>
    public class ApplicationGlobalObjectManager : IApplicationGlobalObjectManager, IApplicationService
    {
        private Dictionary<Type, Object> _ObjectDic = new Dictionary<Type, object>();

        public T Get<T>() where T : class
        {
            if (_ObjectDic.ContainsKey(typeof(T)))
            {
                return (T)_ObjectDic[typeof(T)];
            }
            else
            {
                return null;
            }
        }

        public void Set<T>(T obj) where T : class
        {
            // The key is typeof(T), not the object's runtime type, so an object stored with
            // Set<Base> is found only by Get<Base>.
            _ObjectDic[typeof(T)] = obj;
        }

        public void SaveToRepository<T>(string[] paths) where T : class
        {
            var obj = this.Get<T>();
            if (null == obj) { return; }

            var stateRepository = ApplicationServiceManager.Get<IStateRepository>();
            stateRepository.Set<T>(obj, paths);
        }
    }
}
