/*
 * Immutable pairs and triples that LoadTuple yields, one entity in each position.
 */
namespace PRITANEX.Shared.Orm
{
	public struct Tuple<T1, T2>
	{
		/// <summary>
		/// Being a struct, a default instance holds the default value of each type.
		/// </summary>
		private T1 value1;
		private T2 value2;

		public Tuple(T1 value1, T2 value2)
		{
			this.value1 = value1;
			this.value2 = value2;
		}

		public T1 Value1
		{
			get
			{
				return value1;
			}
		}

		public T2 Value2
		{
			get
			{
				return value2;
			}
		}
	}

	public struct Tuple<T1, T2, T3>
	{
		private T1 value1;
		private T2 value2;
		private T3 value3;

		public Tuple(T1 value1, T2 value2, T3 value3)
		{
			this.value1 = value1;
			this.value2 = value2;
			this.value3 = value3;
		}

		public T1 Value1
		{
			get
			{
				return value1;
			}
		}

		public T2 Value2
		{
			get
			{
				return value2;
			}
		}

		public T3 Value3
		{
			get
			{
				return value3;
			}
		}
	}
}
