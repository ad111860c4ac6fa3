/*
 * Serves as the main window's view model: it keeps which of three pages is shown and exposes
 * commands that the Execute and CanExecute attributes tie to the name constants. The CurrentPage
 * setter enforces sign-in rules. A page that needs authentication falls back to the authentication
 * page when nobody is signed in, and the authentication page gives way to the bookshelf once
 * someone is. A PropertyChanged handler on the service manager reapplies these rules when the user
 * signs in or out. Window options are stored in a UserInfoState from the global object manager
 * when one exists, or in local fields otherwise. FullScreen and RestoreWindowState switch the
 * window, grid margin and bookstand page flag in opposite directions.
 */
using System;
using System.Reflection;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Forms = System.Windows.Forms;
using Allavik.ELibrary.Models.Service;
using Allavik.ELibrary.ViewModels.Authentication;
using Allavik.ELibrary.ViewModels.Bookshelf;
using Allavik.ELibrary.ViewModels.Bookstand;
using Allavik.Pattern.Mvvm;
using Allavik.Pattern.Mvvm.ApplicationServices;
using Allavik.Pattern.Mvvm.Popup;

namespace Allavik.ELibrary.ViewModels {
	public class MainWindowModel : ViewModel {
		public const string LogoutCommandName = "Logout";
		public const string NavigateToBookshelfCommandName = "NavigateToBookshelf";
		public const string NavigateToBookstandCommandName = "NavigateToBookstand";
		public const string ShowMemoBoxCommandName = "ShowMemoBox";
		public const string ApplyTopmostWindowCommandName = "ApplyTopmostWindow";
		public const string CloseToTrayCommandName = "CloseToTray";
		public const string CloseToExitCommandName = "CloseToExit";
		public const string GetUserContentsCommandName = "GetUserContents";
		public const string FullScreenCommandName = "FullScreen";
		public const string ShowHelpCommandName = "ShowHelp";

		IServiceManager serviceAgency;
		AuthenticationPageModel authenticationPage;
		BookshelfPageModel bookshelfPage;
		BookstandPageModel bookstandPage;
		PageModel currentPage;
		UserInfoState userInfoState;
		bool isWindowTopmost;
		/// <summary>
		/// Set only while the IsCloseToTray or IsCloseToExit setter runs; both close commands
		/// return when it is true, so a command that fires during a setter's change notification
		/// does not flip the other option back.
		/// </summary>
		bool eventLoopLock;
		bool closeToTray;
		/// <summary>
		/// With no UserInfoState, the defaults are close-to-exit on and close-to-tray off.
		/// </summary>
		bool closeToExit = true;
		WindowState windowStateBeforeFullScreen;
		Forms.Form helpParent;


		/// <summary>
		/// Raised by ShowMemoBox with a title built from the current service name.
		/// </summary>
		InteractionRequest<PopupNotification> _RequestMemoBoxPopup = new InteractionRequest<PopupNotification>();

		public MainWindowModel () {
			serviceAgency = ApplicationServiceManager.Get<IServiceManager> ();
			// A missing service manager is tolerated only in design mode, where serviceAgency
			// stays null.
			if ( serviceAgency == null ) {
				if ( !IsInDesignMode ) {
					throw Error.InvalidOperation ();
				}
			}
			else {
				serviceAgency.PropertyChanged += ( s, e ) => {
					// An empty property name means all properties changed, so that case is treated
					// like a CurrentUser change.
					if ( String.IsNullOrEmpty ( e.PropertyName ) || e.PropertyName == "CurrentUser" ) {
						// currentPage is assigned only after this subscription, so an early event
						// skips the page rules but still notifies CurrentUser.
						if ( currentPage != null ) {
							if ( serviceAgency.CurrentUser == null && currentPage.NeedsAuthentication ) {
								// Sign-out while a protected page is shown: return to the
								// authentication page.
								CurrentPage = authenticationPage;
							}

							// Sign-in while the authentication page is shown: move on to the
							// bookshelf.
							if ( serviceAgency.CurrentUser != null && currentPage is AuthenticationPageModel ) {
								CurrentPage = bookshelfPage;
							}
						}

						OnPropertyChanged ( () => CurrentUser );
					}
				};
			}

			authenticationPage = new AuthenticationPageModel ( this );
			bookshelfPage = new BookshelfPageModel ( this );
			bookstandPage = new BookstandPageModel ( this );

			// Assigned to the field, not the property, so construction raises no change
			// notification and skips the sign-in redirect.
			currentPage = authenticationPage;

			var globalService = ApplicationServiceManager.Get<IApplicationGlobalObjectManager> ();
			if ( globalService != null ) {
				// Without the global object manager, userInfoState stays null and the option
				// properties use the local fields.
				userInfoState = globalService.Get<UserInfoState> ();
			}
		}

		public AuthenticationPageModel AuthenticationPage { get { return authenticationPage; } }
		public BookshelfPageModel BookshelfPage { get { return bookshelfPage; } }
		public BookstandPageModel BookstandPage { get { return bookstandPage; } }

		public PageModel CurrentPage {
			get { return currentPage; }
			set {
				// Only the pages built with this model as their Window are accepted.
				if ( value.Window != this ) {
					throw Error.InvalidOperation ();
				}

				// Example: with no user, setting BookstandPage becomes authenticationPage; if that
				// is already current, the setter returns without notifying.
				if ( value.NeedsAuthentication && ( serviceAgency.CurrentUser == null ) ) {
					value = authenticationPage;
				}

				// With a user signed in, asking for the authentication page lands on the bookshelf
				// instead.
				if ( ( value is AuthenticationPageModel ) && ( serviceAgency.CurrentUser != null ) ) {
					value = bookshelfPage;
				}

				if ( currentPage == value ) {
					return;
				}

				currentPage = value;
				OnPropertyChanged ( () => CurrentPage );
			}
		}

		public IIdentity CurrentUser => serviceAgency?.CurrentUser;

		public bool IsWindowTopmost {
			get { return userInfoState != null ? userInfoState.IsWindowTopmost : isWindowTopmost; }
			set {
				if ( userInfoState != null ) {
					userInfoState.IsWindowTopmost = value;
				}
				else {
					isWindowTopmost = value;
				}

				// Raised even when the value did not change.
				OnPropertyChanged ( () => IsWindowTopmost );
			}
		}

		public bool IsCloseToTray {
			get { return userInfoState != null ? userInfoState.IsCloseToTray : closeToTray; }
			set {
				// The lock spans the change notification so the close commands ignore anything it
				// triggers.
				eventLoopLock = true;
				if ( userInfoState != null ) {
					userInfoState.IsCloseToTray = value;
				}
				else {
					closeToTray = value;
				}

				OnPropertyChanged ( () => IsCloseToTray );
				eventLoopLock = false;
			}
		}

		public bool IsCloseToExit {
			get { return userInfoState != null ? userInfoState.IsCloseToExit : closeToExit; }
			set {
				eventLoopLock = true;
				if ( userInfoState != null ) {
					userInfoState.IsCloseToExit = value;
				}
				else {
					closeToExit = value;
				}

				OnPropertyChanged ( () => IsCloseToExit );
				eventLoopLock = false;
			}
		}

		public InteractionRequest<PopupNotification> RequestMemoBoxPopup {
			get { return _RequestMemoBoxPopup; }
			set { _RequestMemoBoxPopup = value; }
		}

		[CanExecute ( CommandName = MainWindowModel.LogoutCommandName )]
		bool CanLogout ( object parameter, CommandQueryContext context ) {
			return IsInDesignMode || CurrentUser != null;
		}

		[Execute ( CommandName = MainWindowModel.LogoutCommandName, AsyncMode = AsyncMode.Sync )]
		void ExecuteLogout ( object parameter, CommandContext context ) {
			if ( IsInDesignMode ) {
				return;
			}

			// A yes/no confirmation that names the current library service.
			var message = String.Format ( "로그아웃 하시겠습니까?\r\n로그아웃 시, {0} 도서관의 eBook 목록이 모두 닫힙니다.", serviceAgency.GetCurrentServiceName () );

			IMessageBox msgbox = ApplicationServiceManager.Get<IMessageBox> ();

			var result = msgbox.Show ( this, message, "전자도서관", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes );

			if ( result != MessageBoxResult.Yes ) {
				return;
			}
			else {
				// Notified before Logout, so listeners react while the user is still signed in.
				OnPropertyChanged ( "CheckOnceReturn" );
				serviceAgency.Logout ();

				// Needed when the current page does not require authentication, because the
				// CurrentUser handler leaves such a page in place.
				CurrentPage = AuthenticationPage;
			}
		}

		public ICommand Logout { get; set; }

		public object CheckOnceReturn { get; set; }

		[CanExecute ( CommandName = MainWindowModel.NavigateToBookshelfCommandName )]
		bool CanNavigateToBookshelf ( object parameter, CommandQueryContext context ) {
			// Disabled when the page is unavailable or already shown.
			return BookshelfPage.IsAvailable && ( CurrentPage != BookshelfPage );
		}

		[Execute ( CommandName = MainWindowModel.NavigateToBookshelfCommandName )]
		void ExecuteNavigateToBookshelf ( object parameter, CommandContext context ) {
			CurrentPage = BookshelfPage;
		}

		public ICommand NavigateToBookshelf { get; set; }

		[CanExecute ( CommandName = MainWindowModel.NavigateToBookstandCommandName )]
		bool CanNavigateToBookstand ( object parameter, CommandQueryContext context ) {
			return BookstandPage.IsAvailable && ( CurrentPage != BookstandPage );
		}

		[Execute ( CommandName = MainWindowModel.NavigateToBookstandCommandName )]
		void ExecuteNavigateToBookstand ( object parameter, CommandContext context ) {
			CurrentPage = BookstandPage;
		}

		public ICommand NavigateToBookstand { get; set; }

		[CanExecute ( CommandName = MainWindowModel.ShowMemoBoxCommandName )]
		bool CanShowMemoBox ( object parameter, CommandQueryContext context ) {
			return IsInDesignMode || CurrentUser != null;
		}

		[Execute ( CommandName = MainWindowModel.ShowMemoBoxCommandName )]
		void ExecuteShowMemoBox ( object parameter, CommandContext context ) {
			if ( IsInDesignMode ) {
				return;
			}

			string title = String.Format ( "{0} 쪽지함", serviceAgency.GetCurrentServiceName () );
			_RequestMemoBoxPopup.Raise ( new PopupNotification { Title = title } );
		}

		public ICommand ShowMemoBox { get; set; }

		[CanExecute ( CommandName = MainWindowModel.ApplyTopmostWindowCommandName )]
		bool CanApplyTopmostWindow ( object parameter, CommandQueryContext context ) {
			return true;
		}

		[Execute ( CommandName = MainWindowModel.ApplyTopmostWindowCommandName, AsyncMode = AsyncMode.Sync )]
		void ExecuteApplyTopmostWindow ( object parameter, CommandContext context ) {
			// A null or non-bool parameter is ignored.
			var isChecked = parameter as bool?;
			if ( isChecked == null ) {
				return;
			}

			IsWindowTopmost = isChecked.Value;
		}

		public ICommand ApplyTopmostWindow { get; set; }

		[CanExecute ( CommandName = MainWindowModel.CloseToTrayCommandName )]
		bool CanCloseToTray ( object parameter, CommandQueryContext context ) {
			return true;
		}

		[Execute ( CommandName = MainWindowModel.CloseToTrayCommandName, AsyncMode = AsyncMode.Async )]
		void ExecuteCloseToTray ( object parameter, CommandContext context ) {
			var isChecked = parameter as bool?;
			if ( ( isChecked == null ) || ( eventLoopLock ) ) {
				return;
			}

			// The two close options are kept opposite: checking CloseToTray (true) sets
			// IsCloseToExit to false.
			IsCloseToExit = !isChecked.Value;
		}

		public ICommand CloseToTray { get; set; }

		[CanExecute ( CommandName = MainWindowModel.CloseToExitCommandName )]
		bool CanCloseToExit ( object parameter, CommandQueryContext context ) {
			return true;
		}

		[Execute ( CommandName = MainWindowModel.CloseToExitCommandName, AsyncMode = AsyncMode.Async )]
		void ExecuteCloseToExit ( object parameter, CommandContext context ) {
			var isChecked = parameter as bool?;
			if ( ( isChecked == null ) || ( eventLoopLock ) ) {
				return;
			}

			// Mirror of CloseToTray: checking CloseToExit (true) sets IsCloseToTray to false.
			IsCloseToTray = !isChecked.Value;
		}

		public ICommand CloseToExit { get; set; }

		[CanExecute ( CommandName = MainWindowModel.GetUserContentsCommandName )]
		bool CanGetUserContents ( object parameter, CommandQueryContext context ) {
			return IsInDesignMode || CurrentUser != null;
		}

		[Execute ( CommandName = MainWindowModel.GetUserContentsCommandName )]
		void ExecuteGetUserContents ( object parameter, CommandContext context ) {
			if ( IsInDesignMode ) {
				return;
			}

			IMessageBox msgbox = ApplicationServiceManager.Get<IMessageBox> ();
			var result = msgbox.Show ( this, "대출목록을 가져오시겠습니까?\r\n( 현재 로그인된 도서관 대출목록)", "전자도서관", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes );
			if ( result != MessageBoxResult.Yes ) {
				return;
			}

			// Runs only after the user confirms the yes/no prompt.
			serviceAgency.RefreshContentRentals ();
		}

		public ICommand GetUserContents { get; set; }

		/// <summary>
		/// Lists the properties whose changes also require re-reading this one.
		/// </summary>
		[PropertyDependsOn ( "CurrentUser", "IsFullScreen" )]
		public Visibility MediaPlayerVisibility {
			get {
				if ( !IsInDesignMode ) {
					// Outside design mode, the player is shown only when IsFullScreen is true and
					// a user is signed in.
					if ( ( IsFullScreen == false ) || ( CurrentUser == null ) ) {
						return Visibility.Collapsed;
					}
				}
				return Visibility.Visible;
			}
		}

		/// <summary>
		/// IsFullScreen is true in the normal window. The FullScreen command sets it to false, and
		/// RestoreWindowState sets it back.
		/// </summary>
		bool isFullScreen = true;
		public bool IsFullScreen {
			get { return isFullScreen; }
			set {
				// Assigning the same value raises no notification.
				if ( isFullScreen == value ) {
					return;
				}
				isFullScreen = value;

				OnPropertyChanged ( () => IsFullScreen );
			}
		}

		public void RestoreWindowState () {
			// Acts only while full screen is active, which is when isFullScreen is false.
			if ( isFullScreen == false ) {
				var window = Application.Current.MainWindow;
				// Puts back the 30-unit top margin that ExecuteFullScreen removed.
				this.MainGridMargin = new Thickness ( 0, 30, 0, 0 );

				window.WindowState = windowStateBeforeFullScreen;
				// The page object comes from the main window's resources and is late-bound, so the
				// IsePubFullScreen member is resolved only at run time.
				dynamic page = window.Resources [ "BookstandPage" ];
				page.IsePubFullScreen = true;
				IsFullScreen = true;
			}
		}

		/// <summary>
		/// The top margin is 30 in the normal window and 0 in full screen.
		/// </summary>
		Thickness mainGridMargin = new Thickness ( 0, 30, 0, 0 );
		public Thickness MainGridMargin {
			get { return this.mainGridMargin; }
			set {
				if ( this.mainGridMargin == value ) {
					return;
				}
				this.mainGridMargin = value;
				OnPropertyChanged ( () => this.MainGridMargin );
			}
		}

		[Execute ( CommandName = FullScreenCommandName )]
		void ExecuteFullScreen ( object parameter, CommandContext context ) {
			this.DispatchIfNeed ( delegate {
				// Every step here is undone by RestoreWindowState: IsFullScreen, the margin, the
				// page flag and the window state.
				IsFullScreen = false;
				var window = Application.Current.MainWindow;
				MainGridMargin = new Thickness ( 0, 0, 0, 0 );
				dynamic page = window.Resources [ "BookstandPage" ];
				page.IsePubFullScreen = false;
				// The window state from before maximizing is saved so RestoreWindowState can
				// restore it.
				windowStateBeforeFullScreen = window.WindowState;
				window.WindowState = WindowState.Maximized;
			} );
		}

		public ICommand FullScreen { get; set; }

		[Execute ( CommandName = ShowHelpCommandName )]
		void ExecuteShowHelp ( object parameter, CommandContext context ) {
			// The help file is looked up in the entry assembly's directory.
			var fileBaseDir = Path.GetDirectoryName ( Assembly.GetEntryAssembly ().Location );
			var path = Path.Combine ( fileBaseDir, "eLibraryB2B.chm" );
			// A single hidden Form is created on first use and then reused as the help window's
			// owner.
			if ( helpParent == null )
				helpParent = new Forms.Form ();
			Forms.Help.ShowHelp ( helpParent, path );
		}

		public ICommand ShowHelp { get; set; }
	}
}
