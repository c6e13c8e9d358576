/*
 * Maps a row of the TSProjectReporting table to typed properties, with one DataColumn attribute
 * per column giving its name, ordinal and stored type. Plain columns are read and written through
 * GetValue and SetValue at their ordinal. Date and time-span columns are stored as int and pass
 * through converters via GetConvertedValue and SetConvertedValue. Relation properties reuse a
 * foreign-key ordinal to load or assign the related entity. The shared Op operand set, returned by
 * GetOperands, ties the entity to the query operands declared in the nested Operands class.
 */
using System;
using PRITANEX.Shared.Orm;
using PRITANEX.Shared.Converters;
using System.Diagnostics;

namespace LanvoTo.Entities
{

    [DataTable("TSProjectReporting")]
    public partial class ProjectReporting : DataEntity
    {
        protected override EntityOperands GetOperands()
        {
            return Op;
        }
        /// <summary>
        /// Each CName_ property returns the same literal as the name in the DataColumn attribute
        /// below it, so code can refer to a column name without repeating the string.
        /// </summary>
        public static string CName_pk {get { return "pk"; }}
        /// <summary>
        /// Identity column at ordinal 0. The property has only a getter, so callers can read the
        /// stored value but cannot assign it through this class.
        /// </summary>
        [DataColumn("pk", 0, typeof(int?), IsIdentity=true)]
        public override int? Id
        {
            get
            {
                return base.GetValue<int?>(0);
            }
        }
        
        public static string CName_rowVersion {get { return "rowVersion"; }}
        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion=true)]
        public override int? RowVersion
        {
            get
            {
                return base.GetValue<int?>(1);
            }
        }
        
        public static string CName_from {get { return "from"; }}
        /// <summary>
        /// From is a non-nullable DateTime stored as an int through NullableDateTimeConverter. To,
        /// below, uses the same converter but is typed DateTime? and marked IsNullable.
        /// </summary>
        [DataColumn("from", 2, typeof(int), ValueConverterType = typeof(NullableDateTimeConverter))]
        public DateTime From
        {
            get { return GetConvertedValue<DateTime>(2); }
            set { SetConvertedValue<DateTime>(2, value); }
        }
        
        public static string CName_to {get { return "to"; }}
        [DataColumn("to", 3, typeof(int?), IsNullable=true, ValueConverterType = typeof(NullableDateTimeConverter))]
        public DateTime? To
        {
            get { return (DateTime?)GetConvertedValue<DateTime?>(3); }
            set { SetConvertedValue<DateTime?>(3, value); }
        }
        
        public static string CName_fk_activity {get { return "fk_activity"; }}
        [DataColumn("fk_activity", 4, typeof(int?), IsNullable=true, IsForeign=true, ForeignType = typeof(Activity))]
        public int? ActivityId
        {
            get { return base.GetValue<int?>(4); }
            set { SetValue<int?>(4, value); }
        }
        
        public static string CName_timeAmount {get { return "timeAmount"; }}
        /// <summary>
        /// TimeAmount is a TimeSpan? converted to an int column. The cast in the getter only
        /// restates the generic type argument.
        /// </summary>
        [DataColumn("timeAmount", 5, typeof(int?), IsNullable=true, ValueConverterType = typeof(NullableTimeSpanConverter))]
        public TimeSpan? TimeAmount
        {
            get { return (TimeSpan?)GetConvertedValue<TimeSpan?>(5); }
            set { SetConvertedValue<TimeSpan?>(5, value); }
        }
        
        public static string CName_unitAmount {get { return "unitAmount"; }}
        [DataColumn("unitAmount", 6, typeof(int?), IsNullable=true)]
        public int? UnitAmount
        {
            get { return base.GetValue<int?>(6); }
            set { SetValue<int?>(6, value); }
        }
        
        public static string CName_percentage {get { return "percentage"; }}
        [DataColumn("percentage", 7, typeof(int?), IsNullable=true)]
        public int? Percentage
        {
            get { return base.GetValue<int?>(7); }
            set { SetValue<int?>(7, value); }
        }
        
        public static string CName_fk_resourceMembershipOID {get { return "fk_resourceMembershipOID"; }}
        /// <summary>
        /// Unlike ActivityId, this foreign key is a plain int and is declared without IsNullable.
        /// </summary>
        [DataColumn("fk_resourceMembershipOID", 8, typeof(int), IsForeign=true, ForeignType = typeof(ResourceMembershipOID))]
        public int ResourceMembershipOId
        {
            get { return base.GetValue<int>(8); }
            set { SetValue<int>(8, value); }
        }
        
        public static string CName_secondUnitAmount {get { return "secondUnitAmount"; }}
        [DataColumn("secondUnitAmount", 9, typeof(int?), IsNullable=true)]
        public int? SecondUnitAmount
        {
            get { return base.GetValue<int?>(9); }
            set { SetValue<int?>(9, value); }
        }
        
        public static string CName_isManualTransaction {get { return "isManualTransaction"; }}
        [DataColumn("isManualTransaction", 10, typeof(bool))]
        public bool IsManualTransaction
        {
            get { return base.GetValue<bool>(10); }
            set { SetValue<bool>(10, value); }
        }
        /// <summary>
        /// Hidden from debugger windows, so inspecting the entity does not evaluate the getter and
        /// load the related Activity. It shares ordinal 4 with ActivityId.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Activity Activity
        {
          get { return base.GetRelatedValue<Activity, Activity.Operands>(4);  }
          set { SetRelatedValue<Activity>(4, value); }
          
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ResourceMembershipOID ResourceMembershipO
        {
          get { return base.GetRelatedValue<ResourceMembershipOID, ResourceMembershipOID.Operands>(8);  }
          set { SetRelatedValue<ResourceMembershipOID>(8, value); }
          
        }

        public ProjectReporting()
        {
        }

        /// <summary>
        /// Created once through the internal singleton constructor. GetOperands returns this one
        /// instance for every ProjectReporting.
        /// </summary>
        public static readonly ProjectReporting.Operands Op = new ProjectReporting.Operands(true);
    }
}
