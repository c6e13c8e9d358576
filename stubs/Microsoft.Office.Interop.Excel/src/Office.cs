// Stand-in for Microsoft.Office.Core (office.dll): the COM add-ins of an application, by name.
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public interface COMAddIns
    {
        COMAddIn Item(ref object Index);
    }

    public interface COMAddIn
    {
        bool Connect { get; set; }
        object Object { get; set; }
    }

    /// <summary>The add-ins registered with the stand-in: none.</summary>
    internal sealed class AddIns : COMAddIns
    {
        private readonly Dictionary<object, COMAddIn> addIns = new Dictionary<object, COMAddIn>();

        public COMAddIn Item(ref object Index)
        {
            COMAddIn addIn;
            return addIns.TryGetValue(Index, out addIn) ? addIn : null;
        }
    }
}
