using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;

namespace Allavik.Pattern.Mvvm.ApplicationServices {
	/// <summary>
	/// [응용 서비스] 바쁜 상태 표시기 뷰모델에 대한 구현을 제공합니다.
	/// </summary>
	/// <remarks>
	/// 비동기 동작을 처리할 때 Busy 상태에 대한 제어가 필요한 경우 사용할 수 있는 응용 서비스입니다.<br/>
	/// 컨텐츠에 대한 부분적인 Busy만 표현할 수 있습니다. 예). GPS, 네트워크, 서버 통신 등이 필요한 경우 팝업을 표시할 수 있습니다.
	/// </remarks>
	/// <example>
	/// <para>
	/// 사용자 정의 응용 서비스에 대한 표현식 <see cref="IApplicationService">인터페이스</see>를 선언합니다.(코드-비하인드 파일과 연결되는 서비스로 표현되어서는 안 됨) :
	/// </para>
	/// <code>
	/// namespaces Namespace
	/// {
	/// 	public interface ICustomService : IApplicationService
	/// 	{
	/// 	}
	/// }
	/// </code>
	/// <para>
	/// 사용자 정의 응용 서비스를 선언하는 방식은 <see cref="IApplicationService">인터페이스에 대한 주석</see>을 참고해 주세요.
	/// </para>
	/// </example>
	public class BusyIndicatorModel : ViewModel, IBusyIndicator {
		#region Field

		/// <summary>
		/// Requests are held weakly so that a request the caller drops without disposing can still
		/// be collected; its finalizer then reports back to this owner. The references track
		/// resurrection, so that finalizer still finds its own entry.
		/// </summary>
		readonly List<WeakReference> requests;
		bool isBusy;
		IEnumerable contents;

		#endregion

		#region Constructor

		/// <summary>
		/// 바쁜 상태 표시기 뷰모델의 새 인스턴스를 초기화합니다.
		/// </summary>
		public BusyIndicatorModel() {
			// Contents starts as an empty sequence rather than null, so a view can bind to it
			// before the first request.
			this.requests = new List<WeakReference>();
			this.contents = Enumerable.Empty<object>();
		}

		#endregion

		#region Methods

		/// <summary>
		/// 컨텐츠에 대한 바쁜 상태를 표시합니다.
		/// </summary>
		/// <param name="content">
		/// 표시가 될 컨텐츠입니다.
		/// </param>
		/// <returns>
		/// 바쁜 상태 표시를 중지하는 요청입니다.
		/// </returns>
		/// <remarks>
		/// 비동기 동작을 처리할 때
		/// <para>
		/// 바쁜 상태 표시를 중지하려면 메서드가 반환하는 요청을 닫아야 합니다.
		/// </para>
		/// <code>
		/// using (IDisposable result = BusyIndicator.Request(content))
		/// {
		/// }
		/// </code>
		/// </remarks>
		public IDisposable Request(object content) {
			BusyRequest result;
			// Creating, adding and recomputing happen under one lock so that Update sees a
			// consistent list even when requests come from several threads.
			lock(requests) {
				result = new BusyRequest(this, content);
				requests.Add(new WeakReference(result, true));
				Update();
			}

			return result;
		}

		void OnRequestDispose(BusyRequest request) {
			if(request == null) throw Error.ArgumentNull("request");
			int index;
			lock(requests) {
				// The match is by reference on a live target; a request that was already removed
				// gives -1, so a second dispose is ignored.
				index = requests.FindIndex(r => r.IsAlive && r.Target == request);
				if(index < 0) return;

				requests.RemoveAt(index);
				// Collected entries are pruned only when a removal happens, in place, so the list
				// that is locked on stays the same.
				requests.RemoveAll(r => !r.IsAlive);
				Update();
			}
		}

		void Update() {
            // Each target is read once and a collected one (null) is skipped, so a collection
            // between a check and the read cannot give a null request.
            List<BusyRequest> targetRequests = new List<BusyRequest>(requests.Select(r => (BusyRequest)r.Target).Where(r => r != null));
			HashSet<object> contentLookup = new HashSet<object>();
			List<object> contentList = new List<object>();
			foreach(BusyRequest request in targetRequests) {
				object content = request.Content;
				// Duplicates and null content are dropped while first-seen order is kept; for
				// example, requests with A, null, B, A give the list A, B.
				if(content != null && contentLookup.Add(content)) contentList.Add(content);
			}

			// A fresh read-only collection is assigned each time, so the reference check in the
			// setter always raises a change notification.
			Contents = new ReadOnlyCollection<object>(contentList);
			// IsBusy counts every entry in the list, including a null or repeated content, not
			// just the distinct contents.
			IsBusy = requests.Any();
		}

		#endregion

		#region Property

		/// <summary>
		/// 바쁜 상태 표시 여부를 가져옵니다.
		/// </summary>
		public bool IsBusy {
			get { return isBusy; }
			private set {
				// An unchanged value raises no PropertyChanged, so repeated updates do not cause
				// extra binding refreshes.
				if(isBusy == value) return;
                isBusy = value;
                OnPropertyChanged(() => IsBusy);
			}
		}

		/// <summary>
		/// 바쁜 상태 표시가 되는 컨텐츠 컬렉션을 가져옵니다.
		/// </summary>
		public IEnumerable Contents {
			get { return contents; }
			private set {
				if(contents == value) return;
                contents = value;
                OnPropertyChanged(() => Contents);
			}
		}

		#endregion

		#region Nested Type

		/// <summary>
		/// 바쁜 상태에 대한 표시 요청입니다.
		/// </summary>
		sealed class BusyRequest : IDisposable {
			#region Field

			bool isDisposed;
			BusyIndicatorModel owner;
			object content;

			#endregion

			#region Constructor

			/// <summary>
			/// 새 인스턴스를 초기화합니다.
			/// </summary>
			/// <param name="owner">
			/// 바쁜 상태를 표시하는 바쁜 상태 표시기 뷰모델입니다.
			/// </param>
			/// <param name="content">
			/// 바쁜 상태가 될 컨텐츠입니다.
			/// </param>
			public BusyRequest(BusyIndicatorModel owner, object content) {
				if(owner == null) throw Error.ArgumentNull("owner");

				this.owner = owner;
				this.content = content;
			}

			/// <summary>
			/// <see cref="BusyRequest" />에 대한 소멸자입니다.
			/// </summary>
			~BusyRequest() {
				// The finalizer only runs when Dispose was never called, because Dispose
				// suppresses finalization.
				if(isDisposed) return;

				Dispose(false);
			}

			#endregion

			#region Property

			/// <summary>
			///  닫혀 있는지에 대한 유무를 가져옵니다.
			/// </summary>
			public bool IsDisposed {
				get { return this.isDisposed; }
			}

			/// <summary>
			/// 바쁜 상태가 되는 컨텐츠를 가져옵니다.
			/// </summary>
			public object Content {
				get { return content; }
			}

			#endregion

			#region Method

			void Dispose(bool disposing) {
				// The owner does the removal under its own lock; the disposing flag does not
				// change what happens here.
				owner.OnRequestDispose(this);
			}

			#endregion

			#region IDisposable 멤버

			/// <summary>
			/// 바쁜 상태 표시를 중지합니다.
			/// </summary>
			public void Dispose() {
				// A second Dispose returns early and does not notify the owner again.
				if(this.isDisposed) return;

				Dispose(true);
				GC.SuppressFinalize(this);

				// The flag is set only after the owner has been notified, so if that call throws,
				// a later Dispose will try again.
				this.isDisposed = true;
			}

			#endregion
		}

		#endregion
	}
}
