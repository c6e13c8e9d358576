/*
 * Defines two binary operators whose operands have fixed roles. DateSetStarting uses the points of
 * its first operand to split the calculation period. It enumerates startingSet over that set's
 * extended period and turns the points into non-overlapping intervals. It then enumerates
 * synchedSet separately inside each interval and clips each result to the requested period.
 * DateSetFinishing stores and prints its two operands, but both of its constructors throw
 * NotImplementedException after storing them, and so do its evaluation methods.
 */
using System;
using System.Collections.Generic;

namespace PRITANEX.Shared.DateSet {
    #region Starting

    // This operator is not symetrical
    [Serializable]
    public class DateSetStarting : DateSet {
        // starts after
        private DateSet startingSet;
        /// <summary>
        /// startingSet drives the splitting and synchedSet is evaluated within each piece, so
        /// swapping the operands changes the result.
        /// </summary>
        private DateSet synchedSet;

        public DateSetStarting() {
        }

        public DateSetStarting(DateSet startingSet, DateSet synchedSet) {
            this.startingSet = startingSet;
            this.synchedSet = synchedSet;
        }

        public override TimeCollection ExtendCalcPeriod(bool inverse, TimeCollection calcPeriod, bool extendEnd) {
            // Only startingSet widens the period; synchedSet is always enumerated inside intervals
            // taken from that widened period.
            return startingSet.ExtendCalcPeriod(inverse, calcPeriod, extendEnd);
        }

        /// <summary>
        /// Equality is positional: each operand must equal its counterpart in the same role.
        /// </summary>
        public override bool Equals(DateSet other) {
            bool x;
            x  = other is DateSetStarting;
            x  = (x && startingSet.Equals((other as DateSetStarting).startingSet) 
                    &&  synchedSet.Equals((other as DateSetStarting).synchedSet));
            return x;
        }

        public DateSet LExpr {
            get { return startingSet; }
            set { startingSet = value;}
        }

        public DateSet RExpr {
            get { return synchedSet; }
            set { synchedSet = value; }
        }

        // timeCollection is needed so this method will know the
        // range of the while period
        public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation) {
            // The starting set is enumerated over SCalcP rather than timeCollection, so points
            // inside the extended period but outside timeCollection still produce intervals.
            TimeCollection SCalcP = startingSet.ExtendCalcPeriod(false, timeCollection);
            TimeCollection S = startingSet.Enumerate(SCalcP);
            // Each resulting interval is one piece in which synchedSet is evaluated afresh.
            TimeCollection SasIntervals = S.PointList2IntervalsNoOverlapping(SCalcP);
            TimeCollection output = new TimeCollection();

            foreach (TimeEntry te in SasIntervals) {
                TimeCollection te_ = new TimeCollection();
                te_.Add(te);
                // The nested calls use the single-argument Enumerate, so mergeOperation and
                // lassoOperation are not passed to either operand.
                TimeCollection ownSet = synchedSet.Enumerate(te_); // syncSet
                // Clipping to timeCollection drops whatever the widened period added outside the
                // requested range.
                TimeCollection ownPeriod = ownSet.Intersect(timeCollection);
                output.Add(ownPeriod);
            }

            // Without mergeOperation, each interval's entries stay as they were added.
            if (mergeOperation)
                return output.Merge();
            else
                return output;
        }

        public override void UpdateNamedDateSetId() {
            startingSet.UpdateNamedDateSetId();
            synchedSet.UpdateNamedDateSetId();
        }

        /// <summary>
        /// Named sets of both operands, startingSet's first.
        /// </summary>
        public override List<DateSetNamed> GetDateSetNamed() {
            List<DateSetNamed> output = new List<DateSetNamed>();
            output.AddRange(startingSet.GetDateSetNamed());
            output.AddRange(synchedSet.GetDateSetNamed());
            return output;
        }

        public override string ToStringNoResolve() {
            return "DateSetStarting(" + startingSet.ToStringNoResolve() + ", " + synchedSet.ToStringNoResolve() + ")";
        }

        public override string ToString() {
            return "DateSetStarting(" + startingSet.ToString() + ", " + synchedSet.ToString() + ")";
        }

        public override string ToString(string indent) {
            return "DateSetStarting(\r\n" + indent + startingSet.ToString(indent + "  ") + ", \r\n" + indent + synchedSet.ToString(indent + "  ") + "\r\n" + indent + ")";
        }

    }
    #endregion

    #region Finishing
    [Serializable]
    public class DateSetFinishing : DateSet {
        // ends after
        private DateSet finishingSet;
        private DateSet synchedSet;

        public DateSetFinishing() {
            throw new System.NotImplementedException("DateSetFinishing is not implemented.");
        }

        /// <summary>
        /// The fields are assigned before the throw, but the exception means no constructed object
        /// reaches the caller.
        /// </summary>
        public DateSetFinishing(DateSet finishingSet, DateSet synchedSet) {
            this.finishingSet = finishingSet;
            this.synchedSet = synchedSet;
            throw new System.NotImplementedException("DateSetFinishing is not implemented.");
        }

        public override bool Equals(DateSet other) {
            bool x;
            x = other is DateSetFinishing;
            x = (x && finishingSet.Equals((other as DateSetFinishing).finishingSet) && synchedSet.Equals((other as DateSetFinishing).synchedSet));
            return x;
        }

        public DateSet LExpr {
            get { return finishingSet; }
            set { finishingSet = value; }
        }

        public DateSet RExpr {
            get { return synchedSet; }
            set { synchedSet = value; }
        }

        public override TimeCollection ExtendCalcPeriod(bool inverse, TimeCollection calcPeriod, bool extendEnd) {
            throw new System.NotImplementedException("ExtendCalcPeriod - DateSetFinishing");
        }

        public override TimeCollection Enumerate(TimeCollection timeCollection) {
            throw new System.NotImplementedException("Enumerate - DateSetFinishing");
        }

        public override void UpdateNamedDateSetId() {
            throw new System.NotImplementedException("UpdateNamedDateSetId - DateSetFinishing");
        }

        public override List<DateSetNamed> GetDateSetNamed() {
            throw new System.NotImplementedException("GetDateSetNamed - DateSetFinishing");
        }

        public override string ToString() {
            return "DateSetFinishing(" + finishingSet.ToString() + ", " + synchedSet.ToString() + ")";
        }

        public override string ToString(string indent) {
            return "DateSetFinishing(\r\n" + indent + finishingSet.ToString(indent + "  ") + ", \r\n" + indent + synchedSet.ToString(indent + "  ") + "\r\n" + indent + ")";
        }

    }
    #endregion

  
}
