using System;
using System.Collections.Generic;
using CalleRex.Services;
using Windows.UI.Xaml.Controls;

namespace CalleRex.Views
{
    /// <summary>
    /// The window's content: a menu of the pages that need no parameter around the frame that
    /// NavigationService drives. It opens on the donors.
    /// </summary>
    public sealed partial class ShellPage : Page
    {
        readonly Dictionary<string, Type> _pagine = new Dictionary<string, Type>
        {
            { "Anagrafica", typeof(DonatoriPage) },
            { "Donazioni", typeof(DonazioniPage) },
            { "Causali", typeof(CausaliPage) },
            { "Ricerche", typeof(RicerchePage) },
            { "Ordini", typeof(MasterDetailPage) }
        };

        public ShellPage()
        {
            this.InitializeComponent();
            NavigationService.Frame = shellFrame;
            NavigationService.Navigate(typeof(DonatoriPage));
        }

        private void NavigationView_ItemInvoked(NavigationView sender, NavigationViewItemInvokedEventArgs args)
        {
            if (args.InvokedItem is string voce && _pagine.ContainsKey(voce))
                NavigationService.Navigate(_pagine[voce]);
        }
    }
}
