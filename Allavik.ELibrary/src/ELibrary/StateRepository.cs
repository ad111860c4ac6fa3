/*
 * Saves and loads state objects as files through the storage service that
 * ApplicationServiceManager returns, looked up again on every call. Path segments are joined with
 * Path.Combine into one relative file name. The parameterless overloads pass the
 * DataContractSerializer helpers to the delegate-taking Get and Set, which open the stream, run
 * the delegate and dispose the stream. A missing file reads as null, and removing a missing file
 * does nothing.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using Allavik.Pattern.Mvvm.ApplicationServices;

namespace Allavik.ELibrary
{
    /// <summary>
    /// <see cref="IStateRepository"/> 인터페이스를 구현하는 클래스입니다.
    /// 
    /// 이 클래스는 Application에서 예시를 위해 만들어진 클래스로 스레드 동기화가 구현되어 있지 않으며
    /// Single Process, Multiple Thread 환경에서 짧은 데이터에 대해 상태저장을 수행한다는 가정하에서만 
    /// 유효한 코드를 포함하고 있습니다.
    /// 
    /// 본 코드는 Application 개발시 상태저장소가 필요한 경우 참고 사항으로만 활용하기를 바랍니다.
    /// </summary>
    public class StateRepository : IStateRepository, IApplicationService
    {
        /// <summary>
        /// Swallows every deserialization exception and returns null, so corrupt or incompatible
        /// data looks the same to callers as a missing file.
        /// </summary>
        private static T Read<T>(Stream stream)
            where T : class
        {
            try
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                return (T)serializer.ReadObject(stream);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike Read, this lets serializer exceptions propagate to the caller.
        /// </summary>
        private static void Write<T>(Stream stream, T state)
            where T : class
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(T));
            serializer.WriteObject(stream, state);
        }

        private readonly object syncRoot = new object();

        #region methods

        public T Get<T>(params string[] paths)
          where T : class
        {
            return Get<T>(Read<T>, paths);
        }

        public void Set<T>(T state, params string[] paths)
            where T : class
        {
            Set<T>(state, Write<T>, paths);
        }

        public T Get<T>(Func<Stream, T> stateReader, params string[] paths)
            where T : class
        {
            // All arguments are checked before the storage service is looked up, so bad input
            // fails even when no storage is registered.
            if (stateReader == null) throw Error.ArgumentNull("stateReader");
            if (paths == null) throw Error.ArgumentNull("paths");

            foreach (string path in paths)
            {
                if (path == null) throw Error.ArgumentElementNull("paths");
            }

                var storage = ApplicationServiceManager.Get<Allavik.ELibrary.Models.Service.IStorageManager>();

                if (storage == null)
                    throw Error.InvalidOperation();

                string full_path = Path.Combine(paths);

                // A missing file is not an error: Get returns null, exactly as a failed Read does.
                if (!storage.FileExists(full_path))
                    return null;

                // The stream is disposed when the reader returns, so the reader must not keep it
                // or return anything that reads from it lazily.
                using (Stream source = storage.OpenFile(full_path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    return stateReader(source);
                }
        }

        public void Set<T>(T state, Action<Stream, T> stateWriter, params string[] paths)
            where T : class
        {
            if (stateWriter == null) throw Error.ArgumentNull("stateWriter");
            if (paths == null) throw Error.ArgumentNull("paths");

            foreach (string path in paths)
            {
                if (path == null) throw Error.ArgumentElementNull("paths");
            }

            // State is checked only after the path checks, so a null path element is reported
            // before a null state.
            if (state == null) throw Error.ArgumentNull("state");

                var storage = ApplicationServiceManager.Get<Allavik.ELibrary.Models.Service.IStorageManager>();

                if (storage == null)
                    throw Error.InvalidOperation();

                // FileMode.Create truncates an existing file, so if the writer throws partway, the
                // old content is already gone and a partial file is left.
                Stream target = storage.OpenFile(Path.Combine(paths), FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                try
                {
                    stateWriter(target, state);
                }
                finally
                {
                    if (target != null) target.Dispose();
                }
        }

        public void Remove(params string[] paths)
        {
            if (paths == null) throw Error.ArgumentNull("paths");

            foreach (string path in paths)
            {
                if (path == null) throw Error.ArgumentElementNull("paths");
            }

                var storage = ApplicationServiceManager.Get<Allavik.ELibrary.Models.Service.IStorageManager>();

                if (storage == null)
                    throw Error.InvalidOperation();

                string full_path = Path.Combine(paths);

                // The existence check makes removing an absent entry a silent no-op.
                if (storage.FileExists(full_path))
                    storage.RemoveFile(full_path);
        }
        #endregion

        /// <summary>
        /// Paths are not validated here, so a null array or element surfaces as the exception
        /// Path.Combine throws.
        /// </summary>
        public string GetFullPath(params string[] paths)
        {
            var storage = ApplicationServiceManager.Get<Allavik.ELibrary.Models.Service.IStorageManager>();

            if (storage == null)
                throw Error.InvalidOperation();

            return storage.FullPath(Path.Combine(paths));
        }
    }
}
