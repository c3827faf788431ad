/*
 * Shows a master-details page whose view model, created with the page, loads its data once the
 * page has loaded, passing it the current view state of the page's master-details control.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

using CalleRex.ViewModels;
using System;
using CalleRex.Core.Models;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.FileProperties;
using CalleRex.Core;

namespace CalleRex.Views
{
    public sealed partial class MasterDetailPage : Page
    {
        public MasterDetailViewModel ViewModel { get; } = new MasterDetailViewModel();

        public MasterDetailPage()
        {
            this.InitializeComponent();
            // Loading waits for Loaded, so it runs after InitializeComponent has built the named
            // control.
            this.Loaded += MasterDetailPage_Loaded;
        }

       private async void MasterDetailPage_Loaded(object sender, RoutedEventArgs e)
        {
            
            await ViewModel.LoadDataAsync(MasterDetailsViewControl.ViewState);
        }


    }
}
