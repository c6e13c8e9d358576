/*
 * Holds one property value with the period it is valid for; the DateTime extremes become open
 * (null) bounds, and ValidPeriod builds a new ViewPeriod from those bounds on each read.
 */
using PRITANEX.Shared.Orm;

namespace LanvoTo.WebTime.Bocif
{
    public class HistoricValue
    {
        public ViewPeriod ValidPeriod { get { return new ViewPeriod(this.ValidFrom, this.ValidTo); } }
        public System.DateTime? ValidFrom { get; private set; }
        public System.DateTime? ValidTo { get; private set; }

        public PropertyOperand Property { get; private set; }

        public object Value { get; private set; }

        public HistoricValue(System.DateTime validFrom, System.DateTime validTo, PropertyOperand property, object value)
        {
            // DateTime.MinValue means "no start", so it is stored as null; for example validFrom =
            // MinValue gives ValidFrom null.
            this.ValidFrom = validFrom == System.DateTime.MinValue ? (System.DateTime?)null : validFrom;
            // DateTime.MaxValue likewise becomes a null ValidTo, an open end.
            this.ValidTo = validTo == System.DateTime.MaxValue ? (System.DateTime?)null : validTo;
            this.Property = property;
            this.Value = value;
        }
    }
}
