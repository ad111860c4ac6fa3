namespace Allavik.ELibrary.Document.Epub
{
	using System;
	using System.Windows.Media;
	using System.ComponentModel;

	/// <summary>
	/// 책갈피 색상 항목을 나타냅니다.
	/// </summary>
	public class EpubBookmarkColorItem : ColorItemModel
	{
		#region Fields

		private CustomBookMark customBookmark;

		#endregion




		#region Properties

		/// <summary>
		/// 책갈피 체크 요소를 가져옵니다.
		/// </summary>
		public CustomBookMark CustomBookmark
		{
			get
			{
				return this.customBookmark;
			}
		}

		#endregion




		#region Constructors

		/// <summary>
		/// <see cref="EpubBookmarkColorItem"/> 클래스의 새 인스턴스를 초기화합니다.
		/// </summary>
		public EpubBookmarkColorItem(CustomBookMark customBookmark)
		{
			// A null bookmark is rejected here, so this constructor always leaves an item that
			// recolours a bookmark.
			if(customBookmark == null)
			{
				throw Error.ArgumentNull("customBookmark");
			}
			this.customBookmark = customBookmark;
		}

		/// <summary>
		/// <see cref="EpubBookmarkColorItem"/> 클래스의 새 인스턴스를 초기화합니다.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public EpubBookmarkColorItem()
		{
			// This constructor leaves no bookmark, so applying a colour only runs the base
			// handling.
			this.customBookmark = null;
		}

		#endregion




		#region Methods

		/// <summary>
		/// <see cref="ColorItemModel.Color"/>을(를) 변경했을 때 발생합니다.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnApplyColor(EventArgs e)
		{
			// The bookmark is null only when the item was built without one.
			if(this.customBookmark != null)
			{
				this.customBookmark.BookMarkColor = this.Color;
			}

			// The bookmark gets the new colour before the base handling runs.
			base.OnApplyColor(e);
		}

		#endregion
	}
}
