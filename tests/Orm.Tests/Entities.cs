/*
 * Maps two test entities, Customer and Order, onto tables through attributes. The context exposes
 * both tables. The second DataColumn argument is the slot index that GetValue, SetValue,
 * GetProperty and the related-value helpers use, so each property's attribute index and accessor
 * index must agree. Order's slot 2 is the foreign key to Customer, and both directions of that
 * relation navigate through it. Each entity's nested Operands class builds query operands, and the
 * static Op instance feeds GetOperands and ShopContext.CreateTable.
 */
using PRITANEX.Shared.Orm;

// Small entities written the way 049's generated entities are.
namespace Orm.Tests
{
	/// <summary>
	/// These values are stored in Customer's int status column through the enum converter named on
	/// that column.
	/// </summary>
	public enum CustomerStatus { Open = 1, Closed = 2 }

	[DataTable("TSCustomer")]
	public class Customer : DataEntity
	{
		protected override EntityOperands GetOperands() { return Op; }
		/// <summary>
		/// Id and RowVersion have only getters, so entity code never assigns these columns.
		/// </summary>
		[DataColumn("pk_customerId", 0, typeof(int?), IsIdentity=true)]
		public override int? Id { get { return GetValue<int?>(0); } }
		[DataColumn("rowVersion", 1, typeof(int?), IsRowVersion=true)]
		public override int? RowVersion { get { return GetValue<int?>(1); } }
		[DataColumn("name", 2, typeof(string), MaxLength=100)]
		public string Name { get { return GetValue<string>(2); } set { SetValue<string>(2, value); } }
		/// <summary>
		/// The column type is int while the property type is CustomerStatus, so reads and writes go
		/// through the converted accessors instead of GetValue and SetValue.
		/// </summary>
		[DataColumn("status", 3, typeof(int), ValueConverterType=typeof(EnumEntityValueConverter<CustomerStatus>))]
		public CustomerStatus Status { get { return GetConvertedValue<CustomerStatus>(3); } set { SetConvertedValue(3, value); } }
		/// <summary>
		/// The related orders are matched through Order's CustomerId operand, which is Order slot
		/// 2.
		/// </summary>
		public IRelatedCollection<Order> OrderByCustomer { get { return GetRelatedValues<Order, Order.Operands>(Order.Op.CustomerId); } }

		/// <summary>
		/// Only this instance is built with isSingleton true; the public constructors pass false or
		/// the relation form.
		/// </summary>
		public static readonly Operands Op = new Operands(true);
		public class Operands : EntityOperands
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton) : base(typeof(Customer), isSingleton) { }
			/// <summary>
			/// Navigation properties use this constructor to carry the relation operand, the source
			/// operands and the orNull flag.
			/// </summary>
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(Customer), relation, source, orNull) { }
			public override DataEntity CreateEntity() { return new Customer(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<Customer>(); }
			public PropertyOperand Name { get { return GetProperty(2); } }
			public PropertyOperand Status { get { return GetProperty(3); } }
			public Order.Operands OrderByCustomer { get { return new Order.Operands(Order.Op.CustomerId, this, false); } }
			/// <summary>
			/// This property differs from OrderByCustomer only by passing orNull as true.
			/// </summary>
			public Order.Operands OrderOrNullByCustomer { get { return new Order.Operands(Order.Op.CustomerId, this, true); } }
			public override EntityOperands Clone() { return new Operands(relation, source, orNull); }
			/// <summary>
			/// The filter delegate receives the new copy, so its conditions refer to that copy's
			/// properties, and the receiver is left unchanged.
			/// </summary>
			public Operands WithFilter(JoinFilter<Operands> filter) { Operands o = new Operands(relation, source, orNull); o.SetFilter(filter(o)); return o; }
			public Operands WithLock(TableLock lockHint) { Operands o = new Operands(relation, source, orNull); o.SetLockHint(lockHint); return o; }
		}
	}

	[DataTable("TSOrder")]
	public class Order : DataEntity
	{
		protected override EntityOperands GetOperands() { return Op; }
		[DataColumn("pk_orderId", 0, typeof(int?), IsIdentity=true)]
		public override int? Id { get { return GetValue<int?>(0); } }
		[DataColumn("rowVersion", 1, typeof(int?), IsRowVersion=true)]
		public override int? RowVersion { get { return GetValue<int?>(1); } }
		[DataColumn("fk_customerId", 2, typeof(int?), IsNullable=true, IsForeign=true, ForeignType=typeof(Customer))]
		public int? CustomerId { get { return GetValue<int?>(2); } set { SetValue<int?>(2, value); } }
		[DataColumn("amount", 3, typeof(int))]
		public int Amount { get { return GetValue<int>(3); } set { SetValue<int>(3, value); } }
		/// <summary>
		/// The getter and the setter both use slot 2, the same slot as CustomerId.
		/// </summary>
		public Customer Customer { get { return GetRelatedValue<Customer, Customer.Operands>(2); } set { SetRelatedValue<Customer>(2, value); } }

		public static readonly Operands Op = new Operands(true);
		public class Operands : EntityOperands
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton) : base(typeof(Order), isSingleton) { }
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(Order), relation, source, orNull) { }
			public override DataEntity CreateEntity() { return new Order(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<Order>(); }
			public PropertyOperand CustomerId { get { return GetProperty(2); } }
			public PropertyOperand Amount { get { return GetProperty(3); } }
			/// <summary>
			/// The source passed here is null, whereas Customer.OrderByCustomer passes this.
			/// </summary>
			public Customer.Operands Customer { get { return new Customer.Operands(GetProperty(2), null, false); } }
			public Customer.Operands CustomerOrNull { get { return new Customer.Operands(GetProperty(2), null, true); } }
			public override EntityOperands Clone() { return new Operands(relation, source, orNull); }
			public Operands WithLock(TableLock lockHint) { Operands o = new Operands(relation, source, orNull); o.SetLockHint(lockHint); return o; }
		}
	}

	public class ShopContext : DataContext
	{
		public readonly DataTable<Customer, Customer.Operands> Customer;
		public readonly DataTable<Order, Order.Operands> Order;

		public ShopContext(Database database) : base(database, "Data Source=localhost;Initial Catalog=Shop;Integrated Security=true")
		{
			// The type is named in full because the Customer field shadows the Customer type
			// inside this class.
			Customer = CreateTable<Customer, Customer.Operands>(Orm.Tests.Customer.Op);
			Order = CreateTable<Order, Order.Operands>(Orm.Tests.Order.Op);
		}
	}
}
