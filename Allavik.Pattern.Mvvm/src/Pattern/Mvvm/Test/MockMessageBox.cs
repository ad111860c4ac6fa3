/*
 * Replaces IMessageBox in tests with a queue of scripted results. Hook builds one from the
 * results. Each Show call hands back the next queued result in order. Once the queue is empty, the
 * call goes to InnerService from the MockService base, or returns defaultResult when there is
 * none.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Allavik.Pattern.Mvvm.ApplicationServices;

namespace Allavik.Pattern.Mvvm.Test {
	public sealed class MockMessageBox : MockService<IMessageBox>, IMessageBox {
		#region Field

        Queue<MessageBoxResult> scenario;

		#endregion

		#region Static

        public static IDisposable Hook(params MessageBoxResult[] scenario) {
            return new MockMessageBox(scenario);
        }
		#endregion

		#region Constructor
        MockMessageBox(MessageBoxResult[] scenario) {
            // A null array is rejected, and an empty one means every call falls through at once.
            if(scenario == null) throw Error.ArgumentNull("scenario");
            this.scenario = new Queue<MessageBoxResult>(scenario);
        }

        #endregion
        #region IMessageBox 멤버

        MessageBoxResult IMessageBox.Show(ViewModel owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult) {
            if(IsDisposed) throw Error.ObjectDisposed(GetType().FullName);

            // For example, Hook(Yes, No) makes the first Show return Yes and the second No, and
            // the third falls through.
            if(this.scenario.Any()) {
                return this.scenario.Dequeue();
            }
            IMessageBox service = this.InnerService;
            return(service!=null) ? service.Show(owner, messageBoxText, caption, button, icon, defaultResult) : defaultResult;
        }

		#endregion

		#region IDisposable 구현

		/// <summary>
		/// The queue is null after disposing, and Show reads IsDisposed before it touches the
		/// queue.
		/// </summary>
		protected override void Dispose(bool disposing) {
            if(disposing) {
                scenario.Clear();
                scenario = null;
            }
            
            base.Dispose(disposing);
		}

		#endregion
	}
}
