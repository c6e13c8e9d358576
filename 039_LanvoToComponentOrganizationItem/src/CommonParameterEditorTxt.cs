/*
 * Provides a lazily created ResourceManager for the
 * "LanvoTo.Component.Organization.Items.CommonParameterEditorTxt" resource set in this assembly,
 * along with a settable culture that callers can use for lookups. Both are static, so every caller
 * shares the same manager and the same culture value.
 */
namespace LanvoTo.Component.Organization.Items {
    
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
        public class CommonParameterEditorTxt {
        
            /// <summary>
            /// Cached manager. It stays null until the ResourceManager getter first runs and is
            /// reused after that.
            /// </summary>
            private static global::System.Resources.ResourceManager resourceMan;
        
            /// <summary>
            /// Culture override. It is null until Culture is set, and this class only stores it and
            /// hands it back.
            /// </summary>
            private static global::System.Globalization.CultureInfo resourceCulture;
        
            /// <summary>
            /// The internal constructor blocks instances outside the assembly. Every member is
            /// static, so an instance is not needed.
            /// </summary>
            internal CommonParameterEditorTxt() {
            }
        
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            public static global::System.Resources.ResourceManager ResourceManager {
                get {
                    // The manager is built on the first read. There is no lock, so two concurrent
                    // first reads can each build one, and both point at the same resource set.
                    if ((resourceMan == null)) {
                        // The resource set name is the namespace plus the class name, resolved in
                        // the assembly that holds this class.
                        global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LanvoTo.Component.Organization.Items.CommonParameterEditorTxt", typeof(CommonParameterEditorTxt).Assembly);
                        resourceMan = temp;
                    }
                    return resourceMan;
                }
            }
        
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            public static global::System.Globalization.CultureInfo Culture {
                get {
                    return resourceCulture;
                }
                set {
                    resourceCulture = value;
                }
            }
        }
}
