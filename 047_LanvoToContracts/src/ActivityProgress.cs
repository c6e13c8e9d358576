using System;

namespace LanvoTo.Contracts {
    /// <summary>
    /// A reported activity (project) period of a resource; To is null while the activity is open.
    /// </summary>
    [Serializable]
    public class ActivityProgress {
        public int activityProgessId;
        public int? ActivityId { get; set; }
        public DateTime From { get; set; }
        public DateTime? To { get; set; }
        public bool IsDeleted { get; set; }

        public override string ToString() {
            return string.Format("{0} {1}-{2} activity {3}", activityProgessId, From, To, ActivityId);
        }
    }

    /// <summary>
    /// An activity reported as a bare time amount at From.
    /// </summary>
    [Serializable]
    public class ActivityProgressTimeAmount : ActivityProgress {
        public TimeSpan TimeAmount { get; set; }
    }

    /// <summary>
    /// An activity whose time is taken from the work passes it overlaps.
    /// </summary>
    [Serializable]
    public class ActivityProgressUseDurationFromWorkPass : ActivityProgress {
    }
}
