using System;
using System.Xml.Serialization;
using LanvoTo.Payroll.Base;


namespace LanvoTo.Payroll.Hogia
{
    public class HogiaTransaction
    {
        /// <summary>
        /// The transaction code as text; it must equal one of the four supported codes, or the run
        /// stops.
        /// </summary>
        public String TransactionType;

        /// <summary>
		/// Provides default values.
		/// </summary>
		public static HogiaTransaction Default
		{
			get
			{
				// Do not replace the returned literal value since it is serialized.
                return new HogiaTransaction()
				{
					TransactionType = "214006"
				};
			}
		}


    }
}
