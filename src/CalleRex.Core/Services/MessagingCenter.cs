/*
 * Keeps one process-wide list of subscriptions, each a message name, a sender type and a callback.
 * Subscribe appends under a lock; Send copies the matches under the same lock and then calls them
 * on the sending thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalleRex.Core.Services
{
    /// <summary>
    /// Hands a message to every subscriber of its name whose sender type fits.
    /// </summary>
    public static class MessagingCenter
    {
        class Sottoscrizione
        {
            public string Message;
            public Type Tipo;
            public Action<object> Callback;
        }

        static readonly List<Sottoscrizione> _sottoscrizioni = new List<Sottoscrizione>();

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback)
        {
            lock (_sottoscrizioni)
                _sottoscrizioni.Add(new Sottoscrizione { Message = message, Tipo = typeof(TSender), Callback = o => callback((TSender)o) });
        }

        public static void Send<TSender>(TSender sender, string message)
        {
            List<Sottoscrizione> destinatari;
            lock (_sottoscrizioni)
                destinatari = _sottoscrizioni.Where(o => o.Message == message && o.Tipo.IsAssignableFrom(typeof(TSender))).ToList();
            // Calling outside the lock, on the copy, lets a callback subscribe without changing
            // the list while it is being enumerated.
            foreach (Sottoscrizione s in destinatari)
                s.Callback(sender);
        }
    }
}
