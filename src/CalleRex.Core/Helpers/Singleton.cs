/*
 * Holds one shared instance per type T, created on first access through the parameterless
 * constructor that the constraint requires.
 */
using System;
using System.Collections.Concurrent;

namespace CalleRex.Core.Helpers
{
    public static class Singleton<T> where T : new()
    {
        static ConcurrentDictionary<Type, T> _instances = new ConcurrentDictionary<Type, T>();

        public static T Instance
        {
            get
            {
                // Each closed Singleton<T> has its own dictionary, so typeof(T) is always the only
                // key. Under contention GetOrAdd may run the factory more than once, but it stores
                // one result and every caller gets that result.
                return _instances.GetOrAdd(typeof(T), (t) => new T());
            }
        }
    }
}
