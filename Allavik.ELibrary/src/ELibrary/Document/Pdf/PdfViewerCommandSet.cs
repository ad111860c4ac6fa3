using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Allavik.Pattern.Mvvm;

namespace Allavik.ELibrary.Document.Pdf
{
    /// <summary>
    /// Viewer commands. Each CanExecute/Execute pair is tagged with the name constant of the
    /// ICommand property it belongs to.
    /// </summary>
    public class PdfViewerCommandSet : ViewModel
    {
        #region PagingMode

        /// <summary>
        /// The attributes refer to commands through this string value, so the pair and the constant
        /// must keep the same value.
        /// </summary>
        public const string PagingModeCommandName = "PagingMode";

        /// <summary>
        /// 지정한 쪽보기 명령을 실행했을 때 실행할 수 있는지의 여부를 확인합니다.
        /// </summary>
        /// <param name="parameter">실행할 쪽보기(Pdf.PagingMode)입니다.</param>
        /// <param name="context">실행 가능 여부를 측정하고 변경할 수 있는 명령 정보입니다.</param>
        /// <returns>명령을 실행할 수 있으면 true, 그렇지 않으면 false.</returns>
        [CanExecute(CommandName = PagingModeCommandName)]
        bool CanPagingMode(object parameter, CommandQueryContext context)
        {
            // Disabled for a parameter that is not a PagingMode, such as null or a string, and for
            // the mode already shown. ExecutePagingMode casts without checking and relies on this
            // test.
            return parameter is PagingMode && pdfViewer.PagingMode != (PagingMode)parameter;
        }

        /// <summary>
        /// 지정한 쪽보기 명령을 실행합니다.
        /// </summary>
        /// <param name="parameter">실행할 쪽보기(Pdf.PagingMode)입니다.</param>
        /// <param name="context">명령 실행과 관련된 정보입니다.</param>
        [Execute(CommandName = PagingModeCommandName)]
        void ExecutePagingMode(object parameter, CommandContext context)
        {
            pdfViewer.PagingMode = (PagingMode)parameter;
        }

        /// <summary>
        /// 지정한 쪽보기 명령을 설정 및 반환합니다.
        /// </summary>
        public ICommand PagingMode { get; set; }

        #endregion


        #region FitWidth

        public const string FitWidthCommandName = "FitWidth";

        /// <summary>
        /// 너비 맞춤 명령을 실행할 수 있는지의 여부를 확인합니다.
        /// </summary>
        /// <returns>명령을 실행할 수 있으면 true, 그렇지 않으면 false.</returns>
        [CanExecute(CommandName = FitWidthCommandName)]
        bool CanFitWidth()
        {
            // Always enabled. Any limits are left to the viewer.
            return true;
        }

        /// <summary>
        /// 너비 맞춤 명령을 실행합니다.
        /// </summary>
        [Execute(CommandName = FitWidthCommandName)]
        void ExecuteFitWidth()
        {
            // Delegates straight to the viewer, and no state is kept here.
            pdfViewer.SetFitWidth();
        }

        /// <summary>
        /// 너비 맞춤 명령을 설정 및 반환합니다.
        /// </summary>
        public ICommand FitWidth { get; set; }

        #endregion


        #region FitHeight

        public const string FitHeightCommandName = "FitHeight";

        /// <summary>
        /// 높이 맞춤 명령을 실행할 수 있는지의 여부를 확인합니다.
        /// </summary>
        /// <returns>명령을 실행할 수 있으면 true, 그렇지 않으면 false.</returns>
        [CanExecute(CommandName = FitHeightCommandName)]
        bool CanFitHeight()
        {
            // Always enabled, like the other fit, rotate and zoom commands.
            return true;
        }

        /// <summary>
        /// 높이 맞춤 명령을 실행합니다.
        /// </summary>
        [Execute(CommandName = FitHeightCommandName)]
        void ExecuteFitHeight()
        {
            pdfViewer.SetFitHeight();
        }

        /// <summary>
        /// 높이 맞춤 명령을 설정 및 반환합니다.
        /// </summary>
        public ICommand FitHeight { get; set; }

        #endregion


        #region RotationCW

        public const string RotationCWCommandName = "RotationCW";

        /// <summary>
        /// 시계 방향 회전 명령을 실행할 수 있는지의 여부를 확인합니다.
        /// </summary>
        /// <returns>명령을 실행할 수 있으면 true, 그렇지 않으면 false.</returns>
        [CanExecute(CommandName = RotationCWCommandName)]
        bool CanRotationCW()
        {
            // Rotation is always allowed, and repeated calls keep rotating in the same direction.
            return true;
        }

        /// <summary>
        /// 시계 방향 회전 명령을 실행합니다.
        /// </summary>
        [Execute(CommandName = RotationCWCommandName)]
        void ExecuteRotationCW()
        {
            pdfViewer.SetRotationCW();
        }

        /// <summary>
        /// 시계 방향 회전 명령을 설정 및 반환합니다.
        /// </summary>
        public ICommand RotationCW { get; set; }

        #endregion


        #region RotationCCW

        public const string RotationCCWCommandName = "RotationCCW";

        /// <summary>
        /// 시계 반대 방향 회전 명령을 실행할 수 있는지의 여부를 확인합니다.
        /// </summary>
        /// <returns>명령을 실행할 수 있으면 true, 그렇지 않으면 false.</returns>
        [CanExecute(CommandName = RotationCCWCommandName)]
        bool CanRotationCCW()
        {
            return true;
        }

        /// <summary>
        /// 시계 반대 방향 회전 명령을 실행합니다.
        /// </summary>
        [Execute(CommandName = RotationCCWCommandName)]
        void ExecuteRotationCCW()
        {
            pdfViewer.SetRotationCCW();
        }

        /// <summary>
        /// 시계 반대 방향 회전 명령을 설정 및 반환합니다.
        /// </summary>
        public ICommand RotationCCW { get; set; }

        #endregion


        #region ZoomIn

        public const string ZoomInCommandName = "ZoomIn";

        /// <summary>
        /// 확대 명령을 실행할 수 있는지의 여부를 확인합니다.
        /// </summary>
        /// <returns>명령을 실행할 수 있으면 true, 그렇지 않으면 false.</returns>
        [CanExecute(CommandName = ZoomInCommandName)]
        bool CanZoomIn()
        {
            // No upper bound is checked here. Whether zooming stops at a limit is up to the
            // viewer.
            return true;
        }

        /// <summary>
        /// 확대 명령을 실행합니다.
        /// </summary>
        [Execute(CommandName = ZoomInCommandName)]
        void ExecuteZoomIn()
        {
            pdfViewer.SetZoomIn();
        }

        /// <summary>
        /// 확대 명령을 설정 및 반환합니다.
        /// </summary>
        public ICommand ZoomIn { get; set; }

        #endregion


        #region ZoomOut

        public const string ZoomOutCommandName = "ZoomOut";

        /// <summary>
        /// 축소 명령을 실행할 수 있는지의 여부를 확인합니다.
        /// </summary>
        /// <returns>명령을 실행할 수 있으면 true, 그렇지 않으면 false.</returns>
        [CanExecute(CommandName = ZoomOutCommandName)]
        bool CanZoomOut()
        {
            // No lower bound is checked here either.
            return true;
        }

        /// <summary>
        /// 축소 명령을 실행합니다.
        /// </summary>
        [Execute(CommandName = ZoomOutCommandName)]
        void ExecuteZoomOut()
        {
            pdfViewer.SetZoomOut();
        }

        /// <summary>
        /// 축소 명령을 설정 및 반환합니다.
        /// </summary>
        public ICommand ZoomOut { get; set; }

        #endregion


        #region 멤버 변수 및 생성자, 소멸자


        /// <summary>
        /// PdfViewerCommandSet 형식의 새 인스턴스를 생성합니다.
        /// </summary>
        /// <param name="pdfViewer">명령 집합이 적용될 PdfViewer 개체입니다.</param>
        internal PdfViewerCommandSet(PdfViewer pdfViewer)
        {
            // Every command dereferences pdfViewer, so a null viewer is rejected at construction.
            if (pdfViewer == null)
            {
                throw Error.ArgumentNull("pdfViewer");
            }
            this.pdfViewer = pdfViewer;
        }

        /// <summary>
        /// Assigned only in the constructor.
        /// </summary>
        PdfViewer pdfViewer;


        #endregion
    }
}
