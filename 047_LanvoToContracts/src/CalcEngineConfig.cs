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

    [Serializable]
    public class CalcEngineTypeIdentifier {
        public string Name { get; set; }
        public string Uri { get; set; }
        public string Version { get; set; }
    }
}
