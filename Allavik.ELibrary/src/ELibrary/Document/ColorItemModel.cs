namespace Allavik.ELibrary.Document
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using System.Windows.Media;
    using Allavik.Pattern.Mvvm;

    /// <summary>
    /// 색상 팔레트의 항목 하나를 나타냅니다. <see cref="ApplyColor"/> 명령이 실행되면 <see cref="OnApplyColor"/>가 호출됩니다.
    /// </summary>
    public class ColorItemModel : ViewModel
    {
        public const string ApplyColorCommandName = "ApplyColor";

        private static readonly Color[] bookmarkColors =
        {
            Color.FromArgb(255, 230, 107, 107),
            Color.FromArgb(255, 242, 161, 84),
            Color.FromArgb(255, 235, 205, 75),
            Color.FromArgb(255, 120, 190, 105),
            Color.FromArgb(255, 95, 150, 220),
            Color.FromArgb(255, 165, 115, 205),
        };

        private Color color;

        /// <summary>
        /// 북마크에 쓸 수 있는 색상 목록을 가져옵니다.
        /// </summary>
        public static IEnumerable<Color> BookmarkColors
        {
            get { return bookmarkColors; }
        }

        /// <summary>
        /// 이 항목의 색상을 가져오거나 설정합니다. 설정만으로는 색상이 적용되지 않습니다.
        /// </summary>
        public Color Color
        {
            get { return this.color; }
            set
            {
                if (this.color == value)
                {
                    return;
                }
                this.color = value;
                OnPropertyChanged(() => this.Color);
            }
        }

        [Execute(CommandName = ApplyColorCommandName)]
        private void ExecuteApplyColor()
        {
            OnApplyColor(EventArgs.Empty);
        }

        public ICommand ApplyColor { get; set; }

        /// <summary>
        /// 이 항목의 색상이 적용될 때 호출됩니다.
        /// </summary>
        protected virtual void OnApplyColor(EventArgs e)
        {
        }
    }
}
