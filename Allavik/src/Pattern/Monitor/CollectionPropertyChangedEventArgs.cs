using System;

namespace Allavik.Pattern.Monitor
{
    /// <summary>
    /// 컬렉션의 항목에서 발생한 이벤트를 전달하는 이벤트 인수를 표현합니다.
    /// </summary>
    public class CollectionPropertyChangedEventArgs : EventArgs
    {
        private object sourceEventSender;
        private EventArgs sourceEvent;


        /// <summary>
        /// The constructor is internal, so these arguments are created only within this assembly.
        /// The original sender and arguments are kept unchanged, so handlers can tell which item
        /// raised the event.
        /// </summary>
        internal CollectionPropertyChangedEventArgs(object sourceEventSender, EventArgs sourceEvent)
        {
            this.sourceEventSender = sourceEventSender;
            this.sourceEvent = sourceEvent;
        }


        /// <summary>
        /// 원본 이벤트를 발생시킨 개체를 가져옵니다.
        /// </summary>
        public object SourceEventSender
        {
            get { return this.sourceEventSender; }
        }

        /// <summary>
        /// 원본 이벤트의 인수를 가져옵니다.
        /// </summary>
        public EventArgs SourceEvent
        {
            get { return this.sourceEvent; }
        }
    }
}
