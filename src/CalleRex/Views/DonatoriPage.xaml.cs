/*
 * Shows the donor list held by the shared App.Manager.Donatori view model and routes app bar
 * commands, item clicks and searches from it. A non-empty navigation parameter puts the page in
 * selection mode, where clicking a donor just goes back instead of opening the editor. Search and
 * the sort toggle both rebuild itemListView.ItemsSource, and printing sends that current, possibly
 * filtered, sequence on.
 */
using System;
using System.Collections.Generic;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using CalleRex.Services;
using CalleRex.ViewModels;
using System.Linq;
using Windows.UI.Xaml.Data;
using CalleRex.Core.Models;

namespace CalleRex.Views
{
    public sealed partial class DonatoriPage : Page
    {
        public DonatoriViewModel ViewModel { get; set; }

        private bool _selection = false;

        public DonatoriPage()
        {
            this.InitializeComponent();
            ViewModel = App.Manager.Donatori;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            _selection = !String.IsNullOrEmpty(e.Parameter?.ToString());

            // A full load runs only when the list is empty and no load is in progress; otherwise
            // only the latest items are requested.
            if (ViewModel.Items.Count == 0 && !ViewModel.IsBusy) ViewModel.LoadItemsCommand?.Execute(null);
            else ViewModel.LoadLastItemsCommand?.Execute(null);

            base.OnNavigatedTo(e);
        }

        #region Interfaccia
        private void AppBarButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is AppBarButton ab)
            {
                // Commands are matched by the button's Label text, so renaming a label in XAML
                // silently disables its branch.
                if (ab.Label == "Nuovo")
                {
                    if (!Convalida()) return;

                    // A new donor gets a fresh Guid id, IsNew set and Nazione defaulting to "IT"
                    // before the editor opens.
                    var donatore = new Donatore
                    {
                        Id = Guid.NewGuid().ToString(),
                        IsNew = true,
                        Nazione = "IT"
                    };
                    NavigationService.Navigate(typeof(EditDonatorePage), donatore);
                }
                else if (ab.Label == "Aggiorna")
                {
                    ViewModel.LoadItemsCommand?.Execute(null);
                }
                else if (ab.Label == "Stampa")
                {
                    var itemList = itemListView.ItemsSource as IEnumerable<Donatore>;
                    // Stops when ItemsSource is not a Donatore sequence, such as when it is null.
                    if (itemList == null) return;

                    NavigationService.Navigate(typeof(StampaPage), itemList.ToList());
                }


            }
        }
        private bool Convalida()
        {

            return true;
        }
        private void ItemListView_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (e.ClickedItem is Donatore donatore)
            {
                if (_selection)
                {
                    if (NavigationService.CanGoBack)
                        NavigationService.GoBack();
                }
                else
                {
                    // The editor receives the result of Duplica, not the list item itself.
                    NavigationService.Navigate(typeof(EditDonatorePage), ViewModel.Duplica(donatore));
                }
            }
            
            itemListView.SelectedItem = null;

        }
        private void SearchBox_QuerySubmitted(SearchBox sender, SearchBoxQuerySubmittedEventArgs args)
        {
            #region Non c'è testo quindi
            // An empty query, or a busy view model, shows every item in the current sort order
            // instead of filtering.
            if (args == null || String.IsNullOrEmpty(args.QueryText) || ViewModel.IsBusy)
            {
                #region Reset/ordinamento
                if (ordina.IsChecked.Value)
                    itemListView.ItemsSource = ViewModel.Items.OrderBy(o => o.Nominativo ?? "");
                else
                    itemListView.ItemsSource = ViewModel.Items.OrderByDescending(o => o.Codice);

                return;
                #endregion
            }
            #endregion
            
            var filt = args.QueryText.ToLower().Trim();

            // Each field is matched by case-insensitive substring, with null fields read as empty;
            // the query " Roma " becomes "roma" and matches Citta "ROMA".
            var items = ViewModel.Items.Where(o => 
            (o.Nominativo?.ToLower() ?? "").Contains(filt) ||
            (o.Citta?.ToLower() ?? "").Contains(filt) ||
            (o.CAP?.ToLower() ?? "").Contains(filt) ||
            (o.Note?.ToLower() ?? "").Contains(filt) ||
            (o.Provincia?.ToLower() ?? "").Contains(filt));

            if (ordina.IsChecked.Value)
                itemListView.ItemsSource = items.OrderBy(o => o.Nominativo ?? "");
            else
                itemListView.ItemsSource = items.OrderByDescending(o => o.Codice);
        }
        #endregion


        private void AppBarToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            // Null arguments force the reset branch, re-sorting the full list whenever the toggle
            // is checked.
            SearchBox_QuerySubmitted(null, null);
        }
    }
}
