/*
 * View models for one day of an organization schedule and the intervals in it. A day model spans
 * from its date to one day later and asks the parent OrganizationScheduleViewModel for intervals
 * and selections on every read, so the Invalidate methods only raise notifications that make
 * bindings fetch again. Intervals are either editable hourly ones over an HourlyScheduleInterval
 * or read-only attendance ones over a ScheduleInterval. Each carries an
 * OrganizationScheduleIntervalType that wraps either a custom type or a standard type.
 */
using System;
using System.Collections.Generic;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using System.Xml;

namespace LanvoTo.Client.Advanced
{
	public class OrganizationScheduleDayModel : ViewModel
	{
		OrganizationScheduleViewModel schedule;
		DateTime date;

		public OrganizationScheduleDayModel( OrganizationScheduleViewModel parent, DateTime date )
			: base( parent )
		{
			this.schedule = parent;
			this.date = date;
		}

		public DateTime DayStart
		{
			get { return date; }
		}

		public DateTime DayEnd
		{
			get { return date.AddDays( 1 ); }
		}

		public void InvalidateAll()
		{
			RaisePropertyChangedEvent( "Intervals", "Selection" );
		}

		public void InvalidateIntervals()
		{
			RaisePropertyChangedEvent( "Intervals" );
		}

		public IEnumerable<OrganizationPlannedScheduleInterval> Intervals
		{
			get
			{
				// Not cached; each read queries the parent again.
				return schedule.GetIntervalsForDate( this.DayStart, this.DayEnd );
			}
		}

		public void InvalidateSelection()
		{
			RaisePropertyChangedEvent( "Selection" );
		}

		public IEnumerable<OrganizationPlannedScheduleSelection> Selection
		{
			get
			{
				return schedule.GetSelectionForDate( this.DayStart, this.DayEnd );
			}
		}

	}

	public abstract class OrganizationPlannedScheduleInterval : ViewModel
	{
		bool isSelected;

		public abstract DateTime Start { get; set; }
		public abstract DateTime End { get; set; }
		public abstract TimeSpan Length { get; set; }
		public abstract ScheduleUsage Usage { get; }

		public abstract OrganizationScheduleIntervalType Type { get; set; }

		protected OrganizationPlannedScheduleInterval( ViewModel parent )
			: base( parent )
		{
		}

		public ViewModel Parent
		{
			get { return this.ParentModel; }
		}

		public bool IsSelected
		{
			set
			{
				// Only a real change raises IsSelected, so setting the same value again sends no
				// notification.
				if ( isSelected != value )
				{
					isSelected = value; RaisePropertyChangedEvent( "IsSelected" );
				}
			}
			get { return isSelected; }
		}

		public virtual bool IsReadOnly { get { return false; } }
	}

	public class OrganizationPlannedScheduleHourlyInterval : OrganizationPlannedScheduleInterval
	{
		HourlyScheduleInterval interval;
		OrganizationScheduleIntervalType type;
		ScheduleUsage source;

		public OrganizationPlannedScheduleHourlyInterval(ViewModel parent, HourlyScheduleInterval interval, ScheduleUsage source)
			: base( parent )
		{
			// interval.Item may hold a custom type or a standard type; the wrapper works out
			// which.
			this.type = new OrganizationScheduleIntervalType( this, interval.Item, source );
			this.interval = interval;
			this.source = source;
		}

		public override DateTime Start
		{
            get { return interval.Start; }
            set
			{
                interval.Start = value;
				// Length is notified too, because without a stored length it is computed as End
				// minus Start.
				this.RaisePropertyChangedEvent( "Start", "Length" );
			}
		}

		public override DateTime End
		{
			get { return interval.End; }
			set
			{
				interval.End = value;
				this.RaisePropertyChangedEvent( "End", "Length" );
			}
		}

		public override TimeSpan Length
		{
			get
			{
				// An empty stored length means the span is implicit, e.g. 08:00 to 12:30 gives
				// 4:30; otherwise the stored XML duration, such as PT2H, is parsed.
				if ( String.IsNullOrEmpty( interval.Length ) )
				{
					return interval.End - interval.Start;
				}
				else
				{
                    return XmlConvert.ToTimeSpan(interval.Length);
				}
			}
			set
			{
				// Keeps the interval's form: a stored length is rewritten as an XML duration,
				// while an implicit one moves End instead, so Start 08:00 plus 2 hours sets End to
				// 10:00.
				if ( !String.IsNullOrEmpty( interval.Length ) )
				{
					interval.Length = XmlConvert.ToString( value );
					this.RaisePropertyChangedEvent( "Length" );
				}
				else
				{
					interval.End = interval.Start.Add( value );
					this.RaisePropertyChangedEvent( "Length", "End" );
				}
			}
		}

		public override OrganizationScheduleIntervalType Type
		{
			get { return type; }
			set
			{
				this.type = value;
				this.RaisePropertyChangedEvent( "Type" );
			}
		}

        public HourlyScheduleInterval GetHourlyInterval()
		{
			// Copies the current type into Item before returning, because the Type setter only
			// swaps the wrapper; persist intervals through this method.
			this.interval.Item = type.IntervalType;
			return interval;
		}

		public override ScheduleUsage Usage
		{
			get { return source; }
		}
	}

	public class OrganizationPlannedScheduleReadOnlyInterval : OrganizationPlannedScheduleInterval
	{
        ScheduleInterval interval;
		OrganizationScheduleIntervalType type;

        public OrganizationPlannedScheduleReadOnlyInterval(ViewModel parent, ScheduleInterval interval)
			: base( parent )
		{
			this.type = new OrganizationScheduleIntervalType( this, interval.Type, ScheduleUsage.Attendance );
			this.interval = interval;
		}

		/// <summary>
		/// The Start, End and Type setters throw NotSupportedException; check IsReadOnly before
		/// editing.
		/// </summary>
		public override DateTime Start
		{
			get { return interval.Start; }
			set { throw new NotSupportedException(); }
		}

		public override DateTime End
		{
			get { return interval.End; }
			set { throw new NotSupportedException(); }
		}

		public override TimeSpan Length
		{
			get
			{
				// Without a stored LengthTS, the span is End minus Start.
				var len = interval.LengthTS;

				if ( !len.HasValue )
				{
					return interval.End - interval.Start;
				}
				else
				{
					return len.Value;
				}
			}
			set { new NotSupportedException(); }
		}

		public override OrganizationScheduleIntervalType Type
		{
			get { return type; }
			set { throw new NotSupportedException(); }
		}

		public override ScheduleUsage Usage
		{
			get { return ScheduleUsage.Attendance; }
		}

		public override bool IsReadOnly
		{
			get { return true; }
		}
	}

	/// <summary>
	/// Start and End are fixed at construction; the adding and removing flags stay writable.
	/// </summary>
	public class OrganizationPlannedScheduleSelection
	{
		public OrganizationPlannedScheduleSelection( DateTime start, DateTime end, bool isAdding, bool isRemoving )
		{
			Start = start;
			End = end;
			IsAdding = isAdding;
			IsRemoving = isRemoving;
		}

		public DateTime Start { get; private set; }

		public DateTime End { get; private set; }

		public bool IsAdding { get; set; }
		public bool IsRemoving { get; set; }
	}

	public class OrganizationScheduleIntervalType : ViewModel
	{
		ScheduleIntervalType type;
		ScheduleStandardIntervalType standardType;
		ScheduleUsage usage;

		/// <summary>
		/// type must be a ScheduleIntervalType or a ScheduleStandardIntervalType, and other types
		/// fail the cast. Only one of the two fields is filled, and a null type field means the
		/// standard one is in use.
		/// </summary>
		public OrganizationScheduleIntervalType(ViewModel parent, object type, ScheduleUsage usage)
			: base( parent )
		{
			if ( type is ScheduleIntervalType )
			{
				this.type = (ScheduleIntervalType)type;
			}
			else
			{
				this.standardType = (ScheduleStandardIntervalType)type;
			}

			this.usage = usage;
		}

		public string Category
		{
			get
			{
				return ( type != null ) ? ( type.Category ) : ( "Standardtyp" );
			}
		}

		public string Name
		{
			get
			{
				if ( type != null )
				{
					return type.Name;
				}
				else
				{
					return ScheduleStandardIntervalTypeNames.GetName( standardType );
				}
			}
		}

		public int? Id
		{
			get
			{
				// Only custom types have an id; standard types give null.
				return ( type != null ) ? ( type.Id.ToInternalInt() ) : ( (int?)null );
			}
		}

		public ScheduleUsage Usage
		{
			get { return usage; }
		}

		public object IntervalType
		{
			// Returns the wrapped value in the form the constructor accepts, which
			// GetHourlyInterval writes back into Item.
			get { return ( type != null ) ? ( (object)type ) : ( standardType ); }
		}
	}

}
