// Strongly typed access to the break rule's texts (BreakRuleTxt.resx), as for the other rules.
namespace LanvoTo.Rule.Break {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class BreakRuleTxt {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal BreakRuleTxt() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("LanvoTo.Rule.Break.BreakRuleTxt", typeof(BreakRuleTxt).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
