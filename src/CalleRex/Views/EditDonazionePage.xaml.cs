/*
 * Edits a single donation: the navigation parameter fills the page, the donor and causale are
 * picked from two filtered suggestion boxes, and Salva/Fatto validate the causale and amount
 * before adding or updating the donation through App.Manager and navigating back. The Item and
 * Donatore properties are shared by every handler, so a donor or causale chosen in a suggestion
 * box is what the save step writes. Elimina asks for confirmation before removing the donation,
 * and the arrow and Enter keys move focus between fields.
 */
using System;
using System.Globalization;
using System.Linq;
using Windows.Foundation.Diagnostics;
using Windows.System;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;
using CalleRex.Core;
using CalleRex.Core.Models;
using CalleRex.Services;

namespace CalleRex.Views
{
    /// <summary>
    /// Maschera di create/edit della donazione
    /// </summary>
    public sealed partial class EditDonazionePage : Page
    {
        public Donazione Item { get; set; }
        /// <summary>
        /// Set by OnNavigatedTo when the donation already has a donor, and read by the Loaded
        /// handler to start focus on registrazione instead of codice.
        /// </summary>
        bool nocodice = false;

        public EditDonazionePage()
        {
            this.InitializeComponent();
            this.Loaded += EditDonazionePage_Loaded;
        }

        /// <summary>
        /// Carico la Lista delle Causali e imposto il focus sul controllo giusto
        /// </summary>
        private void EditDonazionePage_Loaded(object sender, RoutedEventArgs e)
        {
            // Loads the causali only when the list is empty, so the Causa suggestions and the code
            // lookup in Button_Click have items to search.
            if (App.Manager.Causali.Items.Count == 0)
                App.Manager.Causali.LoadItemsCommand.Execute(null);
            if (nocodice) registrazione.Focus(FocusState.Keyboard);
            else codice.Focus(FocusState.Keyboard);
        }

        /// <summary>
        /// Holds the donor last chosen or loaded; Button_Click copies its Id, Nominativo and Codice
        /// into Item, or null when no donor is set.
        /// </summary>
        public Donatore Donatore { get; set; }

        /// <summary>
        /// Gestisco i tasti freccia ed il tasto Enter e sposto il focus
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyDown(KeyRoutedEventArgs e)
        {
            // Setting Handled keeps the focused control from also acting on the key.
            if (e.Key.Equals(VirtualKey.Up))
            {
                FocusManager.TryMoveFocus(FocusNavigationDirection.Previous);
                e.Handled = true;
            }
            else if (e.Key.Equals(VirtualKey.Down))
            {
                FocusManager.TryMoveFocus(FocusNavigationDirection.Next);
                e.Handled = true;
            }
            else if (e.Key.Equals(VirtualKey.Enter) && FocusManager.GetFocusedElement() != (object)bottone)
            {
                FocusManager.TryMoveFocus(FocusNavigationDirection.Next);
                e.Handled = true;
            }
            // The base handler runs for every key, handled or not.
            base.OnPreviewKeyDown(e);
        }
        
        /// <summary>
        /// Carico la donazione e la metto negli appropriati controlli
        /// </summary>
        /// <param name="e">Parametro di navigazione</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            Item = e.Parameter as Donazione;
            // An existing donation with a donor fills the donor fields. The codice box shows
            // Nominativo, the same text a chosen suggestion puts there.
            if (!string.IsNullOrEmpty(Item?.IdDonatore))
            {
                Donatore = App.Manager.Donatori.GetItem(Item.IdDonatore);
                codice.Text = Donatore?.Nominativo;
                nominativo.Text = Donatore?.Nominativo;
                citta.Text = Donatore?.Citta;
                indirizzo.Text = Donatore?.Indirizzo;
                nocodice = true;
            }

            if (Item.Causale != null)
                causa.Text = Item.Causale.Codice;
            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Gestisco i pulsanti della barra dei comandi
        /// </summary>
        private async void AppBarButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is AppBarButton button)
            {
                // Commands are told apart only by their Label text, so renaming a label in the
                // XAML breaks this dispatch.
                if (button.Label == "Salva" || button.Label == "Fatto")
                {
                    Button_Click(sender, e);
                }
                else if (button.Label == "Elimina")
                {
                    var dialog = new MessageDialog("Eliminare la donazione selezionata?");
                    dialog.Commands.Add(new UICommand("No"));
                    // Only "Si" has a callback; "No" just closes the dialog and leaves the
                    // donation in place.
                    dialog.Commands.Add(new UICommand("Si", ee =>
                    {
                        App.Manager.Donazioni.RemoveItem(Item);
                        if (NavigationService.CanGoBack)
                            NavigationService.GoBack();
                    }));
                    await dialog.ShowAsync();
                }
                else if (button.Label == "Chiudi")
                {
                    if (NavigationService.CanGoBack)
                        NavigationService.GoBack();
                }
            }
        }

        /// <summary>
        /// OK premuto, salvo e torno indietro
        /// </summary>
        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            //aggiorno i dati del donatore
            Item.IdDonatore = Donatore?.Id;
            Item.Nominativo = Donatore?.Nominativo;
            Item.CodiceDonatore = Donatore?.Codice;

            //cerco la causale
            if (Item.Causale == null)
            {
                // Only used when Causa_QuerySubmitted has not already set a causale. The typed
                // text must exactly equal a Codice, case included, which is the text
                // Causa_SuggestionChosen writes.
                var cc = causa.Text;
                var cau = App.Manager.Causali.Items.FirstOrDefault(o => o.Codice == cc);
                if (cau == null)
                {
                    //causale non valida
                    var dialog = new MessageDialog("Indicare una causale valida!");
                    dialog.Commands.Add(new UICommand("OK"));
                    await dialog.ShowAsync();
                    return;
                }
                // The clone keeps the donation from holding the same Causale object as the shared
                // list, whose Importo is overwritten just below.
                Item.Causale = Serializzatore<Causale>.BinaryClone(cau);
            }

            //aggiorno l'importo
            if (decimal.TryParse(importo.Text, NumberStyles.Currency, CultureInfo.CurrentCulture, out decimal imp))
                Item.Importo = Item.Causale.Importo = imp;
            else
            {
                var dialog = new MessageDialog("Indicare un importo valido");
                dialog.Commands.Add(new UICommand("OK"));
                await dialog.ShowAsync();
                return;
            }

            //aggiorno ed esco
            if (Item.IsNew) App.Manager.Donazioni.AddItem(Item);
            else App.Manager.Donazioni.EditItem(Item);
            if (NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        #region codice e causale

        private void Codice_QuerySubmitted(AutoSuggestBox sender, AutoSuggestBoxQuerySubmittedEventArgs args)
        {
            // Pressing Enter without picking a suggestion leaves the current donor unchanged.
            if (args.ChosenSuggestion != null)
            {
                Donatore = args.ChosenSuggestion as Donatore;
                Item.CodiceDonatore = Donatore?.Codice;
                Item.IdDonatore = Donatore?.Id;
                codice.Text = Donatore?.Nominativo;
                nominativo.Text = Donatore.Nominativo;
                citta.Text = Donatore.Citta;
                indirizzo.Text = Donatore.Indirizzo;
            }
        }

        private void Codice_TextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
        {
            // Filters only on typing, so text set from code, for example by
            // Codice_SuggestionChosen, does not rebuild the list.
            if (args.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                var filt = codice.Text?.ToLower().Trim();
                if (string.IsNullOrEmpty(filt))
                    codice.ItemsSource = App.Manager.Donatori.Items;
                else
                    codice.ItemsSource = App.Manager.Donatori.Items.Where(o => o.Codice.Contains(filt) || (o.Nominativo?.ToLower() ?? "").Contains(filt)).ToList();
            }
        }

        private void Codice_SuggestionChosen(AutoSuggestBox sender, AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            // Shows the highlighted donor's name in the box while the user moves through the
            // suggestions.
            codice.Text = (args.SelectedItem as Donatore)?.Nominativo;
        }

        private void Causa_QuerySubmitted(AutoSuggestBox sender, AutoSuggestBoxQuerySubmittedEventArgs args)
        {
            if (args.ChosenSuggestion != null)
            {
                // A suggestion that is not a Causale is ignored.
                if (!(args.ChosenSuggestion is Causale cc)) return;
                // Duplica gives the donation its own causale. The causale's default amount is
                // copied into importo, and on save that text sets the donation's and the copy's Importo.
                Item.Causale = App.Manager.Causali.Duplica(cc);
                importo.Text = cc.Importo.ToString("c");
            }
        }

        private void Causa_TextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
        {
            if (args.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                var filt = causa.Text?.ToLower().Trim();
                if (string.IsNullOrEmpty(filt))
                    causa.ItemsSource = App.Manager.Causali.Items;
                else
                    causa.ItemsSource = App.Manager.Causali.Items.Where(o => (o.Codice?.ToLower() ?? "").Contains(filt) || (o.Descrizione?.ToLower() ?? "").Contains(filt)).ToList();
            }
        }

        private void Causa_SuggestionChosen(AutoSuggestBox sender, AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            // Puts the code, not the description, in the box, because Button_Click looks up the
            // causale by that text.
            causa.Text = (args.SelectedItem as Causale)?.Codice;
        }
        #endregion
    }

}
