/*
 * Supplies planned schedule intervals for a time range, with an overload taking an extend span for
 * each end, and looks up date sets by id or by name.
 */
using System;
using System.Collections.Generic;

namespace LanvoTo.Contracts {
    public interface IContractScheduleProvider {
        List<EffectiveScheduleInterval> GetPlannedIntervals(DateTime from, DateTime to);
        List<EffectiveScheduleInterval> GetPlannedIntervals(DateTime from, TimeSpan extendFrom, DateTime to, TimeSpan extendTo);
        PRITANEX.Shared.DateSet.DateSet GetDateSet(int dateSetId);
        PRITANEX.Shared.DateSet.DateSet GetDateSetByName(String dateSetName);
    }
}
