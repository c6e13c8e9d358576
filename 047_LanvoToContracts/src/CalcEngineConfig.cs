using System;

namespace LanvoTo.Contracts {
    /// <summary>
    /// Configuration of one calc engine instance: its type is picked by Uri, with Config holding the
    /// raw settings.
    /// </summary>
    [Serializable]
    public class CalcEngineConfig {
        public string Name { get; set; }
        public string Uri { get; set; }
        public string Config { get; set; }
        public CalcEngineReferenceConfig References { get; set; }
    }

    /// <summary>
    /// Reference table of the schedule intervals a calc engine uses.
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

    [Serializable]
    public class CalcEngineTypeIdentifier {
        public string Name { get; set; }
        public string Uri { get; set; }
        public string Version { get; set; }
    }
}
