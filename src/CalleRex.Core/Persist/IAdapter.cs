/*
 * Declares status and type enums for persistence units and the IAdapter contract a storage backend
 * implements. A backend is initialized from a string, then reads, lists, filters, saves and
 * deletes PersistUnit objects and runs named special commands.
 */
using System;
using CalleRex.Core.Models;
using CalleRex.Core.Services;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CalleRex.Core.Persist
{
    public enum PersistUnitStatus
    {
		Unspecified,
		Unmodified,
		New,
		Updated,
		Deleted
    }

    public enum PersistUnitType
    {
        Type1,
        Type2,
        Type3
    }

	
	public interface IAdapter
	{
        /// <summary>
        /// RestAdapter treats this string as the absolute base URI for every later request, so it
        /// must run first.
        /// </summary>
        void Init(string initstring);
		Task<object> ExecuteSpecialAsync (string command_string, PersistUnit pu);
		Task<PersistUnit> ReadAsync(PersistUnit pu);
		Task<PersistUnit> ReadAsync(Guid uid, string name);
		Task<List<PersistUnit>> ReadListAsync(PersistUnit pu);
		Task<List<PersistUnit>> ReadListAsync(PersistUnit pu, string whereclausole);
		Task<string> DeleteAsync(PersistUnit pu);
		Task<PersistUnit> SaveAsync(PersistUnit pu);
	}
}
