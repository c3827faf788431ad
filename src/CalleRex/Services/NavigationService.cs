/*
 * Static wrapper over a single Frame. Frame must be set before any member is used, since each
 * member reads it at call time.
 */
using System;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;

namespace CalleRex.Services
{
    /// <summary>
    /// Navigation of the shell's frame, which ShellPage hands in.
    /// </summary>
    public static class NavigationService
    {
        public static Frame Frame { get; set; }

        public static bool CanGoBack => Frame.CanGoBack;

        public static void Navigate(Type pageType, object parameter = null, NavigationTransitionInfo infoOverride = null, bool clearBackStack = false)
        {
            // Clears the back stack only when navigation succeeded and clearBackStack is true,
            // after which CanGoBack is false.
            if (Frame.Navigate(pageType, parameter, infoOverride) && clearBackStack)
                Frame.BackStack.Clear();
        }

        public static void GoBack()
        {
            Frame.GoBack();
        }
    }
}
