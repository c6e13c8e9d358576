/*
 * Defines the common shape of one administration-level summary row: its fulfillments, overall
 * fulfillment state and type, plus header and enabled flags that only derived classes can set.
 */
using System;
using System.Collections.Generic;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels
{
    public abstract class AdministrationFulfillmentSummaryViewModel : ViewModel
    {
        protected AdministrationFulfillmentSummaryViewModel(ViewModel parent) : base(parent) { }
        public abstract IEnumerable<AdministrationFulfillmentViewModel> Fullfillments { get; }
        public abstract Fulfillment Fulfillment { get; }
        public abstract AdministrationType Type { get; }
        public bool IsHeader { get; protected set; }
        public bool IsEnabled { get; protected set; }
    }
}
