/*
 * Pairs a start DateSet with a meeting DateSet and supports only equality: Equals matches another
 * DateSetMeeting whose two parts are each equal, while ExtendCalcPeriod, Enumerate,
 * UpdateNamedDateSetId and GetDateSetNamed each throw NotImplementedException.
 */
using System;
using System.Collections.Generic;

namespace PRITANEX.Shared.DateSet
{
    // Not Used
    [Serializable]
    public class DateSetMeeting : DateSet
    {
        private DateSet dateSetStart;
        private DateSet meetingDateSet;

        public DateSetMeeting() {
        }

        public DateSetMeeting(DateSet dateSetStart, DateSet meetingDateSet) {
            this.dateSetStart = dateSetStart;
            this.meetingDateSet = meetingDateSet;
        }

        public override bool Equals(DateSet other) {
            bool x;
            x = other is DateSetMeeting;
            x = (x && dateSetStart.Equals((other as DateSetMeeting).dateSetStart) && meetingDateSet.Equals((other as DateSetMeeting).meetingDateSet));
            return x;
        }

        public override TimeCollection ExtendCalcPeriod(bool inverse, TimeCollection calcPeriod, bool extendEnd) {
            throw new System.NotImplementedException("ExtendCalcPeriod - DateSetMeeting");
        }

        /// <summary>
        /// This overrides the single-argument Enumerate, unlike the three-argument overrides in the
        /// other operators.
        /// </summary>
        public override TimeCollection Enumerate(TimeCollection timeCollection) {
            throw new System.NotImplementedException("DateSetMeeting Enuemrate");
        }

        public override void UpdateNamedDateSetId() {
            throw new System.NotImplementedException("UpdateNamedDateSetId - DateSetMeeting");
        }

        public override List<DateSetNamed> GetDateSetNamed() {
            throw new System.NotImplementedException("GetDateSetNamed - DateSetMeeting");
        }

    }
}
