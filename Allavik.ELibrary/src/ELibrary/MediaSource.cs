namespace Allavik.ELibrary
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Allavik.ELibrary.Models.Service;

    /// <summary>
    /// 뷰어와 플레이어가 읽는 미디어 원본을 나타냅니다. 내용은 바이트 배열이나 <see cref="Uri"/>로 주어지며,
    /// 원본과 함께 해제되어야 하는 리소스를 가집니다.
    /// </summary>
    [TypeConverter(typeof(MediaSourceConverter))]
    public class MediaSource
    {
        private readonly byte[] contentBytes;
        private readonly Uri mediaUri;
        private readonly IDisposable[] resources;

        /// <summary>
        /// 내용이 없는 <see cref="MediaSource"/> 클래스의 새 인스턴스를 초기화합니다. (디자이너 지원용)
        /// </summary>
        protected MediaSource()
        {
            this.resources = new IDisposable[0];
        }

        /// <summary>
        /// 바이트 배열로 주어진 내용으로 <see cref="MediaSource"/> 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="contentBytes">미디어 내용을 나타내는 바이트 배열입니다.</param>
        /// <param name="resources">원본과 함께 해제되어야 하는 리소스입니다.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="contentBytes"/>가 <c>null</c> 참조입니다.</exception>
        protected MediaSource(byte[] contentBytes, params IDisposable[] resources)
        {
            if (contentBytes == null) { throw Error.ArgumentNull("contentBytes"); }

            this.contentBytes = contentBytes;
            this.resources = resources ?? new IDisposable[0];
        }

        /// <summary>
        /// 지정된 위치의 미디어로 <see cref="MediaSource"/> 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="mediaUri">미디어의 위치입니다.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="mediaUri"/>가 <c>null</c> 참조입니다.</exception>
        public MediaSource(Uri mediaUri)
        {
            if (mediaUri == null) { throw Error.ArgumentNull("mediaUri"); }

            this.mediaUri = mediaUri;
            this.resources = new IDisposable[0];
        }

        /// <summary>
        /// 미디어의 위치를 가져옵니다. 바이트 배열로 주어진 원본이면 <c>null</c>입니다.
        /// </summary>
        public Uri MediaUri
        {
            get { return this.mediaUri; }
        }

        /// <summary>
        /// 원본과 연관된 콘텐츠 정보를 가져옵니다. 콘텐츠를 아는 파생 클래스가 재정의합니다.
        /// </summary>
        public virtual IContent Content
        {
            get { return null; }
        }

        /// <summary>
        /// 원본을 다 사용한 쪽이 해제해야 하는 리소스를 가져옵니다.
        /// </summary>
        public IEnumerable<IDisposable> Resources
        {
            get { return this.resources; }
        }

        /// <summary>
        /// 미디어 내용을 바이트 배열로 가져옵니다. <see cref="Uri"/>로 주어진 원본이면 <c>null</c>입니다.
        /// </summary>
        /// <returns>미디어 내용을 나타내는 바이트 배열입니다.</returns>
        public byte[] GetContentBytes()
        {
            return this.contentBytes;
        }
    }
}
