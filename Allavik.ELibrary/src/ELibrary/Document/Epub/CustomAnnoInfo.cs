using System;
using System.IO;
using System.Windows.Documents;

namespace Allavik.ELibrary.Document.Epub
{
    /// <summary>
    /// 하이라이트, 밑줄, 메모 하나의 정보입니다. 위치는 문서 시작에서의 심볼 오프셋입니다.
    /// </summary>
    public class CustomAnnoInfo
    {
        private readonly MemoryStream originalContent = new MemoryStream();

        public CustomAnnoType AnnoType { get; set; }

        public DateTime CreationTime { get; set; }

        /// <summary>밑줄과 하이라이트의 본문, 메모의 내용입니다.</summary>
        public string Text { get; set; }

        /// <summary>메모가 달린 본문입니다.</summary>
        public string MemoSelText { get; set; }

        public int TextStartPosition { get; set; }

        public int TextEndPosition { get; set; }

        public string Guid { get; set; }

        /// <summary>시작 위치의 페이지(1부터)입니다.</summary>
        public int Currentpage { get; set; }

        public double PercentPage { get; set; }

        public TextRange TextRange { get; set; }

        public int OriginalLength { get; set; }

        public int BlockStartOffset { get; set; }

        /// <summary>
        /// 밑줄을 긋기 전 본문(XamlPackage)입니다. 읽고 쓰는 쪽이 되감지 않으므로 가져올 때마다 처음으로 되감습니다.
        /// </summary>
        public Stream OriginalContent
        {
            get
            {
                originalContent.Position = 0;
                return originalContent;
            }
        }
    }
}
