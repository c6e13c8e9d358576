// The strongly typed resource class for CC3TimeRTxtTable3.resx (text table 3 the terminals ask for, keys TimeR_TextId_<number>).
namespace LanvoTo.Component.CC3 {
    public class CC3TimeRTxtTable3 {
        private static global::System.Resources.ResourceManager resourceMan;

        internal CC3TimeRTxtTable3() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("LanvoTo.Component.CC3.CC3TimeRTxtTable3", typeof(CC3TimeRTxtTable3).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
