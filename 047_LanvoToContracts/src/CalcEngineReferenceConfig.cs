using System;

namespace LanvoTo.Contracts {
    /// <summary>
    /// Reference table a calc engine uses for schedule intervals; built with internal ids.
    /// </summary>
    [Serializable]
    public class CalcEngineReferenceConfig {
        public CalcEngineReference[] ScheduleIntervals { get; set; }
    }

    /// <summary>
    /// One Value to Id pair in a calc engine reference table.
    /// </summary>
    [Serializable]
    public class CalcEngineReference {
        public int Value { get; set; }
        public int Id { get; set; }
    }
}
