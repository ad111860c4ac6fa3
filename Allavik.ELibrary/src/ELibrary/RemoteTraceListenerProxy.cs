using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Allavik.ELibrary.Models.Service;
using Allavik.Pattern.Mvvm;
using Allavik.Pattern.Mvvm.ApplicationServices;
using Allavik.RemoteTraceListener;

namespace Allavik.ELibrary {
    /// <summary>
    /// TraceListener의 RemoteTraceListener 클라이언트용 프록시 클래스
    /// </summary>
    public class RemoteTraceListenerProxy : TraceListener {
        /// <summary>
        /// 패스포트 문자열
        /// </summary>
        private string passport;

        /// <summary>
        /// 유효하지 않은 패스포트인지 여부
        /// </summary>
        private bool isPassportInvalid;

        /// <summary>
        /// 패스포트를 이용하여 RemoteTraceListener의 클라이언트용 프록시 클래스 생성
        /// </summary>
        /// <param name="passport">패스포트</param>
        public RemoteTraceListenerProxy(string passport) {
            this.passport = passport;
            isPassportInvalid = false;
        }

        /// <summary>
        /// 패스포트 문자열
        /// </summary>
        public string Passport {
            get { return passport; }
            set { passport = value; }
        }

        /// <summary>
        /// 현재 사용자의 서비스 ID를 반환한다.
        /// </summary>
        /// <returns>서비스 ID</returns>
        private static string ServiceId {
            // Every step may be null: no service manager or no signed-in user gives a null service
            // ID.
            get {
                var svcMgr = ApplicationServiceManager.Get<IServiceManager>();
                var currentUser = svcMgr == null ? null : svcMgr.CurrentUser;
                return currentUser == null ? null : currentUser.ServiceId;
            }
        }

        /// <summary>
        /// 현재 사용자의 사용자 ID를 반환한다.
        /// </summary>
        /// <returns>사용자 ID</returns>
        private static string UserName {
            get {
                var svcMgr = ApplicationServiceManager.Get<IServiceManager>();
                var currentUser = svcMgr == null ? null : svcMgr.CurrentUser;
                return currentUser == null ? null : currentUser.Name;
            }
        }

        /// <summary>
        /// <see cref="ICollection"/>의 문자열 배열 표현을 반환한다.
        /// </summary>
        /// <param name="collection">변환할 컬렉션</param>
        /// <returns>문자열 배열</returns>
        private string[] ToStringArray(ICollection collection) {
            if (collection == null) return null;
            // Null items stay null instead of being turned into text.
            return collection.Cast<object>().Select(e => e == null ? null : e.ToString()).ToArray();
        }

        /// <summary>
        /// <see cref="TraceSource.TraceData(TraceEventType,int,object)"/> 등에 의해 자료만 추적할 때
        /// 호출된다.
        /// </summary>
        /// <param name="eventCache">호출스택 등 추가정보</param>
        /// <param name="source">로그를 남긴 대상 이름</param>
        /// <param name="eventType">이벤트 종류</param>
        /// <param name="id">이벤트 식별번호</param>
        /// <param name="data">부수 데이터</param>
        /// <remarks>로그서버에 Data로 예약된 필드에는 <paramref name="data"/>를
        /// <see cref="Object.ToString()"/>으로 변환한 결과만 들어가며,
        /// 로그서버의 DB에 Object로 예약된 필드에는 [data]와 같이 Array임을 표시하는 기호로 끝난
        /// 문자열만 들어간다.</remarks>
        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data) {
            // A single object[] is passed through as is, and any other value, including null, is
            // wrapped as a one-item array.
            TraceData(eventCache, source, eventType, id, data is object[] ? (object[]) data : new object[] { data });
        }

        /// <summary>
        /// <see cref="TraceSource.TraceData(TraceEventType,int,object[])"/> 등에 의해 자료만 추적할 때
        /// 호출된다.
        /// </summary>
        /// <param name="eventCache">호출스택 등 추가정보</param>
        /// <param name="source">로그를 남긴 대상 이름</param>
        /// <param name="eventType">이벤트 종류</param>
        /// <param name="id">이벤트 식별번호</param>
        /// <param name="data">부수 데이터</param>
        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, params object[] data) {
            // Once the server has rejected the passport, every later trace call is dropped for the
            // life of this listener.
            if (isPassportInvalid) return;   // 비정상 패스포트
            try {
                // The user lookup and the event cache's lazily read call stack, time, operation
                // stack and thread run on the calling thread before the task starts, so the log
                // records the caller when the event happened, not the worker when the send runs.
                string svcId = ServiceId;
                string svcUser = UserName;
                string callstack = eventCache.Callstack;
                DateTime dateTime = eventCache.DateTime;
                string[] operations = ToStringArray(eventCache.LogicalOperationStack);
                string threadId = eventCache.ThreadId;
                long timestamp = eventCache.Timestamp;
                // The send runs on a background task so tracing never waits on the network; calls
                // may reach the server out of order.
                Task.Factory.StartNew(() => {
                    try {
                        // A new client is opened and disposed for each message.
                        using (TraceListenerClient client = new TraceListenerClient()) {
                            // The passport field is read when the task runs, so a value set
                            // through Passport after the call is already used.
                            client.TraceData(passport, svcId, svcUser,
                                callstack,
                                dateTime,
                                operations,
                                eventCache.ProcessId,
                                threadId,
                                timestamp,
                                source,
                                eventType,
                                id,
                                ToStringArray(data));
                        }
                    } catch (System.ServiceModel.FaultException<InvalidPassport>) {
                        // This flag is set from a worker thread with no locking, so calls already
                        // in flight can still be sent after it is set.
                        isPassportInvalid = true;
                    } catch {
                    }
                });
            } catch {
            }
        }

        /// <summary>
        /// <see cref="TraceSource.TraceEvent(TraceEventType,int,string)"/>과
        /// <see cref="TraceSource.TraceEvent(TraceEventType,int)"/> 등에 의해 하나의 의미있는 사건이
        /// 빌생했을 때 호출된다.
        /// </summary>
        /// <param name="eventCache">호출스택 등 추가정보</param>
        /// <param name="source">로그를 남긴 대상 이름</param>
        /// <param name="eventType">이벤트 종류</param>
        /// <param name="id">이벤트 식별번호</param>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id) {
            // A null message is sent for events that carry no text.
            TraceEvent(eventCache, source, eventType, id, null as string);
        }

        /// <summary>
        /// <see cref="TraceSource.TraceEvent(TraceEventType,int,string,params object[])"/> 등에 의해 하나의
        /// 의미있는 사건이 빌생했을 때 호출된다.
        /// </summary>
        /// <param name="eventCache">호출스택 등 추가정보</param>
        /// <param name="source">로그를 남긴 대상 이름</param>
        /// <param name="eventType">이벤트 종류</param>
        /// <param name="id">이벤트 식별번호</param>
        /// <param name="format">형식</param>
        /// <param name="args">형식에 들어가는 자료</param>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args) {
            // string.Format throws on a null format or a bad placeholder, and this line sits
            // outside the guarded send, so such an exception reaches the caller.
            TraceEvent(eventCache, source, eventType, id, string.Format(format, args));
        }

        /// <summary>
        /// <see cref="TraceSource.TraceEvent(TraceEventType,int,string,params object[])"/> 등에 의해 하나의
        /// 의미있는 사건이 빌생했을 때 호출된다.
        /// </summary>
        /// <param name="eventCache">호출스택 등 추가정보</param>
        /// <param name="source">로그를 남긴 대상 이름</param>
        /// <param name="eventType">이벤트 종류</param>
        /// <param name="id">이벤트 식별번호</param>
        /// <param name="message">메시지</param>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message) {
            // As in TraceData, a rejected passport stops all further events.
            if (isPassportInvalid) return;   // 비정상 패스포트
            try {
                string svcId = ServiceId;
                string svcUser = UserName;
                string callstack = eventCache.Callstack;
                DateTime dateTime = eventCache.DateTime;
                string[] operations = ToStringArray(eventCache.LogicalOperationStack);
                string threadId = eventCache.ThreadId;
                long timestamp = eventCache.Timestamp;
                Task.Factory.StartNew(() => {
                    try {
                        using (TraceListenerClient client = new TraceListenerClient()) {
                            client.TraceEvent(passport, svcId, svcUser,
                                callstack,
                                dateTime,
                                operations,
                                eventCache.ProcessId,
                                threadId,
                                timestamp,
                                source,
                                eventType,
                                id,
                                message);
                        }
                    } catch (System.ServiceModel.FaultException<InvalidPassport>) {
                        isPassportInvalid = true;
                    } catch {
                    }
                });
            } catch {
            }
        }

        /// <summary>
        /// <see cref="TraceSource.TraceTransfer(int,string,Guid)"/> 등에 의해 상관 ID가 바뀔 때 호출된다.
        /// </summary>
        /// <param name="eventCache">호출스택 등 추가정보</param>
        /// <param name="source">로그를 남긴 대상 이름</param>
        /// <param name="id">이벤트 식별번호</param>
        /// <param name="message">메시지</param>
        /// <param name="relatedActivityId">바뀐 상관 ID</param>
        public override void TraceTransfer(TraceEventCache eventCache, string source, int id, string message, Guid relatedActivityId) {
            // As in TraceData, a rejected passport stops all further transfers.
            if (isPassportInvalid) return;   // 비정상 패스포트
            try {
                string svcId = ServiceId;
                string svcUser = UserName;
                string callstack = eventCache.Callstack;
                DateTime dateTime = eventCache.DateTime;
                string[] operations = ToStringArray(eventCache.LogicalOperationStack);
                string threadId = eventCache.ThreadId;
                long timestamp = eventCache.Timestamp;
                Task.Factory.StartNew(() => {
                    try {
                        using (TraceListenerClient client = new TraceListenerClient()) {
                            client.TraceTransfer(passport, svcId, svcUser,
                                callstack,
                                dateTime,
                                operations,
                                eventCache.ProcessId,
                                threadId,
                                timestamp,
                                source,
                                id,
                                message,
                                relatedActivityId);
                        }
                    } catch (System.ServiceModel.FaultException<InvalidPassport>) {
                        isPassportInvalid = true;
                    } catch {
                    }
                });
            } catch {
            }
        }

        /// <summary>
        /// [오버라이딩]
        /// 사용되지 않음.
        /// </summary>
        /// <param name="message"></param>
        public override void Write(string message) { /* 사용되지 않음 */ }

        /// <summary>
        /// [오버라이딩]
        /// 사용되지 않음
        /// </summary>
        /// <param name="message"></param>
        public override void WriteLine(string message) { /* 사용되지 않음 */ }
    }
}
