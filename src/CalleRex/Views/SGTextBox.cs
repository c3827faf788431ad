/*
 * Text box that takes its margin from the app's TextControlMarginThemeThickness resource. Enter
 * moves focus to the next control, and the text is fully selected whenever it gains focus.
 */
using Windows.Foundation;
using Windows.System;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
 
namespace CalleRex.Views
{
    public class SGTextBox : TextBox
    {
        public SGTextBox()
        {
            Margin = (Thickness)(Application.Current.Resources)["TextControlMarginThemeThickness"];
        }        
        protected override void OnPreviewKeyDown(KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Enter)
            {
                FocusManager.TryMoveFocus(FocusNavigationDirection.Next);
                // Marking Enter handled stops the text box from processing the key further.
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            SelectAll();
            base.OnGotFocus(e);
        }
    }
}
