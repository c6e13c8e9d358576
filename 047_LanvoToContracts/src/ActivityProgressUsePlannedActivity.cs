/*
 * Declares a serializable ActivityProgress subtype whose ToString prefixes the base class's text
 * with its own type name.
 */
using System;

namespace LanvoTo.Contracts {
    [Serializable]
    public class ActivityProgressUsePlannedActivity : ActivityProgress {

        public ActivityProgressUsePlannedActivity() {
            throw new NotImplementedException("Planned activity");
        }
        public override string ToString() {
            return string.Format("ActivityProgressUsePlannedActivity {0}", base.ToString());
        }
    }
}
