using System;
using System.Reflection;

namespace Allavik.Pattern.WeakEvent
{
    /// <summary>
    /// 약참조 기반 이벤트 핸들러를 표현합니다.
    /// </summary>
    /// <remarks>
    ///     이벤트의 소유자는 핸들러를 약참조함으로써 핸들러의 생존을 보장하지 않고, 핸들러를 소유한 개체가 수집되면 다음 이벤트에서 구독을 제거합니다.<br />
    /// 타입(<typeparamref name="T" />) 기반 이벤트만 허용합니다.
    /// </remarks>
    /// <typeparam name="T">이벤트 매개 변수 인수의 타입을 나타냅니다.</typeparam>
    public class WeakEventHandler<T> : IDisposable where T : EventArgs
    {
        /// <summary>
        /// 약참조 이벤트 핸들러의 수명을 나타내는 값을 가져옵니다. 이 값은 이벤트 핸들러 인스턴스의 무분별한 이벤트 구독 제거 요청의 유해성을 차단하는데 유용합니다.
        /// </summary>
        /// <value>이벤트 핸들러가 폐기되었다면 참, 그렇지 않다면 거짓입니다.</value>
        /// <see cref="Dispose()" />
        public bool IsDisposed
        {
            get { return this.isDisposed; }
        }


        /// <summary>
        /// <see cref="WeakEventHandler{T}" />의 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="source">이벤트의 소유 개체를 나타낸다.</param>
        /// <param name="eventName">구독할 이벤트의 이름을 나타냅니다.</param>
        /// <param name="eventHandler"><paramref name="source" />의 <paramref name="eventName" />에 등록한 대리자를 나타냅니다.</param>
        public WeakEventHandler(object source, string eventName, EventHandler<T> eventHandler)
        {
            // 매개 변수 유효성 검사
            if (source == null)
                throw Error.ArgumentNull("source");
            if (eventName == null)
                throw Error.ArgumentNull("eventName");
            if (eventHandler == null)
                throw Error.ArgumentNull("eventHandler");

            var sourceType = source.GetType();
            // GetEvent without binding flags finds only public events, either instance or static.
            var @event = sourceType.GetEvent(eventName);

            // 존재하지 않는 이벤트 이름을 전달 받았을 경우
            if (@event == null)
                throw Error.WeakEventHandlerArgumentInvalidEventName(sourceType, eventName);

            this.source = source;
            this.@event = @event;
            // Only a weak reference to the handler's owner is kept, so this subscription does not
            // keep the listener alive. A static handler has a null Target, so its declaring Type
            // is held instead; that Type stays reachable, so the subscription stays active.
            this.target = new WeakReference(eventHandler.Target ?? eventHandler.Method.DeclaringType);
            // The MethodInfo is stored apart from the delegate, because keeping the delegate
            // itself would hold a strong reference to its Target.
            this.handler = eventHandler.Method;
            // The proxy is bound to this wrapper and created with the event's own handler type.
            // The source then strongly holds only the wrapper, never the listener. EventProxy is
            // found by its name string, so renaming it makes every construction fail.
            this.proxy = Delegate.CreateDelegate(this.@event.EventHandlerType, this, typeof(WeakEventHandler<T>).GetMethod("EventProxy", BindingFlags.Instance | BindingFlags.NonPublic));

            // Subscribing is the last step, so a failed lookup or delegate creation above leaves
            // no subscription behind.
            this.@event.AddEventHandler(this.source, this.proxy);
        }
        
        /// <summary>
        /// <see cref="WeakEventHandler{T}" />의 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="type">이벤트를 소유한 타입을 나타냅니다.</param>
        /// <param name="eventName">구독할 이벤트의 이름을 나타냅니다.</param>
        /// <param name="eventHandler">이벤트에 등록한 대리자를 나타냅니다.</param>
        public WeakEventHandler(Type type, string eventName, EventHandler<T> eventHandler)
        {
            // 매개 변수 유효성 검사
            if (type == null)
                throw Error.ArgumentNull("type");
            if (eventName == null)
                throw Error.ArgumentNull("eventName");
            if (eventHandler == null)
                throw Error.ArgumentNull("eventHandler");

            // Only public static events are found here. The source stays null because static
            // events are added and removed with a null target.
            var @event = type.GetEvent(eventName, BindingFlags.Static | BindingFlags.Public);

            // 존재하지 않는 이벤트 이름을 전달 받았을 경우
            if (@event == null)
                throw Error.WeakEventHandlerArgumentInvalidEventName(type, eventName);

            this.source = null;
            this.@event = @event;
            this.target = new WeakReference(eventHandler.Target ?? eventHandler.Method.DeclaringType);
            this.handler = eventHandler.Method;
            this.proxy = Delegate.CreateDelegate(this.@event.EventHandlerType, this, typeof(WeakEventHandler<T>).GetMethod("EventProxy", BindingFlags.Instance | BindingFlags.NonPublic));

            // 이벤트에 현재 유효성 검사가 끝난 이벤트 핸들러 프록시를 등록
            @event.AddEventHandler(null, this.proxy);
        }


        /// <summary>
        /// <see cref="WeakEventHandler{T}" />의 인스턴스를 제거합니다.
        /// </summary>
        ~WeakEventHandler()
        {
            // 이미 폐기되었다면
            if(this.isDisposed)
                return;

            // The finalizer path still unsubscribes from the event, using the stored source and
            // proxy.
            this.Dispose(false);
        }


        /// <summary>
        /// 이벤트 구독을 제거하고 참조를 정리합니다.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // 이벤트 구독 제거
            this.@event.RemoveEventHandler(this.source, this.proxy);

            // 이벤트 소유 개체 참조 제거
            this.source = null;
            // Clearing these fields lets the source, the event metadata and the method be
            // collected even while this wrapper itself is still referenced.
            this.@event = null;
            this.target = null;
            this.handler = null;
        }

        /// <summary>
        /// 리소스를 정리합니다.
        /// </summary>
        public void Dispose()
        {
            if (this.isDisposed)
                return;

            // 폐기
            this.Dispose(true);
            // IsDisposed is set only after Dispose(bool) returns, so if unsubscribing throws, the
            // flag stays false.
            GC.SuppressFinalize(this);
            this.isDisposed = true;
        }


        /// <summary>
        /// 이벤트 인수를 처리하는 일종의 프록시 핸들러입니다.
        /// </summary>
        /// <param name="sender">이벤트를 호출한 객체를 나타냅니다.</param>
        /// <param name="eventArgs">이벤트의 인수를 나타냅니다.</param>
        private void EventProxy(object sender, T eventArgs)
        {
            // 이미 폐기되었다면
            if (this.isDisposed)
                return;
            
            // 핸들러를 소유한 객체가 정상이라면
            object owner = this.target.Target;
            if (owner != null)
            {
                // 핸들러 호출
                this.handler.Invoke(owner, new object[] {sender, eventArgs});
                // Returning here skips disposal. Only after the owner has been collected does the
                // next raise fall through and remove the subscription.
                return;
            }

            // 핸들러를 소유한 객체가 변을 당했다면
            this.Dispose();
        }


        /// <summary>이벤트의 무분별한 처리를 방지하는 플래그입니다.</summary>
        private bool isDisposed;

        /// <summary>이벤트를 소유한 개체를 나타냅니다.</summary>
        private object source;

        /// <summary>구독할 이벤트를 나타냅니다.</summary>
        private EventInfo @event;

        /// <summary>이벤트의 처리를 담당하는 대리자를 소유한 개체를 나타냅니다.</summary>
        private WeakReference target;

        /// <summary>이벤트의 처리를 담당하는 대리자의 메소드를 나타냅니다.</summary>
        private MethodInfo handler;

        /// <summary>이벤트의 인수 처리를 담당하는 일종의 프록시 핸들러를 나타냅니다.</summary>
        private Delegate proxy;
    }
}
