/*
 * Window that takes the content entries to transfer and passes them to its TransferPageModel data
 * context. It closes itself when the model raises PropertyChanged for "PageClose".
 */
namespace Allavik.ELibrary.Views.Transfer
{
    using System.Windows;
    using Allavik.ELibrary.ViewModels.Transfer;
    using Allavik.ELibrary.Models.Components;

    public partial class TransferPage : Window
    {
        /// <summary>
        /// Passing null makes InitContent do nothing, so the window keeps whatever state its model
        /// already has.
        /// </summary>
        public TransferPage() : this(null)
        {
        }

        public TransferPage(ContentEntry[] contents) : base()
        {
            InitializeComponent();
            
            InitContent(contents);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            TransferPageModel model = this.DataContext as TransferPageModel;
            // Runs after the base closing logic, each time the window raises OnClosing.
            model.SetFreeEvent();    
        }

        private void InitContent(ContentEntry[] contents)
        {
            // Items are created only when the XAML has already set a DataContext, which happens
            // during InitializeComponent.
            if (this.DataContext != null && contents != null)
            {
                TransferPageModel model = this.DataContext as TransferPageModel;
                if (model != null)
                {
                    model.CreateContentItem(contents);
                    // Removing before adding keeps the handler subscribed once, even if
                    // InitContent runs more than once against the same model.
                    model.PropertyChanged -= OnModelPropertyChanged;
                    model.PropertyChanged += OnModelPropertyChanged;
                }
            }
        }
        private void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs ev)
        {
            // The model asks the window to close by raising a change notification for the
            // "PageClose" name.
            if (ev.PropertyName == "PageClose")
            {
                Close();
            }
        }
    }

}
