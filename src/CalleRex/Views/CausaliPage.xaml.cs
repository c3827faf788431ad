/*
 * Shows the Causale list through the view model held by App.Manager, reloading recent items each
 * time the page is navigated to. App bar buttons and list clicks either trigger a reload or open
 * EditCausalePage with a Causale as the navigation parameter.
 */
using CalleRex.Core.Models;
using CalleRex.Services;
using CalleRex.ViewModels;
using System;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;
 
namespace CalleRex.Views
{
    public sealed partial class CausaliPage : Page
    {
        public CausaliViewModel ViewModel { get; set; }
 
        public CausaliPage()
        {            
            this.InitializeComponent();
            // The view model is taken from App.Manager rather than constructed, so the page binds
            // to whatever object that property returns.
            ViewModel = App.Manager.Causali;
        }
 
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Runs on every arrival at the page, including returns from the edit page; the
            // null-conditional skips loading when the command is unset.
            ViewModel.LoadLastItemsCommand?.Execute(null);
            base.OnNavigatedTo(e);
        }

        private async void AppBarButton_Click(object sender, RoutedEventArgs e)
        {            
            // Buttons are told apart by their Label text; a label matched by no branch does
            // nothing.
            if (sender is AppBarButton button)
            {
                if (button.Label == "Nuovo")
                {
                    // The new GUID and IsNew = true set this item apart from the ones passed by a
                    // list click.
                    Causale nuovo = new Causale() { Id = Guid.NewGuid().ToString(), IsNew = true };
                    NavigationService.Navigate(typeof(EditCausalePage), nuovo);
                }
                else if (button.Label == "Aggiorna")
                {
                    ViewModel.LoadItemsCommand?.Execute(null);
                }
                else if (button.Label == "Stampa")
                {
                    var dialog = new MessageDialog("Funzione non ancora disponibile.");
                    dialog.Commands.Add(new UICommand("OK"));
                    await dialog.ShowAsync();
                }
            }            
        }

        private void ItemListView_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (e.ClickedItem is Causale causale)
            {
                // The edit page receives the result of Duplica, not the clicked list item itself.
                NavigationService.Navigate(typeof(EditCausalePage), ViewModel.Duplica(causale));
            }            
        }
    }
}
