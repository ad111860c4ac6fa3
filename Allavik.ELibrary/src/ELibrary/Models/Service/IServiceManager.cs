/*
 * Declares a service contract that raises property-change notifications and exposes services, the
 * current user, content rentals, notifications and supported device models. Login has two
 * overloads: one takes a user name and password, and the other takes an authentication token,
 * which IssueAuthenticationToken can supply as a string. The path helpers return string arrays
 * that fit the params string[] paths parameter of IStateRepository and the path array of
 * IApplicationGlobalObjectManager.SaveToRepository.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

using Allavik.Pattern.Mvvm;
using Allavik.Pattern.Mvvm.ApplicationServices;
using Allavik.ELibrary.Models.Components;

namespace Allavik.ELibrary.Models.Service
{
    public interface IServiceManager : IApplicationService, INotifyPropertyChanged
    {
        IEnumerable<IService> Services { get; }

        IIdentity CurrentUser { get; }

        IEnumerable<IContentRental> ContentRentals { get; }

        IEnumerable<INotification> Notifications { get; }

        IEnumerable<IDeviceModelDescriptor> SupportedDeviceModels { get; }

        void UpdateServices();

        /// <summary>
        /// isEncrypt is optional and is true when a caller leaves it out.
        /// </summary>
        LoginResult Login(IService service, string userName, string password, bool isEncrypt = true);

        LoginResult Login(IService service, string authenticationToken);

        string IssueAuthenticationToken();

        void Logout();

        ImageSource GetCoverArt(IContent content);

        void RefreshContentRentals();

        /// <summary>
        /// Returns a string and takes the same progress monitor type as IDevice.Transfer and
        /// IMediaPresenter.Present.
        /// </summary>
        string DownloadMediaIfNeed(
            IContent content,
            IMedia media,
            IProgressMonitor progress);

        /// <summary>
        /// 指定されたコンテンツが使用済みであるかどうかを判定します．
        /// </summary>
        /// <param name="content">使用済みかどうかを調べるコンテンツ．</param>
        /// <returns>指定されたコンテンツが使用済みならば<c>true</c>，指定されていなければ<c>false</c>．</returns>
        bool IsContentUsed(IContent content);

        void MarkContentAsUsed(IContent content);

        void MarkNotificationAsRead(INotification notification);

        void RemoveNotification(INotification notification);

        /// <summary>
        /// グローバルアクセス可能なステートの書き込み/読み込みに使用する場所を取得します．
        /// </summary>
        string[] GetServiceStatePaths(string serviceId, string stateName);

        /// <summary>
        /// コンテンツ固有のステートの書き込み/読み込みに使用する場所を取得します．
        /// </summary>
        string[] GetContentStatePaths(string serviceId, IContent content, string stateName);

        /// <summary>
        /// メディア固有のステートの書き込み/読み込みに使用する場所を取得します．
        /// </summary>
        string[] GetMediaStatePaths(string serviceId, IContent content, IMedia media, string stateName);
        /// <summary>
        /// Identifies the item by a numeric rental id and two barcode strings rather than by an
        /// IContentRental object.
        /// </summary>
        void ReturnContent(int rentalId, string barcode, string subBarcode);
    }
}
