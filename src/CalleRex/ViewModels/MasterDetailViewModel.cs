/*
 * Each load clears the list and adds the same three fixed sample orders. When list and details
 * show side by side, the first order is selected, and SetProperty raises the change for the bound
 * view.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CalleRex.Core.Models;
using Microsoft.Toolkit.Uwp.UI.Controls;
using MvvmHelpers;

namespace CalleRex.ViewModels
{
    /// <summary>
    /// The sample orders page: a few orders, the first selected when list and details show side
    /// by side.
    /// </summary>
    public class MasterDetailViewModel : ObservableObject
    {
        SampleOrder _selected;

        public SampleOrder Selected
        {
            get { return _selected; }
            set { SetProperty(ref _selected, value); }
        }

        public ObservableCollection<SampleOrder> SampleItems { get; } = new ObservableCollection<SampleOrder>();

        public Task LoadDataAsync(MasterDetailsViewState viewState)
        {
            // Clearing first means a repeated load leaves three orders, not six.
            SampleItems.Clear();
            SampleItems.Add(new SampleOrder { OrderId = 1, OrderDate = new DateTime(2026, 1, 12), Company = "Parrocchia San Marco", ShipTo = "Venezia", OrderTotal = 120.0, Status = "Spedito", Symbol = '\uE73E' });
            SampleItems.Add(new SampleOrder { OrderId = 2, OrderDate = new DateTime(2026, 2, 3), Company = "Tipografia Rossi", ShipTo = "Padova", OrderTotal = 340.5, Status = "In corso", Symbol = '\uE916' });
            SampleItems.Add(new SampleOrder { OrderId = 3, OrderDate = new DateTime(2026, 3, 20), Company = "Cartoleria Bianchi", ShipTo = "Treviso", OrderTotal = 58.9, Status = "Chiuso", Symbol = '\uE8FB' });
            // In other view states Selected is left unchanged, so the previous selection stays.
            if (viewState == MasterDetailsViewState.Both)
                Selected = SampleItems.First();
            // The work is synchronous, so an already completed task lets callers await this like a
            // real load.
            return Task.CompletedTask;
        }
    }
}
