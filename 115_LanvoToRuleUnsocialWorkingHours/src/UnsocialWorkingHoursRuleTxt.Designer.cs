// The resource class of the unsocial working hours rule's texts (UnsocialWorkingHoursRuleTxt.resx).
namespace LanvoTo.Rule.UnsocialWorkingHours {
    internal class UnsocialWorkingHoursRuleTxt {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("LanvoTo.Rule.UnsocialWorkingHours.UnsocialWorkingHoursRuleTxt", typeof(UnsocialWorkingHoursRuleTxt).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
