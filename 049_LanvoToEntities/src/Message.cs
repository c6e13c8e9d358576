namespace LanvoTo.Entities
{
	using PRITANEX.Shared.Orm;
	using System;
	using System.Xml.Serialization;
	using PRITANEX.Shared.Converters;

    /// <summary>
    /// Message
    /// </summary>
    [DataTable("TSMessage")]
    public partial class Message : DataEntity
    {
        /// <inheritdoc />
        protected override EntityOperands GetOperands()
        {
            // Returns the shared singleton. Use WithFilter or WithLock to get configured copies.
            return Op;
        }

        /// <summary>
        /// Identifier for property 'Id'
        /// </summary>
        public static string CName_pk
        {
            get { return "pk"; }
        }

        /// <summary>
        /// Primary key
        /// </summary>
        [DataColumn("pk", 0, typeof(int?), IsIdentity = true)]
        public override int? Id
        {
            // Identity key; it is null before insert and has no setter.
            get { return GetValue<int?>(CIndex_pk); }
        }

        /// <summary>
        /// Identifier for property 'RowVersion'
        /// </summary>
        public static string CName_rowVersion
        {
            get { return "rowVersion"; }
        }

        /// <summary>
        /// Row version for entity. Updated by triggers.
        /// </summary>
        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion
        {
            get { return GetValue<int?>(CIndex_rowVersion); }
        }

        /// <summary>
        /// Identifier for property 'FromEmployeeId'
        /// </summary>
        public static string CName_fromEmployeeId
        {
            get { return "fromEmployeeId"; }
        }

        /// <summary>
        /// Employee from.
        /// </summary>
        [DataColumn("fromEmployeeId", 2, typeof(int?), IsNullable = true)]
        public int? FromEmployeeId
        {
            get { return GetValue<int?>(CIndex_fromEmployeeId); }
            // Nullable, unlike ToEmployeeId and OwnerEmployeeId, so a message can exist with no
            // sending employee.
            set { SetValue<int?>(CIndex_fromEmployeeId, value); }
        }

        /// <summary>
        /// Identifier for property 'ToEmployeeId'
        /// </summary>
        public static string CName_toEmployeeId
        {
            get { return "toEmployeeId"; }
        }

        /// <summary>
        /// Employee to.
        /// </summary>
        [DataColumn("toEmployeeId", 3, typeof(int))]
        public int ToEmployeeId
        {
            get { return GetValue<int>(CIndex_toEmployeeId); }
            // A non-nullable int, so a message always has a recipient value. An unset value reads
            // as 0.
            set { SetValue<int>(CIndex_toEmployeeId, value); }
        }

        /// <summary>
        /// Identifier for property 'Subject'
        /// </summary>
        public static string CName_subject
        {
            get { return "subject"; }
        }

        /// <summary>
        /// Subject
        /// </summary>
        [DataColumn("subject", 4, typeof(string), MaxLength = 255L)]
        public string Subject
        {
            get { return GetValue<string>(CIndex_subject); }
            set { SetValue<string>(CIndex_subject, value); }
        }

        /// <summary>
        /// Identifier for property 'Content'
        /// </summary>
        public static string CName_content
        {
            get { return "content"; }
        }

        /// <summary>
        /// Content
        /// </summary>
        [DataColumn("content", 5, typeof(string), MaxLength = 1073741823L)]
        public string Content
        {
            get { return GetValue<string>(CIndex_content); }
            // The declared MaxLength of 1073741823 is 2^30 − 1.
            set { SetValue<string>(CIndex_content, value); }
        }

        /// <summary>
        /// Identifier for property 'Status'
        /// </summary>
        public static string CName_status {
            get { return "status"; }
        }

        /// <summary>
        /// Status
        /// </summary>
        [DataColumn("status", 6, typeof(int), ValueConverterType = typeof(EnumEntityValueConverter<MessageStatus>))]
        public MessageStatus Status
        {
            get { return GetConvertedValue<MessageStatus>(CIndex_status); }
            // Stored as an int column through EnumEntityValueConverter. Renumbering MessageStatus
            // members would change how rows that are already stored map to statuses.
            set { SetConvertedValue<MessageStatus>(CIndex_status, value); }
        }

        /// <summary>
        /// Identifier for property 'Category'
        /// </summary>
        public static string CName_category {
            get { return "category"; }
        }

        /// <summary>
        /// Category
        /// </summary>
        [DataColumn("category", 7, typeof(int), ValueConverterType = typeof(EnumEntityValueConverter<MessageCategory>))]
        public MessageCategory Category
        {
            get { return GetConvertedValue<MessageCategory>(CIndex_category); }
            // Stored as an int through the enum converter. Changing the numeric values of
            // MessageCategory would remap rows that are already stored.
            set { SetConvertedValue<MessageCategory>(CIndex_category, value); }
        }

        /// <summary>
        /// Identifier for property 'SentAt'
        /// </summary>
        public static string CName_sentAt
        {
            get { return "sentAt"; }
        }

        /// <summary>
        /// Sent Date
        /// </summary>
        [DataColumn("sentAt", 8, typeof(int), ValueConverterType = typeof(NullableDateTimeConverter))]
        public DateTime SentAt
        {
            // The column type is int, converted through NullableDateTimeConverter, yet the
            // property is a non-nullable DateTime. The converter is the same one ReadAt uses with
            // DateTime?.
            get { return GetConvertedValue<DateTime>(CIndex_sentAt); }
            set { SetConvertedValue<DateTime>(CIndex_sentAt, value); }
        }

        /// <summary>
        /// Identifier for property 'ReadAt'
        /// </summary>
        public static string CName_readAt
        {
            get { return "readAt"; }
        }

        /// <summary>
        /// Read Date
        /// </summary>
        [DataColumn("readAt", 9, typeof(int?), IsNullable = true, ValueConverterType = typeof(NullableDateTimeConverter))]
        public DateTime? ReadAt
        {
            get { return GetConvertedValue<DateTime?>(CIndex_readAt); }
            // Null when the column is null, which the column allows. This uses the same converter
            // as SentAt.
            set { SetConvertedValue<DateTime?>(CIndex_readAt, value); }
        }

        /// <summary>
        /// Identifier for property 'OwnerEmployeeId'
        /// </summary>
        public static string CName_ownerEmployeeId
        {
            get { return "ownerEmployeeId"; }
        }

        /// <summary>
        /// Employee owner.
        /// </summary>
        [DataColumn("ownerEmployeeId", 10, typeof(int))]
        public int OwnerEmployeeId
        {
            get { return GetValue<int>(CIndex_ownerEmployeeId); }
            // A non-nullable int, separate from the From and To employee columns.
            set { SetValue<int>(CIndex_ownerEmployeeId, value); }
        }

        /* Operands */

        /// <summary>
        /// Operands class referring to properties of type Message
        /// </summary>
        #region OperandClass

        public class Operands : EntityOperands
        {
            /// <summary>
            /// Creates an instance of an Message operands
            /// </summary>
            public Operands() : this(false)
            {
            }

            /// <summary>
            /// Internal so that only the static Op field creates the singleton. Public constructors
            /// pass false.
            /// </summary>
            internal Operands(bool isSingleton) :
                base(typeof(Message), isSingleton)
            {
            }

            /// <summary>
            /// Constructs a related operand of Message
            /// </summary>
            /// <param name="relation">Relation given to this operand</param>
            /// <param name="source">Source for the operand</param>
            /// <param name="orNull">Should the operand result in entity or null if not found</param>
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(Message), relation, source, orNull)
            {
            }

            /// <inheritdoc />
            public override DataEntity CreateEntity()
            {
                return new Message();
            }

            /// <inheritdoc />
            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<Message>();
            }

            /// <summary>
            /// Property operand for property 'FromEmployeeId'
            /// </summary>
            public PropertyOperand FromEmployeeId
            {
                get { return GetProperty(Message.CIndex_fromEmployeeId); }
            }

            /// <summary>
            /// Property operand for property 'ToEmployeeId'
            /// </summary>
            public PropertyOperand ToEmployeeId
            {
                get { return GetProperty(Message.CIndex_toEmployeeId); }
            }

            /// <summary>
            /// Property operand for property 'Subject'
            /// </summary>
            public PropertyOperand Subject
            {
                get { return GetProperty(Message.CIndex_subject); }
            }

            /// <summary>
            /// Property operand for property 'Content'
            /// </summary>
            public PropertyOperand Content
            {
                get { return GetProperty(Message.CIndex_content); }
            }

            /// <summary>
            /// Property operand for property 'Status'
            /// </summary>
            public PropertyOperand Status
            {
                get { return GetProperty(Message.CIndex_status); }
            }

            /// <summary>
            /// Property operand for property 'Category'
            /// </summary>
            public PropertyOperand Category
            {
                get { return GetProperty(Message.CIndex_category); }
            }

            /// <summary>
            /// Property operand for property 'SentAt'
            /// </summary>
            public PropertyOperand SentAt
            {
                get { return GetProperty(Message.CIndex_sentAt); }
            }

            /// <summary>
            /// Property operand for property 'ReadAt'
            /// </summary>
            public PropertyOperand ReadAt
            {
                get { return GetProperty(Message.CIndex_readAt); }
            }

            /// <summary>
            /// Property operand for property 'OwnerEmployeeId'
            /// </summary>
            public PropertyOperand OwnerEmployeeId
            {
                get { return GetProperty(Message.CIndex_ownerEmployeeId); }
            }

            /// <summary>
            /// Creates a new instance of this class that is a deep-copy of this instance
            /// </summary>
            /// <returns></returns>
            public override EntityOperands Clone()
            {
                // Passes only relation, source and orNull to the new instance. Filters and lock
                // hints are not among them.
                return new Message.Operands(relation, source, orNull);
            }

            /// <summary>
            /// Creates a new instance of this class with a filter set to ensure end-of-chain filtering
            /// </summary>
            /// <param name="filter">Filter operations on the operands</param>
            /// <returns></returns>
            public Message.Operands WithFilter(JoinFilter<Message.Operands> filter)
            {
                var newOperands = new Message.Operands(relation, source, orNull);
                // The filter delegate receives the new instance, so its conditions refer to the
                // operands that carry the filter. This instance is unchanged.
                newOperands.SetFilter(filter(newOperands));
                return newOperands;
            }

            /// <summary>
            /// Creates a new instance of this class with a lockhint applied
            /// </summary>
            /// <param name="lockHint">Lock hint to apply to database access for this operand</param>
            /// <returns></returns>
            public Message.Operands WithLock(TableLock lockHint)
            {
                var newOperands = new Message.Operands(relation, source, orNull);
                // The hint is set on a new instance, which keeps the shared Op singleton free of
                // per-query locks.
                newOperands.SetLockHint(lockHint);
                return newOperands;
            }
        }
#endregion OperandClass

        /// <summary>
        /// Operand instance referring to properties of type Message
        /// </summary>
        public static readonly Message.Operands Op = new Operands(isSingleton: true);
	}
}
