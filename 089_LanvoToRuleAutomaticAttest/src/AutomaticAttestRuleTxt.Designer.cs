// The strongly typed resource class behind AutomaticAttestRuleTxt.resx (the rule's editor texts), as ResGen writes it.
namespace LanvoTo.Rule.Automatic.Attest {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AutomaticAttestRuleTxt {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal AutomaticAttestRuleTxt() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("LanvoTo.Rule.Automatic.Attest.AutomaticAttestRuleTxt", typeof(AutomaticAttestRuleTxt).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
