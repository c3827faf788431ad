using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json;

namespace CalleRex.Core
{
    /// <summary>
    /// JSON (Newtonsoft) as UTF-8. Compressed text is base64 of the GZip of that UTF-8 JSON, the
    /// form that the web service sends in RestResult.Result.
    /// </summary>
    public static class Serializzatore<T>
    {
        public static byte[] Serializza(T oggetto)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(oggetto));
        }

        public static T Deserializza(string testo, bool compresso)
        {
            if (compresso)
            {
                using (var zip = new GZipStream(new MemoryStream(Convert.FromBase64String(testo)), CompressionMode.Decompress))
                using (var reader = new StreamReader(zip, Encoding.UTF8))
                    testo = reader.ReadToEnd();
            }
            return JsonConvert.DeserializeObject<T>(testo);
        }

        /// <summary>
        /// Deep copy through the JSON form.
        /// </summary>
        public static T BinaryClone(T oggetto)
        {
            return Deserializza(Encoding.UTF8.GetString(Serializza(oggetto)), false);
        }
    }
}
