/*
 * Listens for "Error" messages from its constructor onward and shows each one in a dialog. On the
 * first launch it builds the shared Manager, initialises it with the ServerUrl resource, sets the
 * shell and activates the window. Any init failure is sent as an "Error" only after that
 * activation.
 */
using System;
using System.Threading;
using CalleRex.Core.Services;
using CalleRex.Services;
using CalleRex.Views;
using Windows.ApplicationModel.Activation;
using Windows.UI.Popups;
using Windows.UI.Xaml;

namespace CalleRex
{
    sealed partial class App : Application
    {
        /// <summary>
        /// The lists that every page reads.
        /// </summary>
        public static Manager Manager { get; private set; }

        /// <summary>
        /// The count of 1 lets one dialog show at a time; a later error waits in WaitAsync until
        /// Release.
        /// </summary>
        readonly SemaphoreSlim _dialogo = new SemaphoreSlim(1);

        public App()
        {
            this.InitializeComponent();
            // Subscribing here means errors sent during Manager.InitAsync, such as failures of the
            // first loads it starts, already have a handler.
            MessagingCenter.Subscribe<Exception>(this, "Error", MostraErrore);
        }

        protected override async void OnLaunched(LaunchActivatedEventArgs e)
        {
            Exception errore = null;
            // Content is null only on the first launch, so a later activation skips init and just
            // activates the window.
            if (Window.Current.Content == null)
            {
                Manager = new Manager();
                try
                {
                    await Manager.InitAsync((string)Resources["ServerUrl"]);
                }
                catch (Exception ex)
                {
                    // Kept, not thrown, so the shell is still shown when the server cannot be
                    // reached.
                    errore = ex;
                }
                Window.Current.Content = new ShellPage();
            }
            Window.Current.Activate();
            if (errore != null) MessagingCenter.Send(errore, "Error");
        }

        /// <summary>
        /// Shows each error in a dialog, one after the other.
        /// </summary>
        async void MostraErrore(Exception ex)
        {
            await _dialogo.WaitAsync();
            try
            {
                await new MessageDialog(ex.Message, "Errore").ShowAsync();
            }
            finally
            {
                _dialogo.Release();
            }
        }
    }
}
