// Stand-in for the Office PIAs' COM binding: calls a COM automation object's members by name (IDispatch).
using System;
using System.Reflection;

namespace Microsoft.Office.Interop.Excel
{
    internal static class Automation
    {
        public static object Create(string progId)
        {
            var type = Type.GetTypeFromProgID(progId, false);
            if (type == null)
                throw new System.Runtime.InteropServices.COMException("Class not registered: " + progId);
            return Activator.CreateInstance(type);
        }

        public static object Get(object target, string name, params object[] args)
        {
            return target.GetType().InvokeMember(name, BindingFlags.GetProperty, null, target, args);
        }

        public static void Set(object target, string name, object value)
        {
            target.GetType().InvokeMember(name, BindingFlags.SetProperty, null, target, new[] { value });
        }

        public static object Call(object target, string name, params object[] args)
        {
            return target.GetType().InvokeMember(name, BindingFlags.InvokeMethod, null, target, args);
        }
    }
}
