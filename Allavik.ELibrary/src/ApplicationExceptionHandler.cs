/*
 * Funnels failures from several sources into a single ApplicationException event: exceptions no
 * handler caught in the AppDomain, on the WPF dispatcher, on Windows Forms threads, and in MVVM
 * view model commands and command queries. The constructor subscribes to every source. Each
 * source's handler hands the failing source and the thrown object to an OnApplicationException
 * overload, which wraps them in ApplicationExceptionEventArgs and raises the event. Only the
 * dispatcher path reads the subscribers' Handled flag back, so only there can a subscriber mark
 * the exception handled.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Allavik.Pattern.Mvvm;

namespace Allavik
{
    public class ApplicationExceptionHandler
    {
        public ApplicationExceptionHandler()
        {
            // 
            // handle unhandled exceptions in main AppDomain thread
            //
            AppDomain.CurrentDomain.UnhandledException += OnAppDomainUnhandledException;

            //
            // handle exceptions in dispatcher threads
            //
            var dispatcher = (Application.Current == null) ? Dispatcher.CurrentDispatcher : Application.Current.Dispatcher;
            // RequestCatch must be true for the dispatcher to raise UnhandledException at all, so
            // the filter forces every exception through OnDispatcherUnhandledException.
            dispatcher.UnhandledExceptionFilter += OnDispatcherUnhandledExceptionFilter;
            dispatcher.UnhandledException += OnDispatcherUnhandledException;

            //
            // ApplicationExceptionHandler를 기존 예외 처리 모델과 일치 시킨다.
            // Dispatcher.UnhandledException이 발생하지않도록 한다. 
            //
            System.Windows.Forms.Application.SetUnhandledExceptionMode(System.Windows.Forms.UnhandledExceptionMode.CatchException);
            // Windows Forms throws InvalidOperationException from SetUnhandledExceptionMode if a
            // window already exists, so this instance must be built before any Forms window is
            // created.
            System.Windows.Forms.Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(OnWindowsFormsThreadException);

            //
            // handle mvvm command exceptions
            //
            ViewModel.CommandException += OnMvvmCommandException;
            // These are static events, so from here on they hold a reference to this handler and
            // keep it reachable.
            ViewModel.CommandQueryException += OnMvvmCommandQueryException;
        }

        private void OnAppDomainUnhandledException(object sender, System.UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed object and may not be an Exception, which is why the
            // overloads take object rather than Exception.
            OnApplicationException(AppDomain.CurrentDomain, e.ExceptionObject);
        }

        private void OnDispatcherUnhandledExceptionFilter(object sender, DispatcherUnhandledExceptionFilterEventArgs e)
        {
            // always handle the exception first
            e.RequestCatch = true;
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Handled is copied in and written back after the event, so a subscriber's decision
            // reaches WPF and decides whether the exception is treated as handled.
            bool handled = e.Handled;
            OnApplicationException(e.Dispatcher, e.Exception, ref handled);
            e.Handled = handled;
        }

        private void OnWindowsFormsThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            OnApplicationException(sender, e.Exception);
        }

        private void OnMvvmCommandException(object sender, CommandExceptionEventArgs e)
        {
            OnApplicationException(e.ViewModel, e.Exception);
        }

        private void OnMvvmCommandQueryException(object sender, CommandQueryExceptionEventArgs e)
        {
            OnApplicationException(e.ViewModel, e.Exception);
        }

        public event EventHandler<ApplicationExceptionEventArgs> ApplicationException;

        protected virtual void OnApplicationException(ApplicationExceptionEventArgs e)
        {
            if (ApplicationException != null)
            {
                ApplicationException(this, e);
            }
        }

        private void OnApplicationException(object source, object thrownObject)
        {
            // Non-dispatcher sources start with Handled false and drop the subscribers' answer,
            // because their events offer no way to report it back.
            OnApplicationException(new ApplicationExceptionEventArgs(source, thrownObject, false));
        }

        private void OnApplicationException(object source, object thrownObject, ref bool handled)
        {
            var eventArgs = new ApplicationExceptionEventArgs(source, thrownObject, handled);
            OnApplicationException(eventArgs);
            handled = eventArgs.Handled;
        }
    }
}
