/*
 * Gathers notification event arguments so that they are posted together after commit. Equals and
 * GetHashCode make any two instances equal. Merge appends the other action's first argument to a
 * list seeded with this action's own first argument. Execute sends that list, or only the first
 * argument if nothing was merged.
 */
using System.Collections.Generic;
using PRITANEX.Collections;

namespace LanvoTo.WebTime.Bocif {
    public class PostNotificationAction : IMergeableAction {

        public PostNotificationAction(NotificationEventArgs args) {
            first = args;
        }

        #region Instance Variables

        NotificationEventArgs first;
        List<NotificationEventArgs> all;

        #endregion

        #region Methods

        public void Merge(IMergeableAction other) {
            if (all == null) {
                all = new List<NotificationEventArgs>();
                all.Add(first);
            }
            all.Add(((PostNotificationAction)other).first);
        }

        public void Execute() {
            Notify.NotifyPostCommit(all ?? first.AsEnumerable());
        }

        public override bool Equals(object obj) {
            return obj is PostNotificationAction;
        }

        public override int GetHashCode() {
            return typeof(PostNotificationAction).GetHashCode();
        }

        #endregion
    }
}
