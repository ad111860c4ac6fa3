/*
 * Declares the native entry points of ezPDFBookS20.dll as cdecl P/Invoke methods, along with the
 * event names, property names and menu command IDs used with them. Every function takes an int
 * handle of the kind EZPDF_Alloc returns and EZPDF_Free takes, so one allocated instance is shared
 * by all calls for a viewer. Wide-string functions marshal strings as UTF-16, and functions
 * without a CharSet fall back to ANSI. Text that comes back as IntPtr stays native until it is
 * copied, as EZPDF_GetContentsW does. The type initializer rejects any process whose pointers are
 * not 4 bytes wide.
 */
using System;
using System.Runtime.InteropServices;

#pragma warning disable 0169

namespace Allavik.ELibrary.Document.Pdf
{
	internal static class EZPDFBookS20
	{
		/// <summary>
		/// Every import below names this library, and .NET loads it on the first call to an
		/// imported function rather than when the class is first touched.
		/// </summary>
		private const string DllName = "ezPDFBookS20.dll";

		/// <summary>
		/// Const strings are inlined where they are read, so using them never runs the type
		/// initializer below, unlike calling any method here.
		/// </summary>
		public const string PageChangedEvent			= "PageChanged";
		public const string AnnotationAddedEvent		= "AnnotationAdded";
		public const string AnnotationDeletedEvent		= "AnnotationDeleted";
		public const string AnnotationChangedEvent		= "AnnotationChanged";
		public const string BookmarkAddedEvent			= "BookmarkAdded";
		public const string BookmarkDeletedEvent		= "BookmarkDeleted";
		public const string BookmarkChangedEvent		= "BookmarkChanged";
		public const string TextSelectedEvent			= "TextSelected";
		public const string CustomEventEvent			= "CustomEvent";

		// property names
		public const string ShowUIProperty				= "ShowUI";
		public const string ShowToolBarProperty			= "ShowToolBar";
		public const string ShowFindToolBarProperty		= "ShowFindToolBar";
		public const string ShowPanelProperty			= "ShowPanel";
		public const string ShowBookMarkProperty		= "ShowBookMark";
		public const string ShowPageThumbProperty		= "ShowPageThumb";
		public const string ShowSearchProperty			= "ShowSearch";
		public const string ShowContextMenuProperty		= "ShowContextMenu";
		public const string SaveUIStateProperty			= "SaveUIState";

		// page properties
		public const string PageFaceProperty			= "PageFace";
		public const string PageTurnProperty			= "PageTurn";
		public const string PageTurnDirProperty			= "PageTurnDir";

		public const string FileNameProperty			= "FileName";
		public const string PageProperty				= "Page";

		/// <summary>
		/// Command IDs for the nCmdID argument of EZPDF_PostMenuCommand and EZPDF_SendMenuCommand;
		/// they are fixed values of the native library and not contiguous, so none can be derived
		/// from another.
		/// </summary>
		public const int ID_HAND_TOOL					= 32842;			// 손모양 도구
		public const int ID_TEXTSELECT_TOOL				= 32840;			// 텍스트 선택 도구
		public const int ID_ZOOMIN_TOOL					= 32826;			// 돋보기(확대)
		public const int ID_ZOOMOUT_TOOL				= 32827;			// 돋보기(축소)

		public const int ID_ZOOM_IN 					= 32786;			// 확대
		public const int ID_ZOOM_OUT					= 32787;			// 축소
		public const int ID_MENUFIT						= 32779;			// 화면에 맞게
		public const int ID_MENU_FIT_WIDTH				= 32823;			// 화면 폭 맞춤
		public const int ID_MENU_FIT_HEIGHT				= 32851;			// 화면 높이 맞춤
		public const int ID_MENUITEM_25					= 32773;			// 25%
		public const int ID_MENUITEM_50					= 32774;			// 50%
		public const int ID_MENUITEM_100				= 32775;			// 100%
		public const int ID_MENUITEM_125				= 32776;			// 125%
		public const int ID_MENUITEM_150				= 32777;			// 150%
		public const int ID_MENUITEM_200				= 32778;			// 200%
		public const int ID_MENUITEM_400				= 32785;			// 400%

		public const int ID_BUTTONFIRST					= 32796;			// 첫 페이지
		public const int ID_BUTTONLEFT					= 32771;			// 이전 페이지
		public const int ID_BUTTONRIGHT					= 32772;			// 다음 페이지
		public const int ID_BUTTONLAST					= 32797;			// 마지막 페이지

		public const int ID_VIEW_BACKWARD				= 32831; 			// 이전 페이지 보기
		public const int ID_VIEW_FORWARD				= 32829; 			// 다음 페이지 보기
		public const int ID_VIEW_SINGLEPAGE				= 32803;			// 한 페이지씩 보기
		public const int ID_VIEW_DOUBLEPAGE				= 32804;			// 두 페이지씩 보기
		public const int ID_VIEW_SINGLEPAGE_CONTINUOUS	= 32859;			// 한 페이지씩 이어보기
		public const int ID_VIEW_DOUBLEPAGE_CONTINUOUS	= 32860;			// 두 페이지씩 이어보기
		public const int ID_VIEW_ROTATE_CW				= 32814;			// 시계방향으로 보기
		public const int ID_VIEW_ROTATE_CCW				= 32815;			// 반시계방향으로 보기

		public const int ID_VIEW_PAGETURN_AUTO			= 32839;			// 페이지 이넘
		public const int ID_VIEW_PAGETURN_HORZ			= 32837;			// 좌우 이넘
		public const int ID_VIEW_PAGETURN_VERT			= 32838;			// 위아래 이넘

		public const int ID_VIEW_FULLSCREEN				= 32800;			// 전체화면보기
		public const int ID_VIEW_PRINT					= 57607;			// 인쇄하기

		/// <summary>
		/// Returns the int handle that every other function takes as pEzPDF. SetLastError lets a
		/// caller read the native error code with Marshal.GetLastWin32Error right after a failed
		/// call.
		/// </summary>
		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern int EZPDF_Alloc(bool bInitGdiPlus);

		/// <summary>
		/// Void return, so no failure status comes back.
		/// </summary>
		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void EZPDF_Free(int pEzPDF);

		/// <summary>
		/// bool results and parameters marshal as 4-byte Win32 BOOL by default; hWndParent is a
		/// pointer-sized window handle, unlike the int instance handle.
		/// </summary>
		[DllImport(DllName, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool EZPDF_CreateW(int pEzPDF, IntPtr hWndParent, [Optional]string szProfileName, [Optional]string szConfigL, bool bShowUI);

		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr EZPDF_GetWindow(int pEzPDF);

		/// <summary>
		/// pMem is passed as a pointer to its first byte and nFileLen tells the native side how
		/// many bytes to read, so it must not exceed pMem.Length.
		/// </summary>
		[DllImport(DllName, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool EZPDF_OpenMemW(int pEzPDF, byte[] pMem, int nFileLen, [Optional]string szTitle, [Optional]int nMaxCacheSizeMB);

		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern int EZPDF_GetNumPages(int pEzPDF);

		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern int EZPDF_GetCurPage(int pEzPDF);

		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool EZPDF_SetCurPage(int pEzPDF, int pageno);

		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool EZPDF_Close(int pEzPDF);

		/// <summary>
		/// Native code calls back through this signature. The delegate instance handed to
		/// EZPDF_SetEventHandlerW must stay referenced from managed code for as long as native code
		/// may call it, or the garbage collector can reclaim it and leave the native side holding a
		/// dead function pointer.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public delegate bool EventHandlerW(int pPlugin, string szEvent, string szParams);

		[DllImport(DllName, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool EZPDF_SetEventHandlerW(int pEzPDF, EventHandlerW proc, int data);

		[DllImport(DllName, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool EZPDF_SetPropertyW(int pEzPDF, [MarshalAs(UnmanagedType.LPWStr)] string szName, [MarshalAs(UnmanagedType.LPWStr)] string szValue);

		/// <summary>
		/// With a string return type the marshaler copies the returned UTF-16 text and then frees
		/// the native buffer with CoTaskMemFree, unlike the IntPtr returns of
		/// EZPDF_GetContentsW_Internal, EZPDF_SearchTextW and EZPDF_GetSelectedTextW, which leave
		/// the buffer alone.
		/// </summary>
		[DllImport(DllName, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern string EZPDF_GetPropertyW(int pEzPDF, [MarshalAs(UnmanagedType.LPWStr)] string szName);

		/// <summary>
		/// No CharSet, so szName and szValue are marshaled as ANSI strings here, and the result is
		/// an int rather than the bool of EZPDF_SetPropertyW.
		/// </summary>
		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern int EZPDF_SetProperty(int pEzPDF, string szName, string szValue);

		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool EZPDF_ApplyProperty(int pEzPDF);

		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern int EZPDF_GetZoom(int pEzPDF);

		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool EZPDF_SetZoom(int pEzPDF, int nZoom);

		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern int EZPDF_ZoomIn(int pEzPDF);

		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern int EZPDF_ZoomOut(int pEzPDF);

		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern int EZPDF_GetFittingZoom(int pEzPDF, int pageno, int nFit);

		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr EZPDF_GetMemBitmap(int pEzPDF);

		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern int EZPDF_ShowContextMenu(int pEzPDF, bool bShow);

		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void EZPDF_CustomContextMenu(int pEzPDF, int type);

		/// <summary>
		/// pucData is a caller-allocated array; byte arrays are blittable, so the marshaler pins it
		/// and passes it directly, and bytes the native code writes land in the array.
		/// </summary>
		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern int EZPDF_MakeThumbnailBufJpeg(int pEzPDF, int nPageNo, int nSize, byte[] pucData);

		/// <summary>
		/// Both take one of the ID_ constants above.
		/// </summary>
		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool EZPDF_PostMenuCommand(int pEzPDF, int nCmdID);

		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool EZPDF_SendMenuCommand(int pEzPDF, int nCmdID);

		[DllImport(DllName, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr EZPDF_SearchTextW(int pEzPDF, [MarshalAs(UnmanagedType.LPWStr)] string szKeyword);

		[DllImport(DllName, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern int EZPDF_CountTextInPageW(int pEzPDF, int page, [MarshalAs(UnmanagedType.LPWStr)] string szKeyword);

		/// <summary>
		/// Omitting index passes -1, a value compiled into each call site.
		/// </summary>
		[DllImport(DllName, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool EZPDF_SelectTextInPageW(int pEzPDF, int page, [MarshalAs(UnmanagedType.LPWStr)] string szKeyword, int index = -1);

		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool EZPDF_ClearSelectedText(int pEzPDF);

		[DllImport(DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool EZPDF_SetBookmarkColorW(int pEzPDF, int index, [MarshalAs(UnmanagedType.LPWStr)] string color);

		/// <summary>
		/// Imported under a private name through EntryPoint so the public wrapper below can keep
		/// the native name; the IntPtr return keeps the marshaler from freeing the native buffer.
		/// </summary>
		[DllImport(DllName, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "EZPDF_GetContentsW")]
		private static extern IntPtr EZPDF_GetContentsW_Internal(int pEzPDF, [MarshalAs(UnmanagedType.LPWStr)] string szDelimiter);

		public static string EZPDF_GetContentsW(int pEzPDF, string szDelimiter)
		{
			// PtrToStringUni copies up to the first null character and returns null for a null
			// pointer, so callers get null when the native side returns no contents.
			return Marshal.PtrToStringUni(EZPDF_GetContentsW_Internal(pEzPDF, szDelimiter));
		}

		[DllImport(DllName, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool EZPDF_AddBookmarkExW(int pEzPDF, int page, [MarshalAs(UnmanagedType.LPWStr)] string szTitle, [MarshalAs(UnmanagedType.LPWStr)] string szColor);

		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern int EZPDF_CountBookmark(int pEzPDF);

		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern int EZPDF_GetBookmarkPage(int pEzPDF, int index);

		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool EZPDF_DeleteBookmarkEx(int pEzPDF, int index);

		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr EZPDF_GetSelectedTextW(int pEzPDF);

		/// <summary>
		/// The W form marshals both strings as UTF-16; the plain form below has no CharSet and
		/// sends ANSI.
		/// </summary>
		[DllImport(DllName, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern int EZPDF_SetSecDataW(int pEzPDF, string szKey, string szData);

		[DllImport(DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern int EZPDF_SetSecData(int pEzPDF, string szKey, string szData);

		/// <summary>
		/// Runs before the first call to any method of this class. It throws unless IntPtr.Size is
		/// 4, where the int handle parameters match pointer size; after that the type stays
		/// unusable for the rest of the application domain, with each later use raising
		/// TypeInitializationException.
		/// </summary>
		static EZPDFBookS20()
		{
			if (IntPtr.Size != 4)
				throw Error.InvalidProgram();
		}
	}
}
