/*
 * Maps a row of TSRegistration to typed properties, each bound to a column ordinal by its
 * DataColumn attribute and read or written through the base value methods at that ordinal. Time
 * and Direction are stored as int columns and pass through NullableDateTimeConverter and
 * EnumEntityValueConverter<RegistrationDirection>. EmpId and SourceId are non-nullable foreign
 * keys, while WorkPassId and ReasonId may be null. The four relation properties load or assign the
 * related entity through the same ordinals as those keys.
 */
using System;
using PRITANEX.Shared.Orm;
using PRITANEX.Shared.Converters;
using System.Diagnostics;

namespace LanvoTo.Entities
{

    [DataTable("TSRegistration")]
    public partial class Registration : DataEntity
    {
        protected override EntityOperands GetOperands()
        {
            return Op;
        }
        /// <summary>
        /// The key column here is named pk_registrations, unlike pk in ProjectReporting, so refer
        /// to it through CName_pk_registrations rather than a literal.
        /// </summary>
        public static string CName_pk_registrations {get { return "pk_registrations"; }}
        [DataColumn("pk_registrations", 0, typeof(int?), IsIdentity=true)]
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
        
        public static string CName_fk_empId {get { return "fk_empId"; }}
        [DataColumn("fk_empId", 2, typeof(int), IsForeign=true, ForeignType = typeof(EmployeeOID))]
        public int EmpId
        {
            get { return base.GetValue<int>(2); }
            set { SetValue<int>(2, value); }
        }
        
        public static string CName_time {get { return "time"; }}
        /// <summary>
        /// A non-nullable DateTime stored as int. The converter translates the value in both
        /// directions through GetConvertedValue and SetConvertedValue.
        /// </summary>
        [DataColumn("time", 3, typeof(int), ValueConverterType = typeof(NullableDateTimeConverter))]
        public DateTime Time
        {
            get { return GetConvertedValue<DateTime>(3); }
            set { SetConvertedValue<DateTime>(3, value); }
        }
        
        public static string CName_fk_source {get { return "fk_source"; }}
        [DataColumn("fk_source", 4, typeof(int), IsForeign=true, ForeignType = typeof(RegistrationSource))]
        public int SourceId
        {
            get { return base.GetValue<int>(4); }
            set { SetValue<int>(4, value); }
        }
        
        public static string CName_deleted {get { return "deleted"; }}
        /// <summary>
        /// Deleted is a plain bool column, and nothing in this class checks it.
        /// </summary>
        [DataColumn("deleted", 5, typeof(bool))]
        public bool Deleted
        {
            get { return base.GetValue<bool>(5); }
            set { SetValue<bool>(5, value); }
        }
        
        public static string CName_fk_workPass {get { return "fk_workPass"; }}
        [DataColumn("fk_workPass", 6, typeof(int?), IsNullable=true, IsForeign=true, ForeignType = typeof(Workpass))]
        public int? WorkPassId
        {
            get { return base.GetValue<int?>(6); }
            set { SetValue<int?>(6, value); }
        }
        
        public static string CName_fk_reason {get { return "fk_reason"; }}
        [DataColumn("fk_reason", 7, typeof(int?), IsNullable=true, IsForeign=true, ForeignType = typeof(RegistrationReason))]
        public int? ReasonId
        {
            get { return base.GetValue<int?>(7); }
            set { SetValue<int?>(7, value); }
        }
        
        public static string CName_direction {get { return "direction"; }}
        /// <summary>
        /// The getter casts back to RegistrationDirection after conversion, and this cast only
        /// restates the generic type argument.
        /// </summary>
        [DataColumn("direction", 8, typeof(int), ValueConverterType = typeof(EnumEntityValueConverter<RegistrationDirection>))]
        public RegistrationDirection Direction
        {
            get { return (RegistrationDirection)GetConvertedValue<RegistrationDirection>(8); }
            set { SetConvertedValue<RegistrationDirection>(8, value); }
        }
        /// <summary>
        /// Shares ordinal 7 with ReasonId. It is hidden from debugger windows so that inspection
        /// does not evaluate the getter and load the reason.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RegistrationReason Reason
        {
          get { return base.GetRelatedValue<RegistrationReason, RegistrationReason.Operands>(7);  }
          set { SetRelatedValue<RegistrationReason>(7, value); }
          
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Workpass WorkPass
        {
          get { return base.GetRelatedValue<Workpass, Workpass.Operands>(6);  }
          set { SetRelatedValue<Workpass>(6, value); }
          
        }

        /// <summary>
        /// Emp is tied to ordinal 2, the EmpId key, just as Source below is tied to ordinal 4, the
        /// SourceId key.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public EmployeeOID Emp
        {
          get { return base.GetRelatedValue<EmployeeOID, EmployeeOID.Operands>(2);  }
          set { SetRelatedValue<EmployeeOID>(2, value); }
          
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RegistrationSource Source
        {
          get { return base.GetRelatedValue<RegistrationSource, RegistrationSource.Operands>(4);  }
          set { SetRelatedValue<RegistrationSource>(4, value); }
          
        }

        public Registration()
        {
        }

        /// <summary>
        /// The shared operand set that GetOperands returns for every Registration instance.
        /// </summary>
        public static readonly Registration.Operands Op = new Registration.Operands(true);
    }
}
