/*
 * Shows the donations of one donor, passed in as the navigation parameter, with their count, total
 * and average. OnNavigatedTo stores the donor, sets the title and calls ReloadData. ReloadData
 * queries that donor's donations, refills Items newest first and writes the summary figures. App
 * bar buttons are matched by their Label text. Clicking a row, or creating a new donation,
 * navigates to EditDonazionePage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Popups;
using CalleRex.Core.Models;
using CalleRex.Services;

namespace CalleRex.Views
{
    public sealed partial class DonatoreDettaglioPage : Page
    {
        public ObservableCollection<Donazione> Items { get; set; }
        public Donatore Donatore { get; set; }

        public int Numero { get; set; }
        public decimal Totale { get; set; }
        public decimal Media { get; set; }

        public DonatoreDettaglioPage()
        {
            this.InitializeComponent();

            this.Items = new ObservableCollection<Donazione>();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // If the parameter is not a Donatore, this is null; the null-conditional uses below
            // still run, leaving the title empty.
            this.Donatore = e.Parameter as Donatore;

            this.titolo.Text = this.Donatore?.Nominativo;

            this.ReloadData();

            base.OnNavigatedTo(e);
        }

        private async void AppBarButton_Click(object sender, RoutedEventArgs e)
        {
            AppBarButton button = sender as AppBarButton;

            if (button != null)
            {
                // Branches match on the visible Label text, so renaming a button's label changes
                // which branch it triggers.
                if (button.Label == "Nuovo")
                {
                    // A new record gets a fresh GUID id and today's dates, and copies the donor's
                    // code, id and name so it arrives on the edit page already linked to this
                    // donor.
                    var donazione = new Donazione
                    {
                        Id = Guid.NewGuid().ToString(),
                        IsNew = true,
                        DataRegistrazione = DateTime.Today,
                        DataVersamento = DateTime.Today,
                        CodiceDonatore = this.Donatore?.Codice,
                        IdDonatore = this.Donatore?.Id,
                        Nominativo = this.Donatore?.Nominativo
                    };

                    NavigationService.Navigate(typeof(EditDonazionePage), donazione, null, false);
                }
                else if (button.Label == "Aggiorna")
                {
                    this.ReloadData();
                }
                else if (button.Label == "Stampa")
                {
                    var dialog = new MessageDialog("Funzione non ancora disponibile.");
                    dialog.Commands.Add(new UICommand("OK"));
                    await dialog.ShowAsync();
                }
                else if (button.Label == "Chiudi")
                {
                    if (NavigationService.CanGoBack) NavigationService.GoBack();
                }
            }
        }

        private void ItemListView_ItemClick(object sender, ItemClickEventArgs e)
        {
            var item = e.ClickedItem as Donazione;

            if (item != null)
            {
                // The edit page receives the result of Duplica, not the list instance itself.
                NavigationService.Navigate(typeof(EditDonazionePage), App.Manager.Donazioni.Duplica(item), null, false);
            }
        }

        private async void ReloadData()
        {
            // Clearing happens after the awaited load, so a second reload started meanwhile does not
            // add its items alongside the first.
            var filters = new List<string>();

            // Single quotes are doubled so the id stays inside the quoted literal: O'Neil becomes
            // 'O''Neil'. With no donor, the filter becomes IdDonatore = ''.
            filters.Add("IdDonatore = '" + this.Donatore?.Id?.Replace("'", "''") + "'");

            var lista = await App.Manager.Donazioni.GetDirectList(new DateTime(2015, 1, 1), DateTime.Today, filters.ToArray());

            // Orders by payment date, most recent first.
            var newlist = lista.OrderByDescending(o => o.DataVersamento).ToList();

            this.Items.Clear();
            foreach (Donazione item in newlist)
            {
                this.Items.Add(item);
            }

            this.numero.Text = newlist.Count.ToString();
            this.totale.Text = newlist.Sum(o => o.Importo).ToString("c");
            // The count check avoids decimal division by zero. For example, amounts of 10, 20 and
            // 30 give a total of 60 and an average of 20, formatted as currency for the current
            // culture.
            if (newlist.Count > 0) this.media.Text = (newlist.Sum(o => o.Importo) / newlist.Count).ToString("c"); else this.media.Text = 0.ToString("c");
        }
    }
}
