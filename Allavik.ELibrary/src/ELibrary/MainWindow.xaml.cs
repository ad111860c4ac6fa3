namespace Allavik.ELibrary
{
	using System;
	using System.ComponentModel;
	using System.Linq;
	using System.Reflection;
	using System.Windows;
	using System.Windows.Input;
	using System.Windows.Navigation;
	using Allavik.ELibrary.Models.Components;
	using Allavik.ELibrary.Models.Service;
	using Allavik.ELibrary.ViewModels;
	using Allavik.ELibrary.Views;
	using Allavik.ELibrary.Views.ElibraryInfomation;
	using Allavik.ELibrary.Views.Media;
	using Allavik.ELibrary.Views.Resources;
	using Allavik.ELibrary.Views.Transfer;
	using Allavik.Pattern.Mvvm;
	using Allavik.Pattern.Mvvm.ApplicationServices;
	using Allavik.Windows;
	using Forms = System.Windows.Forms;

	/// <summary>
	/// The main window: shows the page of <see cref="MainWindowModel.CurrentPage"/>, presents opened
	/// media and starts transfers to the reader.
	/// </summary>
	public partial class MainWindow : BorderlessWindow, IMediaPresenter, IContentTransfer
	{
		private const string AuthenticationPageKey = "AuthenticationPage";
		private const string BookshelfPageKey = "BookshelfPage";
		private const string BookstandPageKey = "BookstandPage";

		private readonly MainWindowModel model;
		private VisualMediaPlayer mediaPlayer;
		private Forms.NotifyIcon notifyIcon;
		private bool isExiting;

		public MainWindow()
		{
			// The pages and their models read this model from Application.MainWindow (this window,
			// since the base constructor), so it is set before InitializeComponent.
			this.model = new MainWindowModel();
			this.DataContext = this.model;

			InitializeComponent();

			((FrameworkElement)this.Resources[AuthenticationPageKey]).DataContext = this.model.AuthenticationPage;
			((FrameworkElement)this.Resources[BookshelfPageKey]).DataContext = this.model.BookshelfPage;
			((FrameworkElement)this.Resources[BookstandPageKey]).DataContext = this.model.BookstandPage;

			this.model.PropertyChanged += this.OnModelPropertyChanged;
			this.PageFrame.Navigated += this.OnPageFrameNavigated;
			this.FullScreenWindow += this.OnFullScreenWindow;
			this.IsVisibleChanged += this.OnIsVisibleChanged;

			this.ShowCurrentPage();
		}

		#region IMediaPresenter

		/// <summary>
		/// Opens the media (download, DRM) on the calling thread and shows it: a book on the
		/// bookstand page, audio, video and Flash in the media player window. A null source
		/// (cancelled, signed out, failed download) shows nothing. Exceptions reach the caller.
		/// </summary>
		public void Present(IContentRental rental, IMedia media, IProgressMonitor progress)
		{
			MediaSource source;

			if (media is IPdfBook)
			{
				source = PdfDocumentSource.Create(rental, media, progress);
			}
			else if (media is IEpubBook)
			{
				source = EpubDocumentSource.Create(rental, media, progress);
			}
			else if (media is IFlash)
			{
				source = FlashMediaSource.Create(rental, media, progress);
			}
			else if (media is IPlayable)
			{
				source = WindowsMediaSource.Create(rental, media, progress);
			}
			else
			{
				throw Error.NotSupported();
			}

			if (source == null)
			{
				return;
			}

			this.DispatchIfNeed(() => this.ShowMediaSource(source));

			// The bookshelf's read and unread filters follow these marks.
			var serviceManager = ApplicationServiceManager.Get<IServiceManager>();

			if (serviceManager != null)
			{
				serviceManager.MarkContentAsUsed(rental.Content);
			}
		}

		private void ShowMediaSource(MediaSource source)
		{
			if (source is WindowsMediaSource || source is FlashMediaSource)
			{
				this.GetVisualMediaPlayer().Play(source);
			}
			else
			{
				this.model.BookstandPage.DocumentSource = source;
				this.model.CurrentPage = this.model.BookstandPage;
			}
		}

		#endregion

		#region IContentTransfer

		/// <summary>
		/// Opens the transfer window for the books among the contents; only PDF and ePub books go
		/// to the reader.
		/// </summary>
		public void Transfer(params ContentEntry[] contents)
		{
			var transferable = contents != null && contents.Any(c => c.Rental.Content.Media.Any(m => m is IPdfBook || m is IEpubBook));

			if (!transferable)
			{
				var messageBox = ApplicationServiceManager.Get<IMessageBox>();

				messageBox.Show(Strings.TransferWindow_CanTransferOnlyPdfBooks, Strings.MessageBox_DefaultCaption, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
				return;
			}

			var transferPage = new TransferPage(contents) { Owner = this };

			transferPage.ShowDialog();
		}

		#endregion

		/// <summary>
		/// The media player window, created hidden at the first call.
		/// </summary>
		public VisualMediaPlayer GetVisualMediaPlayer()
		{
			if (this.mediaPlayer == null)
			{
				this.mediaPlayer = new VisualMediaPlayer() { Owner = this };
			}

			return this.mediaPlayer;
		}

		#region Pages

		private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Sign-in changes arrive from worker threads as well.
			if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "CurrentPage" || e.PropertyName == "CurrentUser")
			{
				if (this.CheckAccess())
				{
					this.OnCurrentStateChanged();
				}
				else
				{
					this.Dispatcher.BeginInvoke(new Action(this.OnCurrentStateChanged));
				}
			}
		}

		private void OnCurrentStateChanged()
		{
			// Signing out closes the open book and the player, as the logout prompt says.
			if (this.model.CurrentUser == null)
			{
				this.model.BookstandPage.DocumentSource = null;

				if (this.mediaPlayer != null)
				{
					this.mediaPlayer.CloseMedia();
					this.mediaPlayer.Hide();
				}
			}

			this.ShowCurrentPage();
		}

		private void ShowCurrentPage()
		{
			var page = this.model.CurrentPage;
			string key;

			if (page == this.model.BookstandPage)
			{
				key = BookstandPageKey;
			}
			else if (page == this.model.BookshelfPage)
			{
				key = BookshelfPageKey;
			}
			else
			{
				key = AuthenticationPageKey;
			}

			var content = this.Resources[key];

			if (this.PageFrame.Content != content)
			{
				this.PageFrame.Content = content;
			}
		}

		/// <summary>
		/// The model decides the page, so the frame keeps no history to go back to.
		/// </summary>
		private void OnPageFrameNavigated(object sender, NavigationEventArgs e)
		{
			while (this.PageFrame.CanGoBack)
			{
				this.PageFrame.RemoveBackEntry();
			}
		}

		#endregion

		#region Window options

		private void OnFullScreenWindow(object sender, EventArgs e)
		{
			this.model.Execute(MainWindowModel.FullScreenCommandName);
		}

		/// <summary>
		/// Esc that no page has handled ends the full screen on every page.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			if (!e.Handled && e.Key == Key.Escape && !this.model.IsFullScreen)
			{
				this.model.RestoreWindowState();
				e.Handled = true;
			}
		}

		private void OnInformationClick(object sender, RoutedEventArgs e)
		{
			var window = new ElibraryInfomationWindow() { Owner = this };

			window.ShowDialog();
		}

		/// <summary>
		/// With close to tray the window is hidden and the tray icon shown; otherwise it closes and
		/// the program ends (ShutdownMode OnMainWindowClose).
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			if (!e.Cancel && !this.isExiting && this.model.IsCloseToTray)
			{
				e.Cancel = true;
				this.Hide();
				this.ShowNotifyIcon();
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			if (this.notifyIcon != null)
			{
				this.notifyIcon.Visible = false;
				this.notifyIcon.Dispose();
				this.notifyIcon = null;
			}

			// Closing the book saves its bookmarks, as signing out does.
			this.model.BookstandPage.DocumentSource = null;

			base.OnClosed(e);
		}

		private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (this.IsVisible && this.notifyIcon != null)
			{
				this.notifyIcon.Visible = false;
			}
		}

		private void ShowNotifyIcon()
		{
			if (this.notifyIcon == null)
			{
				var menu = new Forms.ContextMenuStrip();

				menu.Items.Add("열기", null, (s, e) => this.Reopen());
				menu.Items.Add("종료", null, (s, e) => this.Exit());

				this.notifyIcon = new Forms.NotifyIcon()
				{
					Icon = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location),
					Text = Strings.MainWindow_TitleText,
					ContextMenuStrip = menu,
				};
				this.notifyIcon.DoubleClick += (s, e) => this.Reopen();
			}

			this.notifyIcon.Visible = true;
		}

		private void Reopen()
		{
			this.Show();

			if (this.WindowState == WindowState.Minimized)
			{
				this.WindowState = WindowState.Normal;
			}

			this.Activate();
		}

		private void Exit()
		{
			this.isExiting = true;
			this.Close();
		}

		#endregion
	}
}
