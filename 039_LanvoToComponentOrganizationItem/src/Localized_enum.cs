/*
 * Gives shared access to the "LanvoTo.Component.Organization.Items.LocalizedEnumTypesTxt"
 * resources of this assembly through one static ResourceManager, which is created on first use. A
 * static Culture value sits beside it and can be read or replaced by callers.
 */
namespace LanvoTo.Component.Organization.Items {
    
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public class LocalizedEnumTypesTxt {
        
            /// <summary>
            /// Holds the single manager once the getter has created it. It is null until then.
            /// </summary>
            private static global::System.Resources.ResourceManager resourceMan;
        
            /// <summary>
            /// Null until a caller assigns Culture. Nothing in this class reads it except the
            /// Culture getter.
            /// </summary>
            private static global::System.Globalization.CultureInfo resourceCulture;
        
            /// <summary>
            /// Only code in the same assembly can construct this class, and all of its useful
            /// members are static.
            /// </summary>
            internal LocalizedEnumTypesTxt() {
            }
        
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            public static global::System.Resources.ResourceManager ResourceManager {
                get {
                    // The first read creates the manager and caches it. Later reads return the
                    // cached instance. Concurrent first reads are not synchronized and may each
                    // create a manager for the same resources.
                    if ((resourceMan == null)) {
                        // The lookup name must match the embedded resource name, which is the
                        // namespace followed by the class name, in this class's assembly.
                        global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LanvoTo.Component.Organization.Items.LocalizedEnumTypesTxt", typeof(LocalizedEnumTypesTxt).Assembly);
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
