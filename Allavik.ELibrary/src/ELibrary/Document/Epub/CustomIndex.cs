namespace Allavik.ELibrary.Document.Epub
{
    /// <summary>
    /// 목차(NCX) 항목 하나를 나타냅니다. 페이지는 문서의 이름 붙은 요소에서 계산되며 페이지 재계산 때 갱신됩니다.
    /// </summary>
    public class CustomIndex
    {
        /// <summary>목차 제목입니다.</summary>
        public string Title { get; set; }

        /// <summary>문서에서 이 항목이 가리키는 요소의 이름(feellinkNNNN)입니다.</summary>
        public string Name { get; set; }

        /// <summary>NCX에서의 깊이(1부터)입니다.</summary>
        public int Depth { get; set; }

        /// <summary>항목이 시작하는 페이지(1부터)입니다.</summary>
        public int PageNumber { get; set; }
    }
}
