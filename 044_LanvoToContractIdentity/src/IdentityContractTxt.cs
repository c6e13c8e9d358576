// The strongly typed resource class for IdentityContractTxt.resx (texts of the base contract's editors).
namespace LanvoTo.Contract.Identity {
    public class IdentityContractTxt {
        private static global::System.Resources.ResourceManager resourceMan;

        internal IdentityContractTxt() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("LanvoTo.Contract.Identity.IdentityContractTxt", typeof(IdentityContractTxt).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
