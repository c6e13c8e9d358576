namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Day numbers of the sick rule's intervals, as AbsenceSickRule.GetIntervalSubType takes them:
    /// day 0 is the qualifying day (karensdag), the day with the 100 % deduction instead of sick pay.
    /// </summary>
    internal static class AbsenceSickInterval
    {
        public const int AbsenceSick100pctKarensdayInsteadyPay = 0;
    }
}
