namespace LanvoTo.Rule.Identity {
    /// <summary>
    ///   En typ för cachelagring m.m. av lokaliserade resurser osv.
    /// </summary>
    // StronglyTypedResourceBuilder har genererats av klassen ”ResGen” 
    // via ett verktyg som heter ”ResGen” eller Visual Studio.  
    // För att lägga till eller ta bort en medlem, redigera .ResX-filen och kör sedan ResGen 
    // med /str-indikatorn igen, eller skapa om VS-projektet.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class IdentityRuleTxt {
        
        /// <summary>
        /// Created on first access and cached for the rest of the process; the null check is not
        /// locked, so two threads may each create one and the later assignment wins.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null by default, in which case lookups follow the current thread's CurrentUICulture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal IdentityRuleTxt() {
        }
        
        /// <summary>
        ///   Returnerar den cachelagrade ResourceManager-instans som används av den här klassen.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The resource name has to match the namespace and class name of the embedded
                    // .resx, or every lookup returns null.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LanvoTo.Rule.Identity.IdentityRuleTxt", typeof(IdentityRuleTxt).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Skriver över den aktuella trådens CurrentUICulture-egenskap för alla
        ///   resursuppslagningar med hjälp av denna starkt typade resursklass.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar ”Minimitestloop; tillsatt när texten var obefintlig.”.
        /// </summary>
        public static string MinTestText {
            get {
                // Looks up the string under the key MinTestText with the culture set on this
                // class, if there is one.
                return ResourceManager.GetString("MinTestText", resourceCulture);
            }
        }
    }
}
