// The strongly typed resource class for CC3TimeRTxtTable1.resx (text table 1 the terminals ask for, keys TimeR_TextId_<number>).
namespace LanvoTo.Component.CC3 {
    public class CC3TimeRTxtTable1 {
        private static global::System.Resources.ResourceManager resourceMan;

        internal CC3TimeRTxtTable1() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("LanvoTo.Component.CC3.CC3TimeRTxtTable1", typeof(CC3TimeRTxtTable1).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
