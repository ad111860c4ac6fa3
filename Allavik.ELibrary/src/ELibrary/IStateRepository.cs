using System.IO;
using Allavik.Pattern.Mvvm.ApplicationServices;
using System;
namespace Allavik.ELibrary
{
    /// <summary>
    /// Stores and loads state objects under a key built from a sequence of path segments.
    /// </summary>
    public interface IStateRepository : IApplicationService
    {
        /// <summary>
        /// Reads the state stored under the given path segments, using the repository's own format.
        /// </summary>
        T Get<T>(params string[] paths) where T : class;

        /// <summary>
        /// 状態を読み込みます．
        /// </summary>
        /// <typeparam name="T">状態のデータ型．</typeparam>
        /// <param name="stateReader">
        /// 状態の読み込みを行うメソッド．
        /// </param>
        /// <param name="paths">状態のパス．</param>
        /// <returns>
        /// 状態．
        /// </returns>
        T Get<T>(Func<Stream, T> stateReader, params string[] paths) where T : class;

        /// <summary>
        /// Writes the state under the given path segments; read it back with the matching Get
        /// overload.
        /// </summary>
        void Set<T>(T state, params string[] paths) where T : class;

        /// <summary>
        /// State written with a custom writer should be read back with a matching reader through
        /// the other Get overload.
        /// </summary>
        void Set<T>(T state, Action<Stream, T> stateWriter, params string[] paths) where T : class;

        /// <summary>
        /// 状態を削除します．
        /// </summary>
        /// <param name="paths">状態のパス．</param>
        void Remove(params string[] paths);

        /// <summary>
        /// Resolves path segments to the full location used for storage.
        /// </summary>
        string GetFullPath(params string[] paths);
    }
}
