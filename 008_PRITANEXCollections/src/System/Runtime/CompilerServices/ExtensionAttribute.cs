using System;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// To support projects and assemblies that target .NET 3.0 and .NET 2.0
    /// this attribute is declared here for servers to apply to extension methods.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class ExtensionAttribute : System.Attribute
    {

    }
}
