namespace LanvoTo.Rule.PartTimeOvertime.Relative {
    /// <summary>
    ///   Resource class for the relative part-time overtime rule's texts (PartTimeOvertimeRelativeRuleTxt.resx).
    /// </summary>
    internal class PartTimeOvertimeRelativeRuleTxt {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("LanvoTo.Rule.PartTimeOvertime.Relative.PartTimeOvertimeRelativeRuleTxt", typeof(PartTimeOvertimeRelativeRuleTxt).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
