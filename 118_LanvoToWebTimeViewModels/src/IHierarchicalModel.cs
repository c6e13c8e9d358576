/*
 * Describes a tree node by name, Id and optional ParentId, plus an ordering comparison.
 */
using LanvoTo.WebTime.ViewModels;
using M3.Presentation.ViewModel;

namespace LanvoTo.WebTime.ViewModels
{
    public interface IHierarchicalModel
    {
        string Name { get; }

        int Id { get; }

        int? ParentId { get; }

        int SortComparer( object obj );
    }
}
