// The strongly typed resource class for CC3TimeRTxtTable2.resx (text table 2 the terminals ask for, keys TimeR_TextId_<number>).
namespace LanvoTo.Component.CC3 {
    public class CC3TimeRTxtTable2 {
        private static global::System.Resources.ResourceManager resourceMan;

        internal CC3TimeRTxtTable2() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("LanvoTo.Component.CC3.CC3TimeRTxtTable2", typeof(CC3TimeRTxtTable2).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
