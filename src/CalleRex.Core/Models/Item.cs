/*
 * Base model for Causale, Donatore and Donazione. Through ObservableObject it carries identity
 * (NumCode and Id), save metadata and a default ordering by Text.
 */
using System;
using MvvmHelpers;
using Newtonsoft.Json;

namespace CalleRex.Core.Models
{
    public class Item : ObservableObject
    {
        public virtual int NumCode { get; set; }
		public string Id { get; set; }

        public virtual string Text { get; set; }

        public virtual string Description { get; set; }

        public DateTime LastSaved { get; set;}

        public string IdOperazione { get; set; }

        public string Archivied { get; set; }

        public bool IsNew { get; set; }



        /// <summary>
        /// Uses culture-sensitive string comparison of Text. It returns 0 when this Text is null,
        /// and compares against an empty string when item or its Text is null.
        /// </summary>
        public virtual int CompareTo(Item item)
        {
            return this.Text?.CompareTo(item?.Text ?? "") ?? 0;
        }
    }
}
