namespace LanvoTo.Rule.Overtime.Base {
    /// <summary>
    ///   Resource class for the overtime rules' enum texts (OvertimeBaseRuleEnumsTxt.resx).
    /// </summary>
    public class OvertimeBaseRuleEnumsTxt {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("LanvoTo.Rule.Overtime.Base.OvertimeBaseRuleEnumsTxt", typeof(OvertimeBaseRuleEnumsTxt).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
