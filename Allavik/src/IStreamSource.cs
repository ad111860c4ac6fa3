using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Allavik
{
    /// <summary>
    /// 스트림에 대한 참조를 표현합니다.
    /// </summary>
    /// <seealso cref="Stream" />
    public interface IStreamSource
    {
        /// <summary>
        /// 스트림을 가리키는 참조가 (null) 참조가 아님을 가져옵니다.
        /// </summary>
        /// <seealso cref="GetStream()" />
        bool HasStream { get; }


        /// <summary>
        /// <see cref="IStreamSource" />에 대한 스트림을 가져옵니다.
        /// </summary>
        /// <returns>스트림.</returns>
        Stream GetStream();
    }
}
