/*
 * Shows donations whose dates fall between two date pickers, narrowed by the search box text and
 * sorted with the newest payment date first. Changing a date, submitting a search or a Completed
 * event from the view model while the page is shown all run ReloadData. ReloadData asks the view
 * model for the rows and then refills the bound Items collection. The view model's load commands
 * are started when the page is opened and by the app bar buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;
using CalleRex.Core.Models;
using CalleRex.Services;
using CalleRex.ViewModels;

namespace CalleRex.Views
{
    public sealed partial class DonazioniPage
    {
        public DonazioniViewModel ViewModel { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<Donazione> Items { get; set; } = new System.Collections.ObjectModel.ObservableCollection<Donazione>();

        public DonazioniPage()
        {
            this.InitializeComponent();

            // The range starts on 1 January of the current year. For example, if today is 5 March,
            // the range runs from 1 January to 5 March.
            this.datadal.Date = new DateTime(DateTime.Today.Year, 1, 1);
            this.datala.Date = DateTime.Today;
            // The handlers are attached after both dates are set, so these first assignments do
            // not run ReloadData.
            this.datadal.SelectedDateChanged += Data_SelectedDateChanged;
            this.datala.SelectedDateChanged += Data_SelectedDateChanged;
            this.ViewModel = App.Manager.Donazioni;
        }

        // While the page is shown, every completion of the view model reloads its filtered list.
        void ViewModel_Completed(object sender, EventArgs e)
        {
            ReloadData();
        }

        void Data_SelectedDateChanged(DatePicker sender, DatePickerSelectedValueChangedEventArgs args)
        {
            ReloadData();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Paired with the unsubscribe in OnNavigatedFrom, so each visit adds one handler and
            // the page stops reloading once it is left.
            this.ViewModel.Completed += ViewModel_Completed;
            // A full load runs only when the view model is empty and idle. An empty list with a
            // load already running falls through to LoadLastItemsCommand.
            if (ViewModel.Items.Count == 0 && !ViewModel.IsBusy)
                ViewModel.LoadItemsCommand?.Execute(default);
            else ViewModel.LoadLastItemsCommand?.Execute(default);
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.ViewModel.Completed -= ViewModel_Completed;
            base.OnNavigatedFrom(e);
        }

        async void AppBarButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is AppBarButton b)
            {
                // The buttons are told apart by their Label text, so renaming a label in XAML
                // turns its branch off.
                if (b.Label == "Nuovo")
                {
                    var d = new Donazione()
                    {
                        Id = Guid.NewGuid().ToString(),
                        IsNew = true,
                        DataRegistrazione = DateTime.Today,
                        DataVersamento = DateTime.Today
                    };
                    NavigationService.Navigate(typeof(EditDonazionePage), d);
                }
                else if (b.Label == "Aggiorna")
                {
                    this.ViewModel.LoadItemsCommand?.Execute(default);
                }
                else if (b.Label == "Stampa")
                {
                    // Passes a copy of what the list view currently shows.
                    if (this.itemListView.ItemsSource is IEnumerable<Donazione> l)
                        NavigationService.Navigate(typeof(StampaPage), l.ToList());
                }
            }
        }

        private void ItemListView_ItemClick(object sender, Windows.UI.Xaml.Controls.ItemClickEventArgs e)
        {
            if (e.ClickedItem is Donazione c)
            {
                // Passes the result of ViewModel.Duplica(c) to the editor instead of the clicked
                // item.
                NavigationService.Navigate(typeof(EditDonazionePage), ViewModel.Duplica(c));
            }
        }

        async void ReloadData()
        {
            // Items is cleared only once the results are in, so overlapping reloads from quick date
            // changes do not each append theirs.
            List<string> l = new List<string>();

            var q = await this.ViewModel.GetDirectList(this.datadal.Date.Date, this.datala.Date.Date, l.ToArray());

            if (!String.IsNullOrEmpty(this.cerca.QueryText))
            {
                // A query of " ROS " becomes "ros" and matches "Rossi". Null fields count as empty
                // text.
                var filt = this.cerca.QueryText.ToLower().Trim();
                q = q.Where(o => (o.Nominativo?.ToLower() ?? "").Contains(filt)
                                || (o.CodiceDonatore?.ToLower() ?? "").Contains(filt)
                                || (o.Causale?.Codice?.ToLower() ?? "").Contains(filt)
                                ).ToList();
            }

            q = q.OrderByDescending(o => o.DataVersamento).ToList();

            this.Items.Clear();
            foreach (var item in q)
                this.Items.Add(item);

        }


        /// <summary>
        /// Reloads the whole list with the current date range.
        /// </summary>
        private void SearchBox_QuerySubmitted(SearchBox sender, SearchBoxQuerySubmittedEventArgs args)
        {
            ReloadData();
        }
    }
}
