/*
 * Implements a donor search page. The user fills range and text fields, then F9, the "Aggiorna"
 * app bar button or another button rebuilds the list from the shared donor collection, narrowing
 * it one filter at a time. The donation-count and donation-value filters query the shared donation
 * collection for each donor. The result, ordered by postal code, city and name, becomes the list
 * view's source. The print buttons hand a copy of that list to the print page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalleRex.Core.Models;
using CalleRex.Services;
using CalleRex.ViewModels;
using Windows.System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace CalleRex.Views
{
    public sealed partial class RicerchePage : Page
    {
        public DonatoriViewModel ViewModel { get; set; }

        public RicerchePage()
        {
            this.InitializeComponent();
            // The default range runs from 1 January of the current year to today. Only the value
            // filter uses it.
            this.data_ini.Date = new DateTime(DateTime.Today.Year, 1, 1);
            this.data_fin.Date = DateTime.Today;
            ViewModel = App.Manager.Donatori;
            this.Loaded += RicerchePage_Loaded;
        }

        private void RicerchePage_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus starts on the first postal-code field, so typing can begin at once.
            cap_ini.Focus(FocusState.Keyboard);
        }

        /// <summary>
        /// Up and Down act like Shift+Tab and Tab between fields. Marking the event handled keeps
        /// the focused control from also reacting to the key.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Up)
            {
                FocusManager.TryMoveFocus(FocusNavigationDirection.Previous);
                e.Handled = true;
            }
            else if (e.Key == VirtualKey.Down)
            {
                FocusManager.TryMoveFocus(FocusNavigationDirection.Next);
                e.Handled = true;
            }
            else if (e.Key == VirtualKey.F9)
            {
                ReloadItems();
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        private void ReloadItems()
        {
            // ToList makes a new list, so the RemoveAll calls below never touch the shared
            // collection.
            var items = App.Manager.Donatori.Items.ToList();
            // filtro per codice
            if (!string.IsNullOrEmpty(codice.Text))
                items = items.FindAll(o => o.Codice.Contains(codice.Text));
            // filtro per cap
            if (!string.IsNullOrEmpty(cap_ini.Text))
            {
                // A value that fails to parse counts as 0. A start alone keeps exact matches. With
                // an end as well, the range is inclusive: 20100–20199 keeps both 20100 and 20199.
                int.TryParse(cap_ini.Text, out var cap);
                if (!string.IsNullOrEmpty(cap_fin.Text))
                {
                    int.TryParse(cap_fin.Text, out var capfin);
                    items.RemoveAll(o => o.CAPNumerico < cap || o.CAPNumerico > capfin);
                }
                else
                    items.RemoveAll(o => o.CAPNumerico != cap);
            }
            // filtro per categoria
            if (!string.IsNullOrEmpty(categoria_ini.Text))
            {
                // Same start/end pattern as the postal code, applied to the category.
                int.TryParse(categoria_ini.Text, out var cate);
                if (!string.IsNullOrEmpty(categoria_fin.Text))
                {
                    int.TryParse(categoria_fin.Text, out var cate_fin);
                    items.RemoveAll(o => o.Categoria < cate || o.Categoria > cate_fin);
                }
                else
                    items.RemoveAll(o => o.Categoria != cate);
            }
            // filtro per tipo (gruppo)
            if (!string.IsNullOrEmpty(tipo_ini.Text))
            {
                // Same start/end pattern again, applied to the group.
                int.TryParse(tipo_ini.Text, out var gruppo);
                if (!string.IsNullOrEmpty(tipo_fin.Text))
                {
                    int.TryParse(tipo_fin.Text, out var gruppo_fin);
                    items.RemoveAll(o => o.Gruppo < gruppo || o.Gruppo > gruppo_fin);
                }
                else
                    items.RemoveAll(o => o.Gruppo != gruppo);
            }
            // filtro per nome cognome
            if (!string.IsNullOrEmpty(nome.Text))
            {
                // This is a case-insensitive substring match on the trimmed input. A donor with a
                // null name counts as empty, so it is dropped whenever the filter is set.
                string fi = nome.Text.ToLower().Trim();
                items.RemoveAll(o => !(o.Nominativo?.ToLower() ?? "").Contains(fi));
            }
            // filtro per città
            if (!string.IsNullOrEmpty(citta.Text))
            {
                string fi = citta.Text.ToLower().Trim();
                items.RemoveAll(o => !(o.Citta?.ToLower() ?? "").Contains(fi));
            }
            // filtro per numero di donazioni
            if (!string.IsNullOrEmpty(numero.Text))
            {
                // This is a minimum: "3" keeps donors with three or more donations. The count
                // ignores the date range.
                int.TryParse(numero.Text, out var numero_min);
                items.RemoveAll(o => GetNumeroDonazioni(o) < numero_min);
            }
            // filtro per valore delle donazioni
            if (!string.IsNullOrEmpty(valore.Text))
            {
                // A donor stays when its donations inside the date range total at least this
                // amount.
                decimal.TryParse(valore.Text, out var valore_min);
                // A picker left empty leaves its end of the range open. AddDays(1) makes the "Al" day
                // inclusive: 1–31 March searches from midnight 1 March up to, but not including,
                // midnight 1 April.
                items = items.Where(o => GetValoreDonazione(o, data_ini.Date?.Date ?? DateTime.MinValue, data_fin.Date?.Date.AddDays(1) ?? DateTime.MaxValue) >= valore_min).ToList();
            }
            // The ordering is deferred. The list view, and later the print buttons' ToList,
            // enumerate this query over the filtered list.
            var ordinati = items.OrderBy(o => o.CAPNumerico).ThenBy(o => o.Citta).ThenBy(o => o.Nominativo);
            itemListView.ItemsSource = ordinati;
        }

        private int GetNumeroDonazioni(Donatore donatore)
        {
            // Every donation is scanned for each donor, so the cost grows with donors times
            // donations.
            return App.Manager.Donazioni.Items.Where(o => o.IdDonatore == donatore.Id).Count();
        }

        private decimal GetValoreDonazione(Donatore donatore, DateTime ini, DateTime fin)
        {
            // The range is half-open: a payment dated exactly at fin is left out.
            return App.Manager.Donazioni.Items.Where(o => o.IdDonatore == donatore.Id && o.DataVersamento >= ini && o.DataVersamento < fin).Sum(o => o.Importo);
        }

        private void ItemListView_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The edit page receives whatever ViewModel.Duplica returns for the clicked donor, not
            // the list item itself.
            if (e.ClickedItem is Donatore donatore)
                NavigationService.Navigate(typeof(EditDonatorePage), ViewModel.Duplica(donatore));
            // Clearing the selection stops the clicked row from staying highlighted.
            itemListView.SelectedItem = null;
        }

        private void AppBarButton_Click(object sender, RoutedEventArgs e)
        {
            // Buttons are told apart only by their Label text, so a label changed in the markup
            // must also change here.
            if (!(sender is AppBarButton button)) return;
            if (button.Label == "Aggiorna")
            {
                ReloadItems();
            }
            else if (button.Label == "Stampa")
            {
                // ItemsSource is null until the first search, so nothing is printed before one.
                if (!(itemListView.ItemsSource is IEnumerable<Donatore> donatori)) return;
                NavigationService.Navigate(typeof(StampaPage), donatori.ToList());
            }
            else if (button.Label == "Etichette")
            {
                if (!(itemListView.ItemsSource is IEnumerable<Donatore> donatori)) return;
                // Labels and slips send a mode string plus the list as an array. Plain printing
                // sends only the list.
                object[] parametri = new object[] { "etichette", donatori.ToList() };
                NavigationService.Navigate(typeof(StampaPage), parametri);
            }
            else if (button.Label == "Stampa bollettini")
            {
                if (!(itemListView.ItemsSource is IEnumerable<Donatore> donatori)) return;
                object[] parametri = new object[] { "bollettini", donatori.ToList() };
                NavigationService.Navigate(typeof(StampaPage), parametri);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Reruns every filter against the current field values.
            ReloadItems();
        }
    }
}
