/*
 * Presents one page bookmark of a PdfDocument as a bindable view model over a Bookmark model. The
 * constructor binds the model, then a background task finds the table-of-contents entry that
 * covers the bookmark's page and publishes it through DocumentContent. The Remove command asks the
 * user to confirm, removes the page's bookmark through the document's BookmarkManager and then
 * disposes the item. Color notifications push the model's color back to the manager.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Allavik.Pattern.Mvvm;
using Allavik.Pattern.Mvvm.ApplicationServices;

namespace Allavik.ELibrary.Document.Pdf
{
    public class BookmarkItem : ViewModel
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public BookmarkItem()
        {
            // The parameterless constructor exists only for designers; at run time it throws.
            if (IsInDesignMode == false)
                throw Error.InvalidOperation();

            document = null;
            
        }

        public BookmarkItem(PdfDocument document, Bookmark bookmark)
        {
            if (document == null)
            {
                throw Error.ArgumentNull("document");
            }
            if (bookmark == null)
            {
                throw Error.ArgumentNull("bookmark");
            }
            this.document = document;
            this.Bind(bookmark, true);
            documentContent = null;
            // The content items are read on the document's thread before the task starts, so the
            // task only iterates the captured reference.
            var contentItems = document.DispatchIfNeed(() => this.document.DocumentContentItems);
            Task.Factory.StartNew(() =>
            {
                PdfDocumentContentItem documentContent = null;
                if (contentItems != null)
                {
                    foreach (var item in contentItems)
                    {
                        // Each visited entry on or before the bookmark's page overwrites the
                        // result, so the last one visited wins. For example, with entries visited
                        // on pages 1, 5 and 9 and a bookmark on page 7, the result is the page-5
                        // entry.
                        item.Traverse(n =>
                        {
                            if (n.PageNumber > bookmark.PageNumber)
                            {
                                return false;
                            }
                            documentContent = n;
                            return true;
                        });
                    }
                }
                // This stays null until the task ends, or when no entry precedes the page. It is
                // set on this item's own thread, and not once the bookmark is removed and disposed.
                this.DispatchIfNeed(() =>
                {
                    if (!IsDisposed) this.DocumentContent = documentContent;
                });
            });
        }

        /// <summary>
		/// 이 개체가 속하는 PDF 문서를 반환합니다.
		/// </summary>
		public PdfDocument Document
        {
            get
            {
                return this.document;
            }
        }

        PdfDocument document;


        PdfDocumentContentItem documentContent;

        /// <summary>
		/// 이 개체가 가리키는 문서 목차 개체를 설정 및 반환합니다.
		/// </summary>
		public PdfDocumentContentItem DocumentContent
        {
            get
            {
                return this.documentContent;
            }
            private set
            {
                if (this.documentContent == value)
                {
                    return;
                }
                this.documentContent = value;
                // This goes through the override below, which throws once the item is disposed.
                OnPropertyChanged(() => this.DocumentContent);
            }
        }


        public const string RemoveCommandName = "Remove";

        /// <summary>
        /// Once Remove has disposed the item, the command reports that it cannot run.
        /// </summary>
        [CanExecute(CommandName = RemoveCommandName)]
        bool CanExecuteRemove(object parameter, CommandQueryContext context) { return !IsDisposed; }

        [Execute(CommandName = RemoveCommandName)]
        void ExecuteRemove(object parameter, CommandContext context)
        {
            var messageBox = ApplicationServiceManager.Get<IMessageBox>();
            var result = messageBox.Show(this, "북마크를 삭제하시겠습니까?", "북마크 삭제", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            // The manager deletes the matching native entries and raises a reset. Dispose comes
            // after so the command disables itself.
            document.BookmarkManager.Remove(this.Model<Bookmark>().PageNumber);
            Dispose();
        }

        public ICommand Remove { get; set; }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Listeners have already been notified by the time a disposed item throws.
            if (IsDisposed)
            {
                throw Error.ObjectDisposed("this");
            }

            var model = this.Model<Bookmark>();
            // A null or empty name means every property changed, so the color is pushed to the
            // manager as well.
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == PropertyName.Of<Color>(() => model.Color))
            {
                document.BookmarkManager.ChangeBookmarkColor(model.PageNumber, model.Color);
            }
        }

        public IEnumerable<ColorItemModel> Pallette
        {
            // New PdfBookmarkColorItem objects are built on every enumeration, one per bookmark
            // color, each tied to this item.
            get { return ColorItemModel.BookmarkColors.Select(c => new PdfBookmarkColorItem(this) { Color = c }); }
        }
    }
}
