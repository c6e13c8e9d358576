/*
 * Pieces for planned schedule details: a handler whose query is EmptyQuery, and a filter exposing
 * an Id, an individual schedule id and an individual schedule type as its properties. Text filters
 * fill only the Id, while the type operand is filled through TryAssign or TryParse.
 */
using System;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
	public class PlannedScheduleDetailsEntityHandler : ManagedEntityHandler<object, object, ResourceFilter>
	{
		public override EntityQuery GetQuery()
		{
			return EmptyQuery;
		}
	}

	public class PlannedScheduleResourceFilter : ResourceFilter
	{
		public ResourceInternalIdentifier Id { get; set; }
		public ResourceInternalIdentifier IndividualScheduleId { get; set; }
		public PlannedScheduleIndividualScheduleType IndividualScheduleType { get; set; }

		public PlannedScheduleResourceFilter()
		{
			Id = new ResourceInternalIdentifier();
			IndividualScheduleId = new ResourceInternalIdentifier();
			IndividualScheduleType = new PlannedScheduleIndividualScheduleType();
		}

		protected override ResourceFilterPropertyOperand[] Properties
		{
			get { return new ResourceFilterPropertyOperand[] { Id, IndividualScheduleId, IndividualScheduleType}; }
		}

		public override void AssignFromString(string filter)
		{
			// Null or empty text leaves every property unset; other text must parse as an Id, or a
			// localized ArgumentException is thrown.
			if (!string.IsNullOrEmpty(filter) && !Id.TryParse(filter))
			{
				throw new ArgumentException(Localization.GetText(Texts.InvalidIdentifierFormat));
			}
		}
	}

	public class PlannedScheduleIndividualScheduleType : ResourceFilterPropertyOperand
	{
		IndividualScheduleType? value;
		internal override bool TryAssign(object value)
		{
			if (value is IndividualScheduleType)
			{
				this.value = (IndividualScheduleType)value;
				return true;
			}

			return false;
		}

		internal override bool TryParse(string str)
		{
			try
			{
				// Enum.Parse accepts member names or numeric text; any exception is swallowed and
				// reported as false.
				value = (IndividualScheduleType)Enum.Parse(typeof(IndividualScheduleType), str);
				return true;
			}
			catch
			{ }

			return false;
		}

		public IndividualScheduleType Value
		{
			// Reading this while HasValue is false throws, as Nullable.Value does.
			get { return value.Value; }
		}

		public override bool HasValue
		{
			get { return value.HasValue; }
		}
	}
}
