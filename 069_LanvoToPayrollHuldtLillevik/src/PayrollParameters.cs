/*
 * Plain holder grouping a payroll configuration's identifiers, name, type, account codes and base
 * options, with no behavior.
 */
using System;
using System.Data.SqlClient;

namespace LanvoTo.Payroll.HuldtLillevik
{
    public class PayrollParameters
    {
        public WebTime.Bocif.Identifier[] Id;
        public String Name;
        public String Type;
        public WebTime.Bocif.PayrollAccountCode[] AccountCodes;
        public Payroll.Base.PayrollBaseOptions Options;
    }
}
