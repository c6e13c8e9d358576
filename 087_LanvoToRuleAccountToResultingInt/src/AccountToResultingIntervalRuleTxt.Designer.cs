// The strongly typed resource class behind AccountToResultingIntervalRuleTxt.resx (the rule's editor texts), as ResGen writes it.
namespace LanvoTo.Rule.AccountToResultingInterval {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AccountToResultingIntervalRuleTxt {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal AccountToResultingIntervalRuleTxt() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("LanvoTo.Rule.AccountToResultingInterval.AccountToResultingIntervalRuleTxt", typeof(AccountToResultingIntervalRuleTxt).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
