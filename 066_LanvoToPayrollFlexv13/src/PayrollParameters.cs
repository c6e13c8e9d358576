/*
 * Plain data holder pairing a payroll's identifiers, name, type, account codes and base options.
 */
using System;

using LanvoTo.WebTime.Bocif;
using LanvoTo.Payroll.Base;

namespace LanvoTo.Payroll.Flex_v13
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
