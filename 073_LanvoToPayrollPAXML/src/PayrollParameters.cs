/*
 * Plain data holder that StoreParameters fills with a configuration's id, name, type, account
 * codes and options for serialization.
 */
using System;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Payroll.Base;

namespace LanvoTo.Payroll.PAXML
{
    public class PayrollParameters
    {
        public Identifier[] Id;
        public string Name;
        public string Type;
        public PayrollAccountCode[] AccountCodes;
        public PayrollBaseOptions Options;
    }
}
