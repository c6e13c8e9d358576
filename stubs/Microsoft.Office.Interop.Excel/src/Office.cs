// Stand-in for Microsoft.Office.Core (office.dll): COMAddIns.Item and COMAddIn.Connect/Object.
using Microsoft.Office.Interop.Excel;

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

    internal sealed class COMAddInsObject : COMAddIns
    {
        private readonly object addIns;

        public COMAddInsObject(object addIns)
        {
            this.addIns = addIns;
        }

        public COMAddIn Item(ref object Index)
        {
            var addIn = Automation.Call(addIns, "Item", Index);
            return addIn == null ? null : new COMAddInObject(addIn);
        }
    }

    internal sealed class COMAddInObject : COMAddIn
    {
        private readonly object addIn;

        public COMAddInObject(object addIn)
        {
            this.addIn = addIn;
        }

        public bool Connect
        {
            get { return (bool)Automation.Get(addIn, "Connect"); }
            set { Automation.Set(addIn, "Connect", value); }
        }

        public object Object
        {
            get { return Automation.Get(addIn, "Object"); }
            set { Automation.Set(addIn, "Object", value); }
        }
    }
}
