/*
 * Exposes registration reasons as an observable collection and invalidates events for an optional
 * date.
 */
using System;
using System.Collections.ObjectModel;

namespace LanvoTo.WebTime.ViewModels
{
    public interface IRegistrationOwner
    {
        ObservableCollection<RegistrationReasonSelectorModelItem> RegistrationReasons { get; }
        void InvalidateEvents(DateTime? date);
    }

}
