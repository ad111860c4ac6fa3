namespace Allavik.ELibrary.ViewModels.Bookshelf
{
    /// <summary>
    /// 선택된 필터 경로에서 항목 사이에 놓이는 구분자를 나타냅니다.
    /// </summary>
    public class FilterItemPathSeparator
    {
    }
}
