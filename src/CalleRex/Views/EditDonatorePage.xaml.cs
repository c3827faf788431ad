/*
 * A page for editing a Donatore record received as the navigation parameter. When the name field
 * loses focus, it warns about other donors with the same name, ignoring case. App bar buttons are
 * told apart by their Content text and save, delete after confirmation, open the donations page or
 * go back. Up and Down arrows move focus between fields, and so does Enter in combo boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CalleRex.Core.Models;
using CalleRex.Services;
using Windows.System;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;
using NavigationService = CalleRex.Services.NavigationService;

namespace CalleRex.Views
{
    public sealed partial class EditDonatorePage : Page
    {
        /// <summary>
        /// Set in OnNavigatedTo; the save, delete and duplicate-name code all read this same
        /// object.
        /// </summary>
        public Donatore Item { get; set; }

        public EditDonatorePage()
        {
            this.InitializeComponent();
            this.Loaded += EditDonatorePage_Loaded;
            // The duplicate check runs every time the name field loses focus, not only when
            // saving.
            nominativo.LostFocus += Nominativo_LostFocus;
        }

        /// <summary>
        /// Up and Down act like Shift+Tab and Tab across the page; marking the key handled keeps
        /// the focused control from acting on it as well.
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

            base.OnPreviewKeyDown(e);
        }

        private async void Nominativo_LostFocus(object sender, RoutedEventArgs e)
        {
            // Matching ignores case, so "rossi" finds "Rossi". RemoveAll then drops the record
            // being edited, by Id, so the list holds only other donors.
            List<Donatore> donatori = App.Manager.Donatori.Items.Where(MatchesNominativo).ToList();
            donatori.RemoveAll(IsCurrentItem);

            if (donatori.Count > 0)
            {
                StringBuilder sb = new StringBuilder();

                // Each match shows its name on one line and CAP and city on the next, with a blank
                // line between matches.
                foreach (Donatore item in donatori) sb.Append($"{item.Nominativo}\r{item.CAP} {item.Citta}\r\r");

                MessageDialog dialog = new MessageDialog(sb.ToString(), "Nominativo gia esistente");
                dialog.Commands.Add(new UICommand("OK"));

                await dialog.ShowAsync();
            }
        }

        /// <summary>
        /// Keyboard focus state puts the cursor in the name field as soon as the page loads.
        /// </summary>
        private void EditDonatorePage_Loaded(object sender, RoutedEventArgs e) => nominativo.Focus(FocusState.Keyboard);

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            Item = e.Parameter as Donatore;

            base.OnNavigatedTo(e);
        }

        public List<string> Province => App.Manager.Province;

        private async void AppBarButton_Click(object sender, RoutedEventArgs e)
        {
            AppBarButton button = (AppBarButton) sender;

            // Only "Elimina" deletes, and only after confirmation; "Salva" saves through Button_Click;
            // "Donazioni" opens the donor's donations; every other button just navigates back when possible.
            if (button.Content.ToString() == "Salva")
            {
                Button_Click(sender, e);
            }
            else if (button.Content.ToString() == "Elimina")
            {
                MessageDialog dialog = new MessageDialog("Operazione non reversibile", "Eliminare il nominativo?");

                // Only OK carries a handler, so the record is removed only through
                // DeleteCommandInvoked; Annulla just closes the dialog.
                dialog.Commands.Add(new UICommand("OK", DeleteCommandInvoked));
                dialog.Commands.Add(new UICommand("Annulla"));

                await dialog.ShowAsync();
            }
            else if (button.Content.ToString() == "Donazioni")
            {
                // The same Item is passed on as the navigation parameter.
                NavigationService.Navigate(typeof(DonatoreDettaglioPage), Item);
            }
            else
            {
                if (NavigationService.CanGoBack) NavigationService.GoBack();
            }
        }

        /// <summary>
        /// "Fatto" and "Salva": save the donor, added or updated as IsNew says, then goes back.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (Item.IsNew) App.Manager.Donatori.AddItem(Item);
            else App.Manager.Donatori.EditItem(Item);
            if (NavigationService.CanGoBack) NavigationService.GoBack();
        }

        private void ComboBox_PreviewKeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Enter)
            {
                // Enter moves to the next control, as Down does in OnPreviewKeyDown.
                FocusManager.TryMoveFocus(FocusNavigationDirection.Next);
                e.Handled = true;
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Both sides go through ToLower before comparing; a null name on both sides also counts as
        /// a match.
        /// </summary>
        private bool MatchesNominativo(Donatore o) => o.Nominativo?.ToLower() == nominativo.Text?.ToLower();

        private bool IsCurrentItem(Donatore o) => o.Id == Item.Id;

        private void DeleteCommandInvoked(IUICommand command)
        {
            // The record is removed before going back, so the previous page no longer lists it.
            App.Manager.Donatori.RemoveItem(Item);
            if (NavigationService.CanGoBack) NavigationService.GoBack();
        }
    }
}
