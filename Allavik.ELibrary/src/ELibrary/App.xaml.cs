/*
 * Runs the application's startup and shutdown sequence. OnStartup claims a named mutex so that
 * only one instance goes on, and it checks the installed prerequisites. It then registers the
 * application services, loads or creates the saved user, content and cover-image state, shows the
 * main window and tries to log in. Login data comes either from a ticket file beside the
 * executable, which is read once and then deleted, or from the stored authentication state. A
 * thread message with a fixed id later refreshes the services, brings the window forward and logs
 * in again from a new ticket, and OnExit writes the global state back to the repository.
 */
#pragma warning disable 0108, 0114

namespace Allavik.ELibrary
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Security.AccessControl;
	using System.Security.Policy;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Interop;
	using System.Windows.Markup;
	using System.Windows.Threading;
	using System.Xml;
	using System.Xml.Serialization;
	using Allavik;
	using Allavik.ELibrary.Models.Components;
	using Allavik.ELibrary.Models.Service;
	using Allavik.ELibrary.Views;
	using Allavik.ELibrary.Views.OmittedInstallation;
	using Allavik.ELibrary.ViewModels;
	using Allavik.ELibrary.ViewModels.Authentication;
	using Allavik.Pattern.Mvvm;
	using Allavik.Pattern.Mvvm.ApplicationServices;
	using Allavik.Windows.Interop;
	using Microsoft.CSharp.RuntimeBinder;

	/// <summary>
	/// AllaVik ELibrary 응용 프로그램
	/// </summary>
	[Guid("88765D99-9AED-46F7-8BF4-FBA60D1FF118")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "애플리케이션의 진입점을 구현 하기 위갇여.")]
	public partial class App : Application, IWindowMessage
	{
		#region 인터페이스: IWindowMessage

		/// <summary>
		/// Subscriptions go to the private WindowMessage event, which ShowMainWindow raises for
		/// each message from its listener, so handlers added through the IWindowMessage service
		/// receive the main window's messages.
		/// </summary>
		event EventHandler<MessageEventArgs> IWindowMessage.Message
		{
			add { this.WindowMessage += value; }
			remove { this.WindowMessage -= value; }
		}

		#endregion

		#region 필드

		private const string AppGuid = "88765D99-9AED-46F7-8BF4-FBA60D1FF118";
		private static readonly TraceSource TraceSource = new TraceSource("Application");
		/// <summary>
		/// Static, so the mutex and any ownership taken by WaitOne stay with the process for its
		/// whole life.
		/// </summary>
		private static Mutex mutex;
		/// <summary>
		/// Set from the first command-line argument; it stays null when the program starts with no
		/// arguments.
		/// </summary>
		private static string clientHash = null;
		private readonly ApplicationExceptionHandler exceptionHandler;
		private event EventHandler<MessageEventArgs> WindowMessage;

		#endregion

		#region 속성

		public static string ClientHash
		{
			get { return clientHash; }
		}

		#endregion

		#region 생성자

		public App()
		{
			// Both hooks are attached in the constructor, before OnStartup runs, so exceptions and
			// thread messages that arrive during startup are already handled.
			this.exceptionHandler = new ApplicationExceptionHandler();
			this.exceptionHandler.ApplicationException += this.OnException;

			ComponentDispatcher.ThreadFilterMessage += this.OnThreadFilterMessage;
		}

		#endregion

		protected override void OnStartup(StartupEventArgs e)
		{
			clientHash = e.Args.FirstOrDefault();

			try
			{
				// A failed check returns before any service is registered; the finally block below
				// still runs.
				if (!VerifySingleInstance())
				{
					this.Shutdown(0);
					return;
				}

				if (!VerifyPrerequisites())
				{
					this.Shutdown(0);
					return;
				}

				base.OnStartup(e);

				// Order matters: InitializeStates reads the state repository and global object
				// manager registered here, and TryLogin reads MainWindow.DataContext, so it must
				// follow ShowMainWindow.
				this.RegisterServices();

				this.InitializeStates();

				this.ShowMainWindow();

				this.TryLogin();
			}
			finally
			{
				// Runs whether startup completed, shut down early or threw.
				this.PostLoadOrShutdownMessage();
			}
		}

		private static bool VerifySingleInstance()
		{
			// 
			// 상주 프로세스에 의해 한번 만들어진 Mutex는
			// 다시 죽지 않는다. 이는 상주 프로세스의 의도와는 다르며,
			// 그로 인해 실행파일을 삭제할 수 없다. 아래와 같이 
			// App.xaml.cs에 의해 Mutex 오브젝트를 닫아 주어, 
			// 응용프로그램의 수명과 Mutex 오브젝트의 수명을 일치 시켜
			// 준다.
			//       
			// Primary project -> App.xaml.cs -> class App { ...
			// 
			if (mutex == null)
			{
				// Created without initial ownership, so WaitOne below is what tries to take it,
				// and with a zero timeout it does not wait.
				mutex = new Mutex(false, AppGuid);
			}

			// True only when no other process holds the mutex of this name, so a second instance
			// gets false at once.
			return mutex.WaitOne(0, false);
		}

		private static bool VerifyPrerequisites()
		{
			var window = new OmittedInstallationWindow();
			{
				try
				{
					// When the check fails, the omitted-installation window is shown and false
					// makes OnStartup shut down.
					if (window.CheckOmittedInstallation())
					{
						// The hidden check window is closed so it leaves the window list; it stops
						// being the MainWindow first, since closing the MainWindow ends the application.
						Current.MainWindow = null;
						window.Close();
						return true;	// [OK] 초기 구동에 필요한 요소가 충족된 상태
					}

					window.ShowOmittedInstallation();

					return false;
				}
				finally
				{
					// Being the first window created, the check window becomes MainWindow; on the
					// failing path it is still open, so it is cleared here and the later main
					// window can take its place.
					if (Current.MainWindow == window)
					{
						Current.MainWindow = null;		// Passing null to re-calculate MainWindow;
					}
				}
			}
		}

		private static void RegisterService<T>(T service)
			where T : class, IApplicationService
		{
			// Callers name T explicitly, so each service is registered under its interface type,
			// which is the key that Get<T> looks up.
			ApplicationServiceManager.Register<T>(service);
		}

		private void RegisterServices()
		{
			RegisterService<IServiceManager>(new ServiceManager());
			RegisterService<IStorageManager>(new ApplicationDataStorageManager());
			RegisterService<IApplicationGlobalObjectManager>(new ApplicationGlobalObjectManager());
			RegisterService<IStateRepository>(new StateRepository());
			RegisterService<IBusyIndicator>((IBusyIndicator)this.Resources["BusyIndicator"]);			// xaml을 통한 객체화 후 전달.
			RegisterService<IMessageBox>(new ELibraryMessageBox());										// MessageProxy 추상화 인터페이스 지정.
			// Registers the App itself, so IWindowMessage subscribers attach through the explicit
			// event above.
			RegisterService<IWindowMessage>(this);
			RegisterService<IDeviceManager>(new DeviceManager());
		}

		private void InitializeStates()
		{
			var stateRepository = ApplicationServiceManager.Get<IStateRepository>();

			// With no repository, nothing is loaded and no global objects are set.
			if (stateRepository != null)
			{
				UserInfoState userInfoState;
				UsedContentInfo usedContentInfoState;

				// 사용자 정보
				{
					string[] path = { "App", "UserInfo" };
					// Each state is read from a two-part path; when it is missing, a default is
					// created and stored right away, here with no tray close, no topmost window
					// and close exiting the application.
					userInfoState = stateRepository.Get<UserInfoState>(path);

					if (userInfoState == null)
					{
						userInfoState = new UserInfoState();
						userInfoState.IsCloseToTray = false;
						userInfoState.IsWindowTopmost = false;
						userInfoState.IsCloseToExit = true;
						stateRepository.Set<UserInfoState>(userInfoState, path);
					}
				}

				// 구매 콘텐츠 정보
				{
					string[] path = { "App", "UsedContentInfo" };
					usedContentInfoState = stateRepository.Get<UsedContentInfo>(path);

					if (usedContentInfoState == null)
					{
						usedContentInfoState = new UsedContentInfo();
						stateRepository.Set<UsedContentInfo>(usedContentInfoState, path);
					}
				}

				// 표지 이미지 
				{
					// The key spelling "CorverImageInfo" must stay the same as in OnExit, or saved
					// cover data is written and read under different keys.
					string[] path = { "App", "CorverImageInfo" };
					var coverImageInfoState = stateRepository.Get<CoverImageInfo>(path);

					if (coverImageInfoState == null)
					{
						coverImageInfoState = new CoverImageInfo();
						stateRepository.Set<CoverImageInfo>(coverImageInfoState, path);
					}

					// 전역변수로 등록.
					var agom = ApplicationServiceManager.Get<IApplicationGlobalObjectManager>();

					if (agom != null)
					{
						// These three objects are the ones OnExit saves back under the same paths.
						agom.Set(userInfoState);
						agom.Set(usedContentInfoState);
						agom.Set(coverImageInfoState);
					}
				}

			}
		}

		private void ShowMainWindow()
		{
			var window = new MainWindow();

			// The window is registered as presenter and transfer service before it is shown, so
			// the startup content in a login can find IMediaPresenter.
			RegisterService<IMediaPresenter>(window);
			RegisterService<IContentTransfer>(window);

			window.Show();

			// Each message the listener reports is passed to WindowMessage subscribers; with none,
			// it is dropped.
			var messageListener = new MessageListener(window);
			{
				messageListener.Message += (s, e) =>
				{
					if (this.WindowMessage != null)
					{
						this.WindowMessage(s, e);
					}
				};
			}
		}

		private void TryLogin()
		{
			var serviceManager = ApplicationServiceManager.Get<IServiceManager>();
			// The cast requires the main window's DataContext to be a MainWindowModel.
			var mainWindowModel = (MainWindowModel)MainWindow.DataContext;

			{
				// A ticket file takes precedence; only without one is the stored state used to
				// prefill the login page.
				var authenticationTokenSource = ReadAuthenticationTokenSource();

				// 전체 로그인 정보가 null일 경우 기존 쿠키값을 읽은 후 서비스를 지정한다.
				// 보호 서비스에서 실행 된 후 로그인 창에 사용자 정보가 채워지 않는다.
				if (authenticationTokenSource == null)
				{
					var state = AuthenticationState.Get();

					if (state != null && state.ServiceId != null)
					{
						// If the remembered service id no longer matches any service, nothing is
						// prefilled.
						var selectedService = serviceManager.Services.FirstOrDefault(s => s.ServiceId == state.ServiceId);

						if (selectedService != null)
						{
							mainWindowModel.AuthenticationPage.SelectedService = selectedService;

							if (state.UserName != null)
							{
								mainWindowModel.AuthenticationPage.UserName = state.UserName;
								mainWindowModel.AuthenticationPage.RememberMyName = true;
							}

							if (state.AuthenticationToken != null)
							{
								mainWindowModel.AuthenticationPage.RememberMe = true;

								// Passes false because this token came from the remembered state
								// itself.
								TryLoginWithAuthenticationTokenSource(mainWindowModel
									, new AuthenticationTokenSource()
									{
										ServiceId = selectedService.ServiceId,
										AuthenticationToken = state.AuthenticationToken,
									}
									, false);
							}
						}
					}
				}
				else
				{
					// Passes true, so a ticket for a different user clears the remembered account.
					TryLoginWithAuthenticationTokenSource(mainWindowModel, authenticationTokenSource, true);
				}
			}
		}

		private void PostLoadOrShutdownMessage()
		{
			// Posts the same fixed message id with zero parameters to the main window of every
			// running process with this name; with none running, nothing is sent, and PostMessage
			// does not wait for a reply.
			var starters = Process.GetProcessesByName("TeldaNoStarter");

			foreach (var starter in starters)
			{
				User32.PostMessage(
					starter.MainWindowHandle,		// hWnd
					4776,
					IntPtr.Zero,
					IntPtr.Zero);
			}
		}

		private void OnThreadFilterMessage(ref System.Windows.Interop.MSG msg, ref bool handled)
		{
			// Only this message id is acted on; handled is never set, so dispatching continues as
			// usual.
			if (msg.message == 4784)
			{
				var serviceManager = ApplicationServiceManager.Get<IServiceManager>();

				// Throws when no service manager is registered.
				if (serviceManager == null) throw Error.InvalidOperation();

				serviceManager.UpdateServices();

				// Activation is not done inline: a background task sleeps the default 500 ms and
				// then queues ActivateMainWindow on the dispatcher.
				this.BeginActivateMainWindow();

				var mainWindowModel = (MainWindowModel)this.MainWindow.DataContext;
				// A fresh ticket is read each time; with no file it is null and the login call
				// returns at once.
				var authenticationTokenSource = ReadAuthenticationTokenSource();

				// 로그인 하지 않고 로그인을 시작할 때 IdentityManager.CurrentUser의 변경을 통지
				// 하지 않는다. 이는 현재 정보를 기초로 한 컨텐츠 표시 갱신을 일으키지 않아 같은 
				// 컨텐츠라도 표시 내용이 갱신되지 않아 실행에 문제가 있는 부분을 수정.
				TryLoginWithAuthenticationTokenSource(mainWindowModel, authenticationTokenSource, true);
			}
		}

		private void ActivateMainWindow()
		{
			// Throws unless called on the UI thread, which the dispatcher queueing in
			// BeginActivateMainWindow ensures.
			this.VerifyAccess();

			var window = (MainWindow)this.MainWindow;

			window.Visibility = Visibility.Visible;

			this.MainWindow.Activate();

			// Topmost is set briefly and then restored to its earlier value, so the window comes
			// to the front without staying topmost; afterwards a visible media player is activated
			// so it stays above it.
			var topmost = window.Topmost;
			{
				try
				{
					window.Topmost = true;
				}
				finally
				{
					window.Topmost = topmost;

					var player = window.GetVisualMediaPlayer();

					if (player.IsVisible)
					{
						player.Activate();
					}
				}
			}
		}

		private void BeginActivateMainWindow(int delayMilliseconds = 500)
		{
			Task.Factory.StartNew(() =>
			{
				Thread.Sleep(delayMilliseconds);

				this.Dispatcher.BeginInvoke(() => this.ActivateMainWindow());
			});
		}

		private void OnException(object sender, ApplicationExceptionEventArgs e)
		{
			// The exception is logged before any filtering, so even ignored ones are traced.
			if (e.Thrown != null)
			{
				TraceSource.TraceData(TraceEventType.Error, (int)ELibraryTraceId.Exception, e.Thrown);
			}

            // Exceptions thrown from DependencyObject.GetEffectiveValue are marked handled with no
            // message box.
            if (IsFromDependencyObjectGetEffectiveValue(e.Causer))
            {
                e.Handled = true;
                return;
            }

			// Only this exception type shows its message under the DRM error caption; every other
			// exception is still marked handled below, so it is only logged.
			var ex = e.CauserException as FasooADKExceptionException;

			if (ex != null)
			{
				var messageBox = ApplicationServiceManager.Get<IMessageBox>();

				messageBox.Show(null, ex.Message, Views.Resources.Strings.Application_DrmErrorMessageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
			}

			e.Handled = true;
		}

        // 데이터 그리드에 메뉴 팝업 시에 포커스 관련 이슈에 대한 문제
        private static bool IsFromDependencyObjectGetEffectiveValue(object error)
        {
            InvalidOperationException exception = error as InvalidOperationException;

            // Matches by where the exception was thrown: any other exception type, declaring type
            // or method name returns false.
            if(exception != null && exception.TargetSite.DeclaringType == typeof(DependencyObject) && exception.TargetSite.Name == "GetEffectiveValue")
            {
                return true;
            }

            return false;
        }        

		[Obsolete("응용프로그램 시작 프로세스를 재구성합니다. 2012-09-10 by 홍길동")]
		private void CheckInstall()
		{
			// On a failed check, it posts the notification and ends the process at once with
			// Environment.Exit, skipping OnExit.
			var window = new OmittedInstallationWindow();
			{
				if (!window.CheckOmittedInstallation())
				{
					window.ShowOmittedInstallation();

					this.PostLoadOrShutdownMessage();

					Environment.Exit(0);
				}
			}

			window.Close();
		}

		private static AuthenticationTokenSource ReadAuthenticationTokenSource()
		{
			try
			{
				// The ticket is looked up in the LaunchInfo folder beside the entry assembly.
				var path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
				var filePath = Path.Combine(path, "LaunchInfo", "Ticket.xml");
				AuthenticationTokenSource authenticationTokenSource = null;

				if (File.Exists(filePath))
				{
					using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						// The namespace must match the one in the file, or deserialization fails
						// and the catch returns null.
						var xmlSerializer = new XmlSerializer(typeof(AuthenticationTokenSource), "http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Interlock");

						// The reader rejects any DTD and resolves no external resources.
						var settings = new XmlReaderSettings
						{
							DtdProcessing = DtdProcessing.Prohibit,
							XmlResolver = null
						};

						using (var reader = XmlReader.Create(stream, settings))
						{
							authenticationTokenSource =
								(AuthenticationTokenSource)xmlSerializer.Deserialize(reader);
						}
					}

					// LaunchInfo\Ticket.xml 파일을 즉시 삭제한다.
					// 프로그램 비정상 종료시 파일이 유지될 수 있다.
					File.Delete(filePath);
				}

				// Null when no ticket file exists.
				return authenticationTokenSource;
			}
			catch (Exception ex)
			{
				// Any failure, such as I/O or malformed XML, is logged and yields null; if reading
				// throws, the delete above is skipped and the file remains.
				TraceSource.TraceData(TraceEventType.Error, (int)ELibraryTraceId.Exception, ex);
				return null;
			}
		}

		private static void TryLoginWithAuthenticationTokenSource(MainWindowModel mainWindowModel, AuthenticationTokenSource authenticationTokenSource, bool forgetIfDifferentUser = false)
		{
			// A ticket missing its source, service id or token leads to no login.
			if (authenticationTokenSource == null) return;
			if (authenticationTokenSource.ServiceId == null) return;
			if (authenticationTokenSource.AuthenticationToken == null) return;

			var serviceManager = ApplicationServiceManager.Get<IServiceManager>();

			if (serviceManager == null)
			{
				return;
			}

			var service = serviceManager.Services.FirstOrDefault(
				s => s.ServiceId == authenticationTokenSource.ServiceId);

			if (service != null)
			{
				// The remembered state is read before Login, so the comparison below uses the
				// values from before this login.
				var state = AuthenticationState.Get();
				var loginResult = serviceManager.Login(service, authenticationTokenSource.AuthenticationToken);

				if (loginResult.IsSuccessful)
				{
					var serviceId = serviceManager.CurrentUser.ServiceId;
					var userName = serviceManager.CurrentUser.Name;

					#region 실행 컨텐츠 실행

					// Single requires exactly one media with the startup id; otherwise it throws
					// here, before the task starts.
					if (loginResult.StartupContent != null && loginResult.StartupMediaId != null)
					{
						var rental = loginResult.StartupContent;
						var media = rental.Content.Media.Single(m => object.Equals(m.MediaId, loginResult.StartupMediaId));
						var presenter = ApplicationServiceManager.Get<IMediaPresenter>();

						Task.Factory.StartNew(() =>
						{
							try
							{
								var viewModel = new ProgressViewModel()
								{
									Header = rental.Content.Title
								};

								var busyIndicator = ApplicationServiceManager.Get<IBusyIndicator>();

								// The busy request is disposed once presenting ends; with no
								// indicator, using on null is allowed and does nothing.
								using (busyIndicator != null ? busyIndicator.Request(viewModel) : null)
								{
									presenter.Present(rental, media, viewModel);
								}
							}
							catch (Exception ex)
							{
								// A failure in presenting is wrapped by Error.Aggregate and thrown
								// inside the delegate passed to the model's DispatchIfNeed.
								mainWindowModel.DispatchIfNeed(() => { throw Error.Aggregate(ex); });
							}
						});
					}

					#endregion

					#region 로그인 작업 종료

					var isForgotten = false;

					// 다른 사용자가 로그인하면 기억해 놓은 계정을 잊어버린다.
					if (forgetIfDifferentUser)
					{
						if (state != null)
						{
							// Example: state remembers service S with user u1 and the ticket logs
							// in u2 on S, so the state is reset to empty, both remember flags are
							// cleared and nothing else is stored.
							if (serviceId != state.ServiceId || userName != state.UserName)
							{
								AuthenticationState.Set(new AuthenticationState());
								mainWindowModel.AuthenticationPage.RememberMyName = false;
								mainWindowModel.AuthenticationPage.RememberMe = false;
								isForgotten = true;
							}
						}
					}

					// Otherwise the service id is always stored, the name only with RememberMyName
					// and a newly issued token only with RememberMe; with neither flag set, only
					// the service id is kept.
					if (!isForgotten)
					{
						AuthenticationState newState = null;
						{
							newState = new AuthenticationState()
							{
								ServiceId = service.ServiceId,
								UserName = mainWindowModel.AuthenticationPage.RememberMyName
									? serviceManager.CurrentUser.Name
									: null
							};

							if (mainWindowModel.AuthenticationPage.RememberMe)
							{
								newState.AuthenticationToken = serviceManager.IssueAuthenticationToken();
							}
						}

						AuthenticationState.Set(newState);
					}

					#endregion

					// 컨텐츠의 구입 여부를 새로 고침 합니다.
					serviceManager.RefreshContentRentals();
				}
			}
		}

		protected override void OnExit(ExitEventArgs e)
		{
			// 응용 프로그램의 생명주기동안 보존해야 하는 정보를 Repository에 보존한다.
			{
				// Saves the three global objects under the same paths that InitializeStates read
				// from, before base.OnExit runs.
				var agom = ApplicationServiceManager.Get<IApplicationGlobalObjectManager>();

				if (agom != null)
				{
					{
						string[] path = { "App", "UserInfo" };
						agom.SaveToRepository<UserInfoState>(path);
					}

					{
						string[] path = { "App", "UsedContentInfo" };
						agom.SaveToRepository<UsedContentInfo>(path);
					}

					{
						string[] path = { "App", "CorverImageInfo" };
						agom.SaveToRepository<CoverImageInfo>(path);
					}
				}
			}

			base.OnExit(e);
		}
	}
}

#pragma warning restore 0108, 0114
