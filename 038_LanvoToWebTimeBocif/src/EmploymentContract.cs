/*
 * Plain holder of a contract, its From/To dates and a numeric id; nothing here validates the dates
 * or links the id to Contract.
 */
namespace LanvoTo.WebTime.Bocif
{
	using LanvoTo.Payroll;
	using LanvoTo.Contracts;
    using PRITANEX.Shared.DateSet;

    public class EmploymentContract
    {
		public LanvoTo.Contracts.IContract Contract
		{
			get;
			set;
		}

		public System.DateTime From
		{
			get;
			set;
		}

		public System.DateTime To
		{
			get;
			set;
		}

		public int ContractId
		{
			get;
			set;
		}
	}
}
