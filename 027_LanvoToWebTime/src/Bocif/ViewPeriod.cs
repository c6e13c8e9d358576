namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;
    using System;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ViewPeriod")]
    public class ViewPeriod {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 0, ElementName="Start")]
        public System.DateTime Start;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StartSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 1, ElementName="End")]
        public System.DateTime End;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EndSpecified;

        /// <remarks/>
        public ViewPeriod() {
        }

        /// <remarks/>
        public ViewPeriod(System.DateTime start, bool startSpecified, System.DateTime end, bool endSpecified) {
            this.Start = start;
            this.StartSpecified = startSpecified;
            this.End = end;
            this.EndSpecified = endSpecified;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsNow {
            get { return StartIsNow && EndIsNow; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StartIsNow { get; private set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EndIsNow { get; private set; }

        /// <summary>
        /// Create a new ViewPeriod
        /// </summary>
        /// <remarks/>
        public ViewPeriod(DateTime? start, DateTime? end) {
            if (start != null) {
                this.Start = start.Value;
                this.StartSpecified = true;
            }
            if (end != null) {
                this.End = end.Value;
                this.EndSpecified = true;
            }
        }

        /// <summary>
        /// Nullable accessor for the Start field, using the StartSpecified boolean.
        /// </summary>
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public DateTime? NullableStart {
            get {
                if (!StartSpecified) return null;
                else return Start;
            }
            set {
                if (value.HasValue) {
                    StartSpecified = true;
                    Start = value.Value;
                }
                else {
                    StartSpecified = false;
                    Start = DateTime.MinValue;
                }
            }
        }

        /// <summary>
        /// Nullable accessor for the End field, using the EndSpecified boolean.
        /// </summary>
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public DateTime? NullableEnd {
            get {
                if (!EndSpecified) return null;
                else return End;
            }
            set {
                if (value.HasValue) {
                    EndSpecified = true;
                    End = value.Value;
                }
                else {
                    EndSpecified = false;
                    End = DateTime.MaxValue;
                }
            }
        }

        /// <summary>
        /// Create a new ViewPeriod that equals the system time now (in one single instant)
        /// </summary>
        /// <remarks/>
        public static ViewPeriod Now {
            get {
                DateTime now = DateTime.Now;
                ViewPeriod vp = new ViewPeriod(now, true, now, true);
                vp.StartIsNow = true;
                vp.EndIsNow = true;
                return vp;
            }
        }

        /// <summary>
        /// Create a new ViewPeriod that starts now and has no end
        /// </summary>
        /// <remarks/>
        public static ViewPeriod NowUntilForever {
            get {
                ViewPeriod vp = new ViewPeriod(DateTime.Now, true, DateTime.MaxValue, false);
                vp.StartIsNow = true;
                return vp;
            }
        }

        /// <summary>
        /// Create a new ViewPeriod that always exists
        /// </summary>
        /// <remarks/>
        public static ViewPeriod Always {
            get {
                return new ViewPeriod(DateTime.MinValue, false,
                    DateTime.MaxValue, false);
            }
        }

        /// <summary>
        /// Create a new ViewPeriod that has no start and ends at 'now'.
        /// </summary>
        /// <remarks/>
        public static ViewPeriod UntilNow {
            get {
                ViewPeriod vp = new ViewPeriod(DateTime.MinValue, false,
                    DateTime.Now, true);
                vp.EndIsNow = true;
                return vp;
            }
        }

        /// <summary>
        /// Creates a new ViewPeriod with the given start and end times.
        /// </summary>
        /// <remarks/>
        public static ViewPeriod FromDateTime(DateTime start, DateTime end) {
            ViewPeriod ret = new ViewPeriod();
            ret.Start = start;
            ret.StartSpecified = start != DateTime.MinValue;
            ret.End = end;
            ret.EndSpecified = end != DateTime.MaxValue;
            return ret;
        }

        /// <summary>
        /// Make a deep copy of this ViewPeriod object.
        /// </summary>
        /// <remarks/>
        public ViewPeriod Clone() {
            return new ViewPeriod(Start, StartSpecified, End, EndSpecified);
        }

        /// <summary>
        /// Make this ViewPeriod a copy of the given ViewPeriod object.
        /// </summary>
        /// <remarks/>
        public void CopyFrom(ViewPeriod period) {
            Start = period.Start;
            StartSpecified = period.StartSpecified;
            End = period.End;
            EndSpecified = period.EndSpecified;
        }

        /// <summary>
        /// Check if this ViewPeriod intersects the half-open interval [start, end).
        /// </summary>
        /// <remarks/>
        public bool IsIntersecting(DateTime start, DateTime end) {
            DateTime s = NullableStart.HasValue ? NullableStart.Value : DateTime.MinValue;
            DateTime e = NullableEnd.HasValue ? NullableEnd.Value : DateTime.MaxValue;
            return s < end && e > start;
        }

        /// <summary>
        /// Intersect this ViewPeriod with the half-open interval [start, end)
        /// </summary>
        /// <remarks/>
        public ViewPeriod Intersect(DateTime start, DateTime end) {
            DateTime s = NullableStart.HasValue ? NullableStart.Value : DateTime.MinValue;
            DateTime e = NullableEnd.HasValue ? NullableEnd.Value : DateTime.MaxValue;
            s = (s > start) ? s : start;
            e = (e < end) ? e : end;
            return new ViewPeriod((s == DateTime.MinValue) ? new Nullable<DateTime>() : s,
                      (e == DateTime.MaxValue) ? new Nullable<DateTime>() : e);
        }

        /// <summary>
        /// Return the part of this ViewPeriod that does NOT intersect with
        /// the half-open interval [start, end).
        /// </summary>
        /// <remarks/>
        public ViewPeriod NotIntersect(DateTime start, DateTime end) {
            DateTime s = NullableStart.HasValue ? NullableStart.Value : DateTime.MinValue;
            DateTime e = NullableEnd.HasValue ? NullableEnd.Value : DateTime.MaxValue;
            DateTime s2 = (s < start ? s : (s > start ? start : (e < end ? e : end)));
            e = (e > end ? e : (e < end ? end : (s < start ? start : s)));
            return new ViewPeriod((s2 == DateTime.MinValue ? new Nullable<DateTime>() : s2),
                (e == DateTime.MaxValue ? new Nullable<DateTime>() : e));
        }

        /// <summary>
        /// Create a new ViewPeriod which is the union of this ViewPeriod and the given interval,
        /// i.e., it starts at the smallest start time and ends at the highest end time.
        /// </summary>
        /// <remarks/>
        public ViewPeriod Union(DateTime start, DateTime end) {
            DateTime s = NullableStart.HasValue ? NullableStart.Value : DateTime.MinValue;
            DateTime e = NullableEnd.HasValue ? NullableEnd.Value : DateTime.MaxValue;
            s = (s < start) ? s : start;
            e = (e > end) ? e : end;
            return new ViewPeriod((s == DateTime.MinValue) ? new Nullable<DateTime>() : s,
                      (e == DateTime.MaxValue) ? new Nullable<DateTime>() : e);
        }

        /// <summary>
        /// Create a new ViewPeriod which is the union of both ViewPeriods,
        /// i.e., it starts at the smallest start time and ends at the highest end time.
        /// </summary>
        /// <remarks/>
        public ViewPeriod Union(ViewPeriod vp) {
            DateTime a = NullableStart.HasValue ? NullableStart.Value : DateTime.MinValue;
            DateTime b = NullableEnd.HasValue ? NullableEnd.Value : DateTime.MaxValue;
            DateTime c = vp.NullableStart.HasValue ? (a < vp.NullableStart.Value ? a : vp.NullableStart.Value) : DateTime.MinValue;
            DateTime d = vp.NullableEnd.HasValue ? (b > vp.NullableEnd.Value ? b : vp.NullableEnd.Value) : DateTime.MaxValue;
            return new ViewPeriod((c == DateTime.MinValue) ? new Nullable<DateTime>() : c,
                      (d == DateTime.MaxValue) ? new Nullable<DateTime>() : d);
        }


        /// <summary>
        /// Extends the start/end of this interval by the given timespans.
        /// </summary>
        /// <remarks/>
        public ViewPeriod Extend(TimeSpan before, TimeSpan after) {
            return new ViewPeriod(!NullableStart.HasValue ? NullableStart : NullableStart.Value.Add(-before),
                      !NullableEnd.HasValue ? NullableEnd : NullableEnd.Value.Add(after));
        }

        /// <summary>
        /// Check if this ViewPeriod has zero length, i.e. that the start and end
        /// dates are equal. An empty period is thus an instant in time.
        /// </summary>
        /// <remarks/>
        public bool HasZeroLength {
            get {
                DateTime start = NullableStart.HasValue ? NullableStart.Value : DateTime.MinValue;
                DateTime end = NullableEnd.HasValue ? NullableEnd.Value : DateTime.MaxValue;
                return start == end;
            }
        }
    }
}
