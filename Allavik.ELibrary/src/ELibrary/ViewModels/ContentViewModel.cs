/*
 * Wraps a content rental for display: media-type flags, remaining rental days, a cover image
 * fetched in the background, and the OpenMedia and Transfer commands. The protected constructor
 * binds the rental and its content, and the members below look them up by interface through
 * Model<T>(). Each command's CanExecute and Execute handlers share one name constant, and
 * OpenMedia turns its Type parameter into closed generic calls of HasMedia or OpenMediaOfType by
 * reflection. The parameterless constructor serves only the designer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Allavik.Pattern.Mvvm;
using Allavik.ELibrary.Models;
using Allavik.ELibrary.Models.Service;
using Allavik.ELibrary.Models.Components;
using System.Reflection;
using System.Linq.Expressions;
using System.ComponentModel;
using Allavik.Pattern.Mvvm.ApplicationServices;

namespace Allavik.ELibrary.ViewModels
{
	public abstract class ContentViewModel : ViewModel {

		public const string OpenMediaCommandName = "OpenMedia";
		public const string TransferCommandName = "Transfer";

		#region Fields
		private ImageSource coverImageSource;
		#endregion // Fields

		#region Constructors
		/// <summary>
		/// Outside design mode this constructor throws, so runtime code must pass a rental; the
		/// sample object it binds implements both IContent and IContentRental, and its Content
		/// property returns itself.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ContentViewModel() {
			if (!IsInDesignMode) {
				throw Error.InvalidOperation();
			}

			var now = DateTime.Now;
			var content = new DesignTimeContent {
				Rent = now.AddDays(-6),
				Expiration = now.AddDays(1),
				Title = "제목",
				SubTitle = "부제목",
				Author = "작가",
				Translator = "번역",
				Publisher = "출판사",
				Media = new IMedia[] {
					new DesignTimeMedia {
						PlayTime = TimeSpan.FromMinutes(5)
					}
				}
			};
			this.Bind(content);
		}

		protected ContentViewModel(IContentRental rental) {
			if (rental == null) {
				throw Error.ArgumentNull("rental");
			}
			this.coverImageSource = null;
			this.Bind(rental);
			this.Bind(rental.Content);
		}
		#endregion // Constructors

		#region Properties
		public ImageSource CoverImageSource {
			get {
				if (IsInDesignMode) {
					return null;
				}
				// While no image is cached, a read starts a background fetch and returns null at
				// once. When the fetch yields a non-null image, DispatchIfNeed assigns it through
				// the private setter, which raises the change that makes bindings read again. A
				// read made before that finishes starts another fetch.
				if (this.coverImageSource == null) {
					var serviceAgency = ApplicationServiceManager.Get<IServiceManager>();
					var content = this.Model<IContent>();
					Task.Factory.StartNew(() => {
						var image = serviceAgency.GetCoverArt(content);
						if (image != null) {
							image.DispatchIfNeed(() => this.CoverImageSource = image);
						}
					});
				}
				return this.coverImageSource;
			}
			private set {
				if (this.coverImageSource == value) {
					return;
				}
				this.coverImageSource = value;
				OnPropertyChanged(() => this.CoverImageSource);
			}
		}
		#endregion // Properties

		#region Methods
		#region CanExecute
		/// <summary>
		/// Reports false when no content is bound, and otherwise defers to the content's own
		/// HasMedia&lt;T&gt;; the flags below and CanOpenMedia all go through here.
		/// </summary>
		public bool HasMedia<T>() where T : IMedia {
			var content = this.Model<IContent>();
			return content != null && content.HasMedia<T>();
		}
		#endregion // CanExecute
		
		#region BookAccessor
		public bool HasBookMedia {
			get { return this.HasMedia<IBook>(); }
		}
		#endregion // BookAccessor
		
		#region PlayableAccessor
		public bool HasPlayableMedia {
			get { return this.HasMedia<IPlayable>(); }
		}
		
		public bool HasAudioMedia {
			get { return this.HasMedia<IAudio>(); }
		}
		
		public bool HasVideoMedia {
			get { return this.HasMedia<IVideo>(); }
		}
		
		public bool HasFlashMedia {
			get { return this.HasMedia<IFlash>(); }
		}
		#endregion // PlayableAccessor
		
		#region Display
		public int? RemainingTime {
			get {
				var rental = this.Model<IContentRental>();
				var expiration = rental != null ? rental.Expiration : null;
				if (expiration == null) {
					return null;
				}
				// TimeSpan.Days truncates toward zero, and then one is added. With 1 day 5 hours
				// left the result is 2, and with 3 hours left it is 1. At 3 hours past expiry it
				// is also 1, because Days is 0, and at 30 hours past it is 0.
				return (expiration.Value - DateTime.Now).Days + 1;
			}
		}
		
		public bool IsNotFree {
			get {
				var remainingTime = this.RemainingTime;
				// True only for a known value below 2, that is 1 or less; a null value fails both
				// the lifted comparison and the null test, which gives false.
				if (!(remainingTime < 2.00 && remainingTime != null)) {
					return false;
				}
				return true;
			}
		}
		#endregion // Display
		
		#region Execute
		public void OpenMediaOfType<T>() where T : IMedia {
			var mediaPresenter = ApplicationServiceManager.Get<IMediaPresenter>();
			if (mediaPresenter == null) {
				return;
			}

			var rental = this.Model<IContentRental>();
			var media = rental.Content.Media<T>().FirstOrDefault();
			if (media == null) {
				return;
			}
			var progressContext = new ProgressViewModel { Header = rental.Content.Title };
			
			var busyIndicator = ApplicationServiceManager.Get<IBusyIndicator>();
			// A using block accepts a null resource, so Present still runs when there is no busy
			// indicator; otherwise the indicator request is disposed as soon as Present returns or
			// throws.
			using (busyIndicator == null ? null : busyIndicator.Request(progressContext)) {
				mediaPresenter.Present(rental, media, progressContext);
			}		
		}
		#endregion // Execute
		#endregion // Methods
		
		#region OpenMediaCommand
		/// <summary>
		/// Static and shared by all instances: maps a media type to the closed HasMedia&lt;T&gt;
		/// method, so repeated CanExecute queries do not rebuild it.
		/// </summary>
		private static Dictionary<Type, MethodInfo> hasMediaCache = new Dictionary<Type, MethodInfo>();
		
		[CanExecute(CommandName = OpenMediaCommandName)]
        private bool CanOpenMedia(object parameter, CommandQueryContext context) {
            if (ViewModel.IsInDesignMode) {
				return true;
			}
			
			var mediaType = parameter as Type ?? typeof(IMedia);
			// Types outside IMedia are refused here because MakeGenericMethod would throw on the
			// IMedia constraint of HasMedia; a null or non-Type parameter falls back to IMedia,
			// which matches any media.
			if (!typeof(IMedia).IsAssignableFrom(mediaType)) {
				return false;
			}
			
			MethodInfo method;
			if (!hasMediaCache.TryGetValue(mediaType, out method)) {
				var hasMedia = this.GetType().GetMethod("HasMedia");
				method = hasMedia.MakeGenericMethod(mediaType);
				hasMediaCache[mediaType] = method;
			}
			return (bool)method.Invoke(this, null);
        }
		
        [Execute(CommandName = OpenMediaCommandName, AsyncMode = AsyncMode.Async)]
        private void ExecuteOpenMedia(object parameter, CommandContext context) {
            if (ViewModel.IsInDesignMode) {
				return;
			}

			var mediaType = parameter as Type ?? typeof(IMedia);
			var method = this.GetType().GetMethod("OpenMediaOfType");
			var genericMethod = method.MakeGenericMethod(mediaType);
			genericMethod.Invoke(this, null);
        }

		public ICommand OpenMedia {
			get;
			set;
		}
		#endregion // OpenMediaCommand
		
		#region TransferCommand
		#region CanExecute
		[CanExecute(CommandName = TransferCommandName)]
        private bool CanTransfer(object parameter, CommandQueryContext context) {
			var content = this.Model<IContent>();
			var transfer = ApplicationServiceManager.Get<IContentTransfer>();
			var deviceManager = ApplicationServiceManager.Get<IDeviceManager>();
			// Transfer is possible only with a transfer service, a device manager with a current
			// device, and at least one media item that this device accepts for this content.
			return transfer != null &&
				deviceManager != null && deviceManager.Device != null &&
                content.Media.Any(m => deviceManager.Device.CanTransfer(content, m));
        }
		#endregion // CanExecute
		
		#region Execute
		[Execute(CommandName = TransferCommandName)]
        private void ExecuteTransfer(object parameter, CommandContext context) {
			var transfer = ApplicationServiceManager.Get<IContentTransfer>();
			// Sends exactly one entry. The cover is read from the field rather than from the
			// property, so it is null if the image has not arrived yet, and no fetch is started.
			transfer.Transfer(
				new[] {
					new ContentEntry(this.Model<IContentRental>(), this.coverImageSource),
				}
			);
        }
		
		public ICommand Transfer {
			get;
			set;
		}
		#endregion // Execute
		#endregion // TransferCommand
		
		#region Design-Mode
		#region DesignTimeMedia
		private class DesignTimeMedia : IPdfBook, IEpubBook, IBook, IVideo, IAudio, IFlash, IVisual, IPlayable, IMedia {
			public object MediaId { get; set; }
			public object Version { get; set; }
			public long Size { get; set; }
			public string TypeExtension { get; set; }
			public TimeSpan PlayTime { get; set; }
			public string DrmProvider { get; set; }
		}
		#endregion // DesignTimeMedia
		
		#region DesignTimeContent
		private class DesignTimeContent : IContent, IContentRental {
			#region IContent Members
			public object ContentId { get; set; }
			public string Title { get; set; }
			public string SubTitle { get; set; }
			public string Author { get; set; }
			public string Translator { get; set; }
			public string Publisher { get; set; }
			public DateTime? PublishDate { get; set; }		
			public IEnumerable<IMedia> Media { get; set; }
			#endregion // IContent Members
			
			#region IContentRental Members
			public object RentalId { get; set; }
			public DateTime? Rent { get; set; }
			public DateTime? Expiration { get; set; }
			#endregion // IContentRental Members
			
			public IContent Content {
				get { return this; }
			}			
		}
		#endregion // DesignTimeContent
		#endregion // Design-Mode
    }
}
