using System;
using System.IO;
using System.Linq;
using Allavik.Pattern.Mvvm.ApplicationServices;

namespace Allavik.ELibrary.Models.Service
{
    /// <summary>
    /// Provides extension methods to easily use manager.
    /// </summary>
    /// <remarks>
    /// This is runtime behavior extension methods.
    /// If you want to get more functions, using <see cref="IServiceManager"/>'s interface.
    /// </remarks>
    /// <seealso cref="IServiceManager"/>
    public static class ServiceManagerExtensions
    {
        /// <summary>
        /// Tries to login to the specified service.
        /// </summary>
        /// <param name="manager">target object</param>
        /// <param name="serviceId">service id</param>
        /// <param name="userName">user name</param>
        /// <param name="password">password or OTP date</param>
        /// <returns>login result object</returns>
        public static LoginResult Login(this IServiceManager manager, string serviceId, string userName, string password)
        {
            if (manager == null) throw Error.ArgumentNull("manager");

            // When no service has this id, FirstOrDefault yields null and that null is passed on
            // to the manager's own Login, so an unknown id is not rejected here. Ids are compared
            // with ordinary string equality, which is case-sensitive and ordinal.
            var service = manager.Services.FirstOrDefault(s => s.ServiceId == serviceId);
            // The trailing true is passed straight to the manager's Login overload; its meaning is
            // decided there, not in this helper.
            return manager.Login(service, userName, password, true);
        }

        /// <summary>
        /// Tries to login to the specified service.
        /// </summary>
        /// <param name="manager">target object</param>
        /// <param name="serviceId">service id</param>
        /// <param name="authenticationToken">authentication token string</param>
        /// <returns>login result object</returns>
        public static LoginResult Login(this IServiceManager manager, string serviceId, string authenticationToken)
        {
            if (manager == null) throw Error.ArgumentNull("manager");

            // As in the password overload, an unknown service id produces a null service that is
            // passed to the manager unchanged instead of raising an error here.
            var service = manager.Services.FirstOrDefault(s => s.ServiceId == serviceId);
            // The token overload of the manager's Login takes no extra flag, unlike the user name
            // and password path above.
            return manager.Login(service, authenticationToken);
        }

        /// <summary>
        /// Gets the instance of <see cref="IService"/>, which is qualified by current user's service.
        /// </summary>
        /// <param name="manager">target object</param>
        /// <returns>The instance of <see cref="IService"/>, or <c>null</c>.</returns>
        public static IService GetCurrentService(this IServiceManager manager)
        {
            if (manager == null) throw Error.ArgumentNull("manager");

            // CurrentUser is read once into a local so that the null check and the ServiceId read
            // see the same user object.
            var user = manager.CurrentUser;
            // With nobody signed in the id becomes null; the lookup below then matches only a
            // service whose ServiceId is null, which normally means the result is null.
            var serviceId = user == null ? null : user.ServiceId;
            // The first service with a matching id wins, so if two services share an id the later
            // one is never returned.
            return manager.Services.FirstOrDefault(s => s.ServiceId == serviceId);
        }

        /// <summary>
        /// Gets name of current Service
        /// </summary>
        /// <param name="manager">target object</param>
        /// <returns>string, It will return <c>null</c> if user is not logined.</returns>
        public static string GetCurrentServiceName(this IServiceManager manager)
        {
            if (manager == null) throw Error.ArgumentNull("manager");

            // This goes through GetCurrentService, so the result is null both when nobody is
            // signed in and when the user's service id matches no registered service.
            var service = manager.GetCurrentService();
            // A null here stands for "no current service", so callers cannot tell a missing
            // service apart from a service whose Name is itself null.
            return service == null ? null : service.Name;
        }

        /// <summary>
        /// Gets state file paths for current user.
        /// </summary>
        /// <param name="manager">target object</param>
        /// <param name="stateName">state name</param>
        /// <returns>path array</returns>
        public static string[] GetServiceStatePaths(this IServiceManager manager, string stateName)
        {
            if (manager == null) throw Error.ArgumentNull("manager");

            // CurrentUser is dereferenced without a check, so calling this while nobody is signed
            // in throws NullReferenceException rather than ArgumentNullException. The current
            // user's ServiceId is passed on as the explicit service id.
            return manager.GetServiceStatePaths(manager.CurrentUser.ServiceId, stateName);
        }

        /// <summary>
        /// Gets state file paths for current user.
        /// </summary>
        /// <param name="manager">target object</param>
        /// <param name="content">content object</param>
        /// <param name="stateName">state name</param>
        /// <returns>path array</returns>
        public static string[] GetContentStatePaths(this IServiceManager manager, IContent content, string stateName)
        {
            // Both arguments are checked before CurrentUser is touched, so a null manager or
            // content reports the argument instead of a failure caused by a missing user.
            if (manager == null) throw Error.ArgumentNull("manager");
            if (content == null) throw Error.ArgumentNull("content");

            // As with the service paths, a missing CurrentUser surfaces here as
            // NullReferenceException.
            return manager.GetContentStatePaths(manager.CurrentUser.ServiceId, content, stateName);
        }

        /// <summary>
        /// Gets state file paths for current user.
        /// </summary>
        /// <param name="manager">target object</param>
        /// <param name="content">content object</param>
        /// <param name="media">media object</param>
        /// <param name="stateName">state name</param>
        /// <returns>path array</returns>
        public static string[] GetMediaStatePaths(this IServiceManager manager, IContent content, IMedia media, string stateName)
        {
            // The three checks run in parameter order, so the first null argument is the one
            // reported.
            if (manager == null) throw Error.ArgumentNull("manager");
            if (content == null) throw Error.ArgumentNull("content");
            if (media == null) throw Error.ArgumentNull("media");

            // The content, media and state name are forwarded unchanged together with the current
            // user's service id; the path layout itself is built by the manager.
            return manager.GetMediaStatePaths(manager.CurrentUser.ServiceId, content, media, stateName);
        }

        /// <summary>
        /// Sets specified state into central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="repository"><see cref="IStateRepository"/> object</param>
        /// <param name="serviceId">service id</param>
        /// <param name="name">state name</param>
        /// <param name="state">state object</param>
        /// <param name="stateWriter">writer action. If omitted, formatter writes the state.</param>
        /// <remarks>
        /// <para>
        /// This only available in state is serializable.
        /// </para>
        /// <note type="note">
        /// <para>
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </para>
        /// </note>
        /// </remarks>
        /// <![CDATA[MyServiceState state;]]>
        /// <![CDATA[manager.SetServiceState(repository, "dummy", "state", state);]]>
        public static void SetServiceState<T>(this IServiceManager manager, IStateRepository repository, string serviceId, string name, T state, Action<Stream, T> stateWriter = null)
            where T : class
        {
            // Without a writer the repository serializes the state itself, which is why the docs
            // ask for a serializable state. With a writer the caller's code writes the stream, and
            // the repository only chooses where.
            if (stateWriter == null)
                repository.Set(state, manager.GetServiceStatePaths(serviceId, name));
            else
                repository.Set(state, stateWriter, manager.GetServiceStatePaths(serviceId, name));
        }

        /// <summary>
        /// Gets specified state from central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="repository"><see cref="IStateRepository"/> object</param>
        /// <param name="serviceId">service id</param>
        /// <param name="name">state name</param>
        /// <param name="stateReader">reader action. If omitted, formatter reads the state.</param>
        /// <returns>state object</returns>
        /// <remarks>
        /// <note type="note">
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state = manager.GetServiceState&lt;MyServiceState&gt;(repository, "dummy", "state");
        /// </code>
        public static T GetServiceState<T>(this IServiceManager manager, IStateRepository repository, string serviceId, string name, Func<Stream, T> stateReader = null)
            where T : class
        {
            // A custom reader has to match whatever format the writer used. A state saved with a
            // custom writer and read back through the default formatter, or the other way round,
            // is not expected to round-trip.
            if (stateReader != null)
                return repository.Get(stateReader, manager.GetServiceStatePaths(serviceId, name));
            else
                return repository.Get<T>(manager.GetServiceStatePaths(serviceId, name));
        }

        /// <summary>
        /// Sets specified state into central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="repository"><see cref="IStateRepository"/> object</param>
        /// <param name="serviceId">service id</param>
        /// <param name="content">content object</param>
        /// <param name="name">state name</param>
        /// <param name="state">state object</param>
        /// <param name="stateWriter">writer action. If omitted, formatter writes the state.</param>
        /// <remarks>
        /// <para>
        /// This only available in state is serializable.
        /// </para>
        /// <note type="note">
        /// <para>
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </para>        
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state;
        /// manager.SetServiceState(repository, "dummy", "state", state);
        /// </code>
        public static void SetContentState<T>(this IServiceManager manager, IStateRepository repository, string serviceId, IContent content, string name, T state, Action<Stream, T> stateWriter = null)
            where T : class
        {
            // The content state is written to the paths the manager gives for this service id,
            // content and name. Two different names on the same content therefore never share
            // storage, unless the manager maps them to the same paths.
            if (stateWriter == null)
                repository.Set(state, manager.GetContentStatePaths(serviceId, content, name));
            else
                repository.Set(state, stateWriter, manager.GetContentStatePaths(serviceId, content, name));
        }

        /// <summary>
        /// Gets specified state from central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="repository"><see cref="IStateRepository"/> object</param>
        /// <param name="serviceId">service id</param>
        /// <param name="content">content object</param>
        /// <param name="name">state name</param>
        /// <param name="stateReader">reader action. If omitted, formatter reads the state.</param>
        /// <returns>state object</returns>
        /// <remarks>
        /// <note type="note">
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state = manager.GetServiceState&lt;MyServiceState&gt;(repository, "dummy", "state");
        /// </code>
        public static T GetContentState<T>(this IServiceManager manager, IStateRepository repository, string serviceId, IContent content, string name, Func<Stream, T> stateReader = null)
            where T : class
        {
            // The reader choice mirrors SetContentState; use the same pairing of custom writer and
            // reader for a given name.
            if (stateReader != null)
                return repository.Get(stateReader, manager.GetContentStatePaths(serviceId, content, name));
            else
                return repository.Get<T>(manager.GetContentStatePaths(serviceId, content, name));
        }

        /// <summary>
        /// Sets specified state into central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="repository"><see cref="IStateRepository"/> object</param>
        /// <param name="serviceId">service id</param>
        /// <param name="content">content object</param>
        /// <param name="media">media object</param>
        /// <param name="name">state name</param>
        /// <param name="state">state object</param>
        /// <param name="stateWriter">writer action. If omitted, formatter writes the state.</param>
        /// <remarks>
        /// <para>
        /// This only available in state is serializable.
        /// </para>
        /// <note type="note">
        /// <para>
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </para>        
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state;
        /// manager.SetServiceState(repository, "dummy", "state", state);
        /// </code>
        public static void SetMediaState<T>(this IServiceManager manager, IStateRepository repository, string serviceId, IContent content, IMedia media, string name, T state, Action<Stream, T> stateWriter = null)
            where T : class
        {
            // No argument checks happen here; a null content or media is passed straight to the
            // manager's path lookup.
            if (stateWriter == null)
                repository.Set(state, manager.GetMediaStatePaths(serviceId, content, media, name));
            else
                repository.Set(state, stateWriter, manager.GetMediaStatePaths(serviceId, content, media, name));
        }

        /// <summary>
        /// Gets specified state from central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="repository"><see cref="IStateRepository"/> object</param>
        /// <param name="serviceId">service id</param>
        /// <param name="content">content object</param>
        /// <param name="media">media object</param>
        /// <param name="name">state name</param>
        /// <param name="stateReader">reader action. If omitted, formatter reads the state.</param>
        /// <returns>state object</returns>
        /// <remarks>
        /// <note type="note">
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state = manager.GetServiceState&lt;MyServiceState&gt;(repository, "dummy", "state");
        /// </code>
        public static T GetMediaState<T>(this IServiceManager manager, IStateRepository repository, string serviceId, IContent content, IMedia media, string name, Func<Stream, T> stateReader = null)
            where T : class
        {
            // The reader choice mirrors SetMediaState; the paths are rebuilt from the same
            // arguments, so identical inputs locate the state that was written.
            if (stateReader != null)
                return repository.Get(stateReader, manager.GetMediaStatePaths(serviceId, content, media, name));
            else
                return repository.Get<T>(manager.GetMediaStatePaths(serviceId, content, media, name));
        }

        /// <summary>
        /// Sets specified state into central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="repository"><see cref="IStateRepository"/> object</param>
        /// <param name="name">state name</param>
        /// <param name="state">state object</param>
        /// <param name="stateWriter">writer action. If omitted, formatter writes the state.</param>
        /// <remarks>
        /// <para>
        /// This only available in state is serializable.
        /// </para>
        /// <note type="note">
        /// <para>
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </para>        
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state;
        /// manager.SetServiceState(repository, "dummy", "state", state);
        /// </code>
        public static void SetServiceState<T>(this IServiceManager manager, IStateRepository repository, string name, T state, Action<Stream, T> stateWriter = null)
            where T : class
        {
            // The current user's service id is resolved on every call, so state written before and
            // after switching user or service lands in different places. Calling this with nobody
            // signed in throws NullReferenceException.
            manager.SetServiceState<T>(repository, manager.CurrentUser.ServiceId, name, state, stateWriter);
        }

        /// <summary>
        /// Gets specified state from central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="repository"><see cref="IStateRepository"/> object</param>
        /// <param name="name">state name</param>
        /// <param name="stateReader">reader action. If omitted, formatter reads the state.</param>
        /// <returns>state object</returns>
        /// <remarks>
        /// <note type="note">
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state = manager.GetServiceState&lt;MyServiceState&gt;(repository, "dummy", "state");
        /// </code>
        public static T GetServiceState<T>(this IServiceManager manager, IStateRepository repository, string name, Func<Stream, T> stateReader = null)
            where T : class
        {
            // The service id comes from the user signed in at the moment of the call, so after a
            // change of user the state saved earlier under the old service is not found.
            return manager.GetServiceState<T>(repository, manager.CurrentUser.ServiceId, name, stateReader);
        }

        /// <summary>
        /// Sets specified state into central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="repository"><see cref="IStateRepository"/> object</param>
        /// <param name="content">content object</param>
        /// <param name="name">state name</param>
        /// <param name="state">state object</param>
        /// <param name="stateWriter">writer action. If omitted, formatter writes the state.</param>
        /// <remarks>
        /// <para>
        /// This only available in state is serializable.
        /// </para>
        /// <note type="note">
        /// <para>
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </para>        
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state;
        /// manager.SetServiceState(repository, "dummy", "state", state);
        /// </code>
        public static void SetContentState<T>(this IServiceManager manager, IStateRepository repository, IContent content, string name, T state, Action<Stream, T> stateWriter = null)
            where T : class
        {
            // Same defaulting as the service overload: CurrentUser must not be null.
            manager.SetContentState<T>(repository, manager.CurrentUser.ServiceId, content, name, state, stateWriter);
        }

        /// <summary>
        /// Gets specified state from central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="repository"><see cref="IStateRepository"/> object</param>
        /// <param name="content">content object</param>
        /// <param name="name">state name</param>
        /// <param name="stateReader">reader action. If omitted, formatter reads the state.</param>
        /// <returns>state object</returns>
        /// <remarks>
        /// <note type="note">
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state = manager.GetServiceState&lt;MyServiceState&gt;(repository, "dummy", "state");
        /// </code>
        public static T GetContentState<T>(this IServiceManager manager, IStateRepository repository, IContent content, string name, Func<Stream, T> stateReader = null)
            where T : class
        {
            // The current user's service scopes the lookup; a missing user throws before the
            // repository is touched.
            return manager.GetContentState<T>(repository, manager.CurrentUser.ServiceId, content, name, stateReader);
        }

        /// <summary>
        /// Sets specified state into central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="repository"><see cref="IStateRepository"/> object</param>
        /// <param name="content">content object</param>
        /// <param name="media">media object</param>
        /// <param name="name">state name</param>
        /// <param name="state">state object</param>
        /// <param name="stateWriter">writer action. If omitted, formatter writes the state.</param>
        /// <remarks>
        /// <para>
        /// This only available in state is serializable.
        /// </para>
        /// <note type="note">
        /// <para>
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </para>        
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state;
        /// manager.SetServiceState(repository, "dummy", "state", state);
        /// </code>
        public static void SetMediaState<T>(this IServiceManager manager, IStateRepository repository, IContent content, IMedia media, string name, T state, Action<Stream, T> stateWriter = null)
            where T : class
        {
            // CurrentUser must not be null. No other argument is checked before the call is
            // delegated.
            manager.SetMediaState<T>(repository, manager.CurrentUser.ServiceId, content, media, name, state, stateWriter);
        }

        /// <summary>
        /// Gets specified state from central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="repository"><see cref="IStateRepository"/> object</param>
        /// <param name="content">content object</param>
        /// <param name="media">media object</param>
        /// <param name="name">state name</param>
        /// <param name="stateReader">reader action. If omitted, formatter reads the state.</param>
        /// <returns>state object</returns>
        /// <remarks>
        /// <note type="note">
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state = manager.GetServiceState&lt;MyServiceState&gt;(repository, "dummy", "state");
        /// </code>
        public static T GetMediaState<T>(this IServiceManager manager, IStateRepository repository, IContent content, IMedia media, string name, Func<Stream, T> stateReader = null)
            where T : class
        {
            // The service id is taken from the signed-in user at call time.
            return manager.GetMediaState<T>(repository, manager.CurrentUser.ServiceId, content, media, name, stateReader);
        }

        /// <summary>
        /// Sets specified state into central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="serviceId">service id</param>
        /// <param name="name">state name</param>
        /// <param name="state">state object</param>
        /// <param name="stateWriter">writer action. If omitted, formatter writes the state.</param>
        /// <remarks>
        /// <para>
        /// This only available in state is serializable.
        /// </para>
        /// <note type="note">
        /// <para>
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </para>
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state;
        /// manager.SetServiceState("dummy", "state", state);
        /// </code>
        public static void SetServiceState<T>(this IServiceManager manager, string serviceId, string name, T state, Action<Stream, T> stateWriter = null)
            where T : class
        {
            // The repository is looked up from the application service registry on every call
            // rather than cached, so a repository registered later is picked up.
            var repository = ApplicationServiceManager.Get<IStateRepository>();
            // With no IStateRepository registered the call fails with InvalidOperation instead of
            // passing a null repository further down.
            if (repository == null) throw Error.InvalidOperation();

            // From here on this is the same as the overload that takes an explicit repository.
            manager.SetServiceState<T>(repository, serviceId, name, state, stateWriter);
        }

        /// <summary>
        /// Gets specified state from central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="serviceId">service id</param>
        /// <param name="name">state name</param>
        /// <param name="stateReader">reader action. If omitted, formatter reads the state.</param>
        /// <returns>state object</returns>
        /// <remarks>
        /// <note type="note">
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state = manager.GetServiceState&lt;MyServiceState&gt;("dummy", "state");
        /// </code>
        public static T GetServiceState<T>(this IServiceManager manager, string serviceId, string name, Func<Stream, T> stateReader = null)
            where T : class
        {
            // A registry lookup on every call; a missing registration throws InvalidOperation
            // instead of returning null state.
            var repository = ApplicationServiceManager.Get<IStateRepository>();
            if (repository == null) throw Error.InvalidOperation();

            // The caller's serviceId is used as given, with no check that it matches the current
            // user.
            return manager.GetServiceState<T>(repository, serviceId, name, stateReader);
        }

        /// <summary>
        /// Sets specified state into central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="serviceId">service id</param>
        /// <param name="content">content object</param>
        /// <param name="name">state name</param>
        /// <param name="state">state object</param>
        /// <param name="stateWriter">writer action. If omitted, formatter writes the state.</param>
        /// <remarks>
        /// <para>
        /// This only available in state is serializable.
        /// </para>
        /// <note type="note">
        /// <para>
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </para>
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state;
        /// manager.SetServiceState("dummy", "state", state);
        /// </code>
        public static void SetContentState<T>(this IServiceManager manager, string serviceId, IContent content, string name, T state, Action<Stream, T> stateWriter = null)
            where T : class
        {
            // A missing repository registration is reported before any path is computed.
            var repository = ApplicationServiceManager.Get<IStateRepository>();
            if (repository == null) throw Error.InvalidOperation();

            // The content argument is not checked here; it goes straight to the repository
            // overload.
            manager.SetContentState<T>(repository, serviceId, content, name, state, stateWriter);
        }

        /// <summary>
        /// Gets specified state from central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="serviceId">service id</param>
        /// <param name="content">content object</param>
        /// <param name="name">state name</param>
        /// <param name="stateReader">reader action. If omitted, formatter reads the state.</param>
        /// <returns>state object</returns>
        /// <remarks>
        /// <note type="note">
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state = manager.GetServiceState&lt;MyServiceState&gt;("dummy", "state");
        /// </code>
        public static T GetContentState<T>(this IServiceManager manager, string serviceId, IContent content, string name, Func<Stream, T> stateReader = null)
            where T : class
        {
            // Fails with InvalidOperation when no repository is registered.
            var repository = ApplicationServiceManager.Get<IStateRepository>();
            if (repository == null) throw Error.InvalidOperation();

            // The result is whatever the repository returns for these paths.
            return manager.GetContentState<T>(repository, serviceId, content, name, stateReader);
        }

        /// <summary>
        /// Sets specified state into central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="serviceId">service id</param>
        /// <param name="content">content object</param>
        /// <param name="media">media object</param>
        /// <param name="name">state name</param>
        /// <param name="state">state object</param>
        /// <param name="stateWriter">writer action. If omitted, formatter writes the state.</param>
        /// <remarks>
        /// <para>
        /// This only available in state is serializable.
        /// </para>
        /// <note type="note">
        /// <para>
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </para>        
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state;
        /// manager.SetServiceState("dummy", "state", state);
        /// </code>
        public static void SetMediaState<T>(this IServiceManager manager, string serviceId, IContent content, IMedia media, string name, T state, Action<Stream, T> stateWriter = null)
            where T : class
        {
            // The repository is resolved per call, as in the other registry-based overloads.
            var repository = ApplicationServiceManager.Get<IStateRepository>();
            if (repository == null) throw Error.InvalidOperation();

            // Delegates to the explicit-repository overload with the same arguments.
            manager.SetMediaState<T>(repository, serviceId, content, media, name, state, stateWriter);
        }

        /// <summary>
        /// Gets specified state from central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="serviceId">service id</param>
        /// <param name="content">content object</param>
        /// <param name="media">media object</param>
        /// <param name="name">state name</param>
        /// <param name="stateReader">reader action. If omitted, formatter reads the state.</param>
        /// <returns>state object</returns>
        /// <remarks>
        /// <note type="note">
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state = manager.GetServiceState&lt;MyServiceState&gt;("dummy", "state");
        /// </code>
        public static T GetMediaState<T>(this IServiceManager manager, string serviceId, IContent content, IMedia media, string name, Func<Stream, T> stateReader = null)
            where T : class
        {
            // Throws InvalidOperation when no repository is registered.
            var repository = ApplicationServiceManager.Get<IStateRepository>();
            if (repository == null) throw Error.InvalidOperation();

            // Reads from the paths built for this service, content, media and name.
            return manager.GetMediaState<T>(repository, serviceId, content, media, name, stateReader);
        }

        /// <summary>
        /// Sets specified state into central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="name">state name</param>
        /// <param name="state">state object</param>
        /// <param name="stateWriter">writer action. If omitted, formatter writes the state.</param>
        /// <remarks>
        /// <para>
        /// This only available in state is serializable.
        /// </para>
        /// <note type="note">
        /// <para>
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </para>        
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state;
        /// manager.SetServiceState("state", state);
        /// </code>
        public static void SetServiceState<T>(this IServiceManager manager, string name, T state, Action<Stream, T> stateWriter = null)
            where T : class
        {
            // CurrentUser is read before the repository lookup in the called overload, so with
            // nobody signed in the error is NullReferenceException, even if no repository is
            // registered.
            manager.SetServiceState<T>(manager.CurrentUser.ServiceId, name, state, stateWriter);
        }

        /// <summary>
        /// Gets specified state from central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="name">state name</param>
        /// <param name="stateReader">reader action. If omitted, formatter reads the state.</param>
        /// <returns>state object</returns>
        /// <remarks>
        /// <note type="note">
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state = manager.GetServiceState&lt;MyServiceState&gt;("state");
        /// </code>
        public static T GetServiceState<T>(this IServiceManager manager, string name, Func<Stream, T> stateReader = null)
            where T : class
        {
            // The user's service id is read first, so a missing user fails before a missing
            // repository does.
            var serviceId = manager.CurrentUser.ServiceId;
            // Unlike SetServiceState, the repository is resolved inline here instead of delegating
            // to the serviceId overload; the behavior is the same.
            var repository = ApplicationServiceManager.Get<IStateRepository>();
            if (repository == null) throw Error.InvalidOperation();

            return manager.GetServiceState<T>(repository, serviceId, name, stateReader);
        }

        /// <summary>
        /// Sets specified state into central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="content">content object</param>
        /// <param name="name">state name</param>
        /// <param name="state">state object</param>
        /// <param name="stateWriter">writer action. If omitted, formatter writes the state.</param>
        /// <remarks>
        /// <para>
        /// This only available in state is serializable.
        /// </para>
        /// <note type="note">
        /// <para>
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </para>        
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state;
        /// manager.SetServiceState("state", state);
        /// </code>
        public static void SetContentState<T>(this IServiceManager manager, IContent content, string name, T state, Action<Stream, T> stateWriter = null)
            where T : class
        {
            // With nobody signed in this throws NullReferenceException before any repository
            // lookup.
            manager.SetContentState<T>(manager.CurrentUser.ServiceId, content, name, state, stateWriter);
        }

        /// <summary>
        /// Gets specified state from central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="content">content object</param>
        /// <param name="name">state name</param>
        /// <param name="stateReader">reader action. If omitted, formatter reads the state.</param>
        /// <returns>state object</returns>
        /// <remarks>
        /// <note type="note">
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state = manager.GetServiceState&lt;MyServiceState&gt;("state");
        /// </code>
        public static T GetContentState<T>(this IServiceManager manager, IContent content, string name, Func<Stream, T> stateReader = null)
            where T : class
        {
            // The missing-user failure comes before the repository check.
            var serviceId = manager.CurrentUser.ServiceId;
            var repository = ApplicationServiceManager.Get<IStateRepository>();
            if (repository == null) throw Error.InvalidOperation();

            return manager.GetContentState<T>(repository, serviceId, content, name, stateReader);
        }

        /// <summary>
        /// Sets specified state into central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="content">content object</param>
        /// <param name="media">media object</param>
        /// <param name="name">state name</param>
        /// <param name="state">state object</param>
        /// <param name="stateWriter">writer action. If omitted, formatter writes the state.</param>
        /// <remarks>
        /// <para>
        /// This only available in state is serializable.
        /// </para>
        /// <note type="note">
        /// <para>
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </para>        
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state;
        /// manager.SetServiceState("state", state);
        /// </code>
        public static void SetMediaState<T>(this IServiceManager manager, IContent content, IMedia media, string name, T state, Action<Stream, T> stateWriter = null)
            where T : class
        {
            // CurrentUser must be non-null; its service id scopes the media state.
            manager.SetMediaState<T>(manager.CurrentUser.ServiceId, content, media, name, state, stateWriter);
        }

        /// <summary>
        /// Gets specified state from central state repository.
        /// </summary>
        /// <typeparam name="T">type of state</typeparam>
        /// <param name="manager">target object</param>
        /// <param name="content">content object</param>
        /// <param name="media">media object</param>
        /// <param name="name">state name</param>
        /// <param name="stateReader">reader action. If omitted, formatter reads the state.</param>
        /// <returns>state object</returns>
        /// <remarks>
        /// <note type="note">
        /// If specified state name doesn't contain '.', automatically extension ('.dat') is added at the end of file.
        /// </note>
        /// </remarks>
        /// <code>
        /// MyServiceState state = manager.GetServiceState&lt;MyServiceState&gt;("state");
        /// </code>
        public static T GetMediaState<T>(this IServiceManager manager, IContent content, IMedia media, string name, Func<Stream, T> stateReader = null)
            where T : class
        {
            // A missing user is detected first, a missing repository second.
            var serviceId = manager.CurrentUser.ServiceId;
            var repository = ApplicationServiceManager.Get<IStateRepository>();
            if (repository == null) throw Error.InvalidOperation();

            return manager.GetMediaState<T>(repository, serviceId, content, media, name, stateReader);
        }
    }
}
