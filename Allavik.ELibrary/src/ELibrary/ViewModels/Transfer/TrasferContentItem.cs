/*
 * Wraps one rented content entry as a bindable item for a transfer list, exposing its title,
 * cover, list position, transfer status and the media formats it can be sent in. The constructor
 * derives the formats once from the entry's media and the supported-type flags. Index and Status
 * raise PropertyChanged, while the media properties do not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Allavik.ELibrary.Models.Components;
using System.Windows.Media;
using Allavik.ELibrary.Models.Service;

namespace Allavik.ELibrary.ViewModels.Transfer
{
    public class TrasferContentItem : INotifyPropertyChanged
    {
        private int index;
        private TrasferStatus status;
        private List<string> mediaList = new List<string>();
        /// <summary>
        /// Left as "ePUB" when only ePUB media match, since only a PDF match overwrites it.
        /// </summary>
        private string mediaType = "ePUB";

        public TrasferContentItem(ContentEntry source, int index, SupportedMediaTypes type)
        {
            // Source must be set before InitMedia, which reads it.
            Source = source;
            Index = index;
            InitMedia(type);
        }

        public ContentEntry Source { get; set; }

        public int Index
        {
            get { return index; }
            set
            {
                // Raises no event when the value is unchanged.
                if (index == value)
                    return;

                index = value;
                RaisePropertyChanged("Index");
            }
        }

        public string Title { 
            get 
            {
                return Source.Rental.Content.Title;
            } 
        }

        public TrasferStatus Status
        {
            get { return status; }
            set
            {
                // Unlike Index, raises the event on every set, even with the same value.
                status = value;
                RaisePropertyChanged("Status");
            }
        }

        public List<string> MediaList {
            get {
                return mediaList;
            }
            set {
                mediaList = value;
            }
        }

        public String MediaType
        {
            get { return mediaType; }
            set {
                mediaType = value;
            }
        }

        public ImageSource BookCoverImage
        {
            get
            {
                if (this.Source != null)
                    return this.Source.CoverImageSource;

                return null;
            }
        }

        private void InitMedia(SupportedMediaTypes type) {
            foreach (IMedia mi in Source.Rental.Content.Media)
            {
                // With one PDF and one ePUB medium and both flags set, MediaList becomes
                // ["PDF","ePUB"] and MediaType "PDF". With only the ePUB flag set, the list is
                // ["ePUB"] and MediaType stays "ePUB".
                if (mi is IPdfBook && (type & SupportedMediaTypes.PDF) == SupportedMediaTypes.PDF)
                {
                    MediaList.Add("PDF");
                    MediaType = "PDF";
                } else if (mi is IEpubBook && (type & SupportedMediaTypes.ePUB) == SupportedMediaTypes.ePUB)
                {
                    MediaList.Add("ePUB");
                }
            }

            // When nothing matched, MediaType becomes empty instead of the default.
            if(mediaList.Count <1)
                mediaType = string.Empty;
        }

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // The local copy keeps the null check and the call on the same delegate.
            var handler = this.PropertyChanged;

            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
