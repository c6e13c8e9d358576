/*
 * Describes a drag source by its data type and a Remove operation.
 */
using System;
using System.Windows;

namespace LanvoTo.WebTime.ViewModels
{
    public interface IDragable
    {
        Type DataType { get; }
        void Remove( object o );
    }
}
