/*
 * Page for editing a Causale received as the navigation parameter, which is stored in Item. Save,
 * delete and close actions come from app bar buttons and go through App.Manager.Causali, then
 * return to the previous page when there is one. Up and Down arrow keys move focus between the
 * form's controls.
 */
using System;
using Windows.Storage;
using Windows.UI.Popups;
using CalleRex.Core.Models;
using CalleRex.Services;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace CalleRex.Views
{
    public sealed partial class EditCausalePage : Page
    {
        public Causale Item { get; set; }

        public EditCausalePage()
        {
            this.InitializeComponent();
            this.Loaded += EditCausalePage_Loaded;
        }

        #region Event Handlers

        private void EditCausalePage_Loaded(object sender, RoutedEventArgs e)
        {
            // Keyboard focus goes to the codice control on load, so typing starts in that field.
            codice.Focus(FocusState.Keyboard);
        }

        #endregion

        #region Navigation

        protected override void OnPreviewKeyDown(KeyRoutedEventArgs e)
        {
            // The Up and Down arrows work like Shift+Tab and Tab. Marking the event handled keeps
            // the focused control from also acting on the key.
            if (e.Key == Windows.System.VirtualKey.Up)
            {
                FocusManager.TryMoveFocus(FocusNavigationDirection.Previous);
                e.Handled = true;
            }
            else if (e.Key == Windows.System.VirtualKey.Down)
            {
                FocusManager.TryMoveFocus(FocusNavigationDirection.Next);
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Item is null when the parameter is not a Causale.
            Item = e.Parameter as Causale;
            base.OnNavigatedTo(e);
        }

        #endregion

        #region UI

        private async void AppBarButton_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as AppBarButton;
            if (button != null)
            {
                // The action is chosen by matching the button's Label text, so changing a Label in
                // the markup changes which branch runs.
                if (button.Label == "Salva" || button.Label == "Fatto")
                {
                    Button_Click(sender, e);
                }
                else if (button.Label == "Elimina")
                {
                    var dialog = new MessageDialog("Eliminare la causale selezionata?");
                    dialog.Commands.Add(new UICommand("No"));
                    // Removal and navigation happen only in the "Si" callback. "No" just closes
                    // the dialog.
                    dialog.Commands.Add(new UICommand("Si", command =>
                    {
                        App.Manager.Causali.RemoveItem(Item);
                        if (NavigationService.CanGoBack) NavigationService.GoBack();
                    }));
                    await dialog.ShowAsync();
                }
                else if (button.Label == "Chiudi")
                {
                    if (NavigationService.CanGoBack) NavigationService.GoBack();
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // IsNew decides between adding and updating. If there is no back stack, the page stays
            // open after saving.
            if (Item.IsNew) App.Manager.Causali.AddItem(Item);
            else App.Manager.Causali.EditItem(Item);
            if (NavigationService.CanGoBack) NavigationService.GoBack(); 
        }

        #endregion
    }
}
