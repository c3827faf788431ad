/*
 * Wraps Newtonsoft.Json deserialization and serialization in Task.Run so callers can await them.
 * Each call runs the conversion on a thread-pool thread and returns its result.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CalleRex.Core.Helpers
{
    public static class Json
    {
        public static async Task<T> ToObjectAsync<T>(string value)
        {
            return await Task.Run(() =>
            {
                return JsonConvert.DeserializeObject<T>(value);
            });
        }

        public static async Task<string> StringifyAsync(object value)
        {
            return await Task.Run(() =>
            {
                return JsonConvert.SerializeObject(value);
            });
        }
    }
}
