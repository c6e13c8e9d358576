namespace LanvoTo.Rule.Flex.Scheduled {
    /// <summary>
    ///   En typ med fast namn för strängreferens m.m.
    /// </summary>
    // Den här klassen genererades automatiskt av StronglyTypedResourceBuilder.
    // Genom att lägga till eller ta bort ett medlem ska samma sak göras i en uppdaterad version
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class FlexScheduledRuleTxt {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal FlexScheduledRuleTxt() {
        }
        
        /// <summary>
        ///   Returnerar den ResourceManager-instans i cachen som används av den här klassen.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LanvoTo.Rule.Flex.Scheduled.FlexScheduledRuleTxt", typeof(FlexScheduledRuleTxt).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Åsidosätter aktuell CurrentThread.CurrentUICulture-egenskap för den aktuella 
        ///   resurssökningen med hjälp av den här strongly typed-resursklassen.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
    }
}
