/*
 * Declares the calculation engine seam: a control identifies an engine type and builds an engine
 * from a config, a manager registers types and resolves a config to an engine, and the engine
 * calculates activity progress against a workpass provider.
 */
using System.Collections.Generic;

namespace LanvoTo.Contracts
{
    public interface ICalcEngine
    {
        void Calculate(IContractWorkpassProvider provider, ActivityProgress activityProgress, Dictionary<string, List<int>> accountReferenceDictionary);
        void CalculateTimeAmount(IContractWorkpassProvider provider, ActivityProgressTimeAmount activityProgress, Dictionary<string, List<int>> accountReferenceDictionary);
        void SetStandardIntervalMap(Dictionary<WebTime.Bocif.ScheduleStandardIntervalType, int> dictionary);


    }

    public interface ICalcEngineControl
    {
        CalcEngineTypeIdentifier GetIdentifier();
        ICalcEngine CreateCalcEngine(CalcEngineConfig config);
    }


    public interface ICalcEngineManager
    {
        void RegisterCalcEngine(CalcEngineTypeIdentifier id);
        CalcEngineTypeIdentifier[] GetCalcEngineTypes();
        ICalcEngine GetCalcEngine(CalcEngineConfig config);
    }

}
