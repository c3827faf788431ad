using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CalleRex.Core.Abstractions;
using CalleRex.Core.Models;
using CalleRex.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.Data.Sqlite;
using RestServer;
using Xunit;

namespace CalleRex.Tests
{
    /// <summary>
    /// The stub server on a free loopback port with a temporary database, and the manager
    /// initialised against it as the app does at launch.
    /// </summary>
    public class ServerFixture : IAsyncLifetime
    {
        readonly string _db = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        WebApplication _server;

        public Manager Manager { get; } = new Manager();

        public async Task InitializeAsync()
        {
            _server = Server.Crea(new[] { "--urls", "http://127.0.0.1:0", "--Database", _db });
            await _server.StartAsync();
            Task loads = Task.WhenAll(Fine(Manager.Causali), Fine(Manager.Donatori), Fine(Manager.Donazioni));
            await Manager.InitAsync(_server.Urls.First() + "/");
            await loads;
        }

        public async Task DisposeAsync()
        {
            await _server.StopAsync();
            SqliteConnection.ClearAllPools();
            File.Delete(_db);
        }

        /// <summary>
        /// Completes at the view model's next Completed event.
        /// </summary>
        public static Task Fine<T>(ItemsViewModel<T> vm) where T : Item, new()
        {
            var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            EventHandler handler = null;
            handler = (s, e) => { vm.Completed -= handler; tcs.TrySetResult(true); };
            vm.Completed += handler;
            return tcs.Task.WaitAsync(TimeSpan.FromSeconds(20));
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
