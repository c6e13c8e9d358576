/*
 * Maps a row of the TSReasonGroup table. Id and RowVersion are read-only, Name and Text are
 * strings limited to 50 characters, and ReasonGroupFunction is an enum kept in an int column
 * through EnumEntityValueConverter. The two collection properties gather the Contract2ReasonGroup
 * and RegistrationReason rows whose ReasonGroupId refers to this group, using the column operand
 * from each type's shared Op.
 */
using PRITANEX.Shared.Orm;
using PRITANEX.Shared.Converters;
using System.Diagnostics;

namespace LanvoTo.Entities
{
    [DataTable("TSReasonGroup")]
    public partial class ReasonGroup : DataEntity
    {
        protected override EntityOperands GetOperands()
        {
            return Op;
        }
        public static string CName_pk_reasonGroup {get { return "pk_reasonGroup"; }}
        [DataColumn("pk_reasonGroup", 0, typeof(int?), IsIdentity=true)]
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
        
        public static string CName_name {get { return "name"; }}
        /// <summary>
        /// MaxLength 50 is declared for both Name and Text, and neither is marked IsNullable.
        /// </summary>
        [DataColumn("name", 2, typeof(string), MaxLength=50)]
        public string Name
        {
            get { return base.GetValue<string>(2); }
            set { SetValue<string>(2, value); }
        }
        
        public static string CName_text {get { return "text"; }}
        [DataColumn("text", 3, typeof(string), MaxLength=50)]
        public string Text
        {
            get { return base.GetValue<string>(3); }
            set { SetValue<string>(3, value); }
        }
        
        public static string CName_reasonGroupFunction {get { return "reasonGroupFunction"; }}
        [DataColumn("reasonGroupFunction", 4, typeof(int), ValueConverterType = typeof(EnumEntityValueConverter<ReasonGroupFunction>))]
        public ReasonGroupFunction ReasonGroupFunction
        {
            get { return (ReasonGroupFunction)GetConvertedValue<ReasonGroupFunction>(4); }
            set { SetConvertedValue<ReasonGroupFunction>(4, value); }
        }
        /// <summary>
        /// The getter calls GetRelatedValues on every access with the child's ReasonGroupId
        /// operand. It is hidden from debugger windows so that viewing a group does not evaluate
        /// it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<Contract2ReasonGroup> Contract2ReasonGroupByReasonGroup {get { return base.GetRelatedValues<Contract2ReasonGroup, Contract2ReasonGroup.Operands>(Contract2ReasonGroup.Op.ReasonGroupId); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<RegistrationReason> RegistrationReasonByReasonGroup {get { return base.GetRelatedValues<RegistrationReason, RegistrationReason.Operands>(RegistrationReason.Op.ReasonGroupId); } }

        public ReasonGroup()
        {
        }

        /// <summary>
        /// The single shared operand set for ReasonGroup, returned by GetOperands and built with
        /// the internal singleton constructor.
        /// </summary>
        public static readonly ReasonGroup.Operands Op = new ReasonGroup.Operands(true);
    }
}
