/*
 * Exposes an optional From and To date range for a model.
 */
using System;

namespace LanvoTo.WebTime.ViewModels
{
    public interface IHistoryModel
    {
        DateTime? From { get; }
        DateTime? To { get; }
    }
}
