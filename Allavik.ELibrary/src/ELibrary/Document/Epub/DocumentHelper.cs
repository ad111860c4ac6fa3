using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;

namespace Allavik.ELibrary.Document.Epub
{
    /// <summary>
    /// 흐름 문서에서 텍스트를 찾습니다. WPF의 내부 검색 엔진(TextFindEngine)을 씁니다.
    /// </summary>
    public static class DocumentHelper
    {
        /// <summary>
        /// These internal framework types are looked up by name. FindText depends on all three
        /// being present.
        /// </summary>
        private static readonly Type findEngineType = typeof(FrameworkElement).Assembly.GetType("System.Windows.Documents.TextFindEngine");
        private static readonly Type findFlagsType = typeof(FrameworkElement).Assembly.GetType("System.Windows.Documents.FindFlags");
        private static readonly Type textRangeInterface = typeof(FrameworkElement).Assembly.GetType("System.Windows.Documents.ITextRange");

        /// <summary>
        /// <paramref name="start"/>와 <paramref name="end"/> 사이에서 <paramref name="text"/>를 찾습니다.
        /// </summary>
        /// <returns>찾은 범위이며, 없으면 <c>null</c>입니다.</returns>
        public static TextRange FindText(TextPointer start, TextPointer end, string text, FindFlags flags, CultureInfo culture)
        {
            if (start == null || end == null || string.IsNullOrEmpty(text))
            {
                return null;
            }

            // Takes the first five-parameter Find. First throws if there is none.
            var find = findEngineType.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .First(m => m.Name == "Find" && m.GetParameters().Length == 5);
            // FindFlags is converted by numeric value, so it must match the internal enum's
            // values.
            var result = find.Invoke(null, new object[] { start, end, text, Enum.ToObject(findFlagsType, (int)flags), culture });
            // The engine may return a TextRange directly. Otherwise Start and End are read through
            // the internal ITextRange interface.
            if (result == null || result is TextRange)
            {
                return (TextRange)result;
            }

            var rangeStart = textRangeInterface.GetProperty("Start").GetValue(result, null) as TextPointer;
            var rangeEnd = textRangeInterface.GetProperty("End").GetValue(result, null) as TextPointer;
            return rangeStart == null || rangeEnd == null ? null : new TextRange(rangeStart, rangeEnd);
        }
    }
}
