// Strongly typed resource class for AbsenceRuleTxt.resx (the rule's sv-SE/en-GB texts).
namespace LanvoTo.Rule.Absence {
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AbsenceRuleTxt {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal AbsenceRuleTxt() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LanvoTo.Rule.Absence.AbsenceRuleTxt", typeof(AbsenceRuleTxt).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
    }
}
