using System;
using System.Collections.Concurrent;

namespace Allavik.Pattern.Mvvm.ApplicationServices {
	/// <summary>
	/// [응용 서비스] 응용 서비스를 형식별로 등록하고 가져옵니다.
	/// </summary>
	/// <remarks>
	/// 여러 스레드에서 동시에 호출할 수 있습니다.
	/// </remarks>
	public static class ApplicationServiceManager {
		static readonly ConcurrentDictionary<Type, IApplicationService> services = new ConcurrentDictionary<Type, IApplicationService>();

		/// <summary>
		/// 응용 서비스를 <typeparamref name="T"/> 형식으로 등록합니다. 이미 등록된 서비스는 교체됩니다.
		/// </summary>
		/// <typeparam name="T">서비스를 찾을 때 사용할 형식입니다.</typeparam>
		/// <param name="service">등록할 서비스입니다.</param>
		public static void Register<T>(T service) where T : class, IApplicationService {
			services[typeof(T)] = service;
		}

		/// <summary>
		/// <typeparamref name="T"/> 형식으로 등록된 응용 서비스를 가져옵니다.
		/// </summary>
		/// <typeparam name="T">서비스를 찾을 형식입니다.</typeparam>
		/// <returns>등록된 서비스입니다. 등록된 서비스가 없다면 <c>null</c>입니다.</returns>
		public static T Get<T>() where T : class, IApplicationService {
			IApplicationService service;
			return services.TryGetValue(typeof(T), out service) ? (T)service : null;
		}
	}
}
