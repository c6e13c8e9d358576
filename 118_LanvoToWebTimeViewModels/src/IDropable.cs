using System;
using System.Windows;
using M3.Presentation.ViewModel;

namespace LanvoTo.WebTime.ViewModels
{
    /// <summary>
    /// Defines an object that can be dropped on a <see cref="ItemControl2"/> display control.
    /// </summary>
    public interface IDropable
    {
        /// <summary>
        /// Type of data this target accepts.
        /// </summary>
        Type DataType { get; }
        
        /// <summary>
        /// An index of -1 is the default when no insert position is given.
        /// </summary>
        void Drop( object o, int index = -1 );
    }
}
