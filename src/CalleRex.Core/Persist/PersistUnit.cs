using System;
using System.Collections.Generic;

namespace CalleRex.Core.Persist
{
    /// <summary>
    /// A stored field of a store: its name and the type of its values.
    /// </summary>
    public class PersistFieldInfo
    {
        public string Name { get; set; }

        public Type Tipo { get; set; }
    }

    /// <summary>
    /// One record as it travels to and from the web service: the store's Name, the record's Uid,
    /// the item's JSON in Data and its field values in Fields. LastSaved is set by the server on
    /// save; Info carries the store's fields for INIT.
    /// </summary>
    public class PersistUnit
    {
        public string Name { get; set; }

        public Guid Uid { get; set; }

        public PersistUnitStatus Status { get; set; }

        public string Data { get; set; }

        public Hashtable Fields { get; set; }

        public DateTime LastSaved { get; set; }

        public List<PersistFieldInfo> Info { get; set; }
    }

    /// <summary>
    /// The web service's answer: Result is compressed JSON, DeleteResult answers a delete.
    /// </summary>
    public class RestResult
    {
        public string Result { get; set; }

        public RestfulResult DeleteResult { get; set; }
    }

    public class RestfulResult
    {
        public string Messaggio { get; set; }
    }
}
