/*
 * Holds a payroll configuration's identity, name, type, account codes and effective options in one
 * object so they can be serialized together.
 */
using System;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Payroll.Base;
using System.Xml.Serialization;


namespace LanvoTo.Payroll.SoftOne
{
    public class PayrollParameters
    {
        public Identifier[] Id; // PayrollSystem
        public string Name; // PayrollSystem
        public string Type; // PayrollSystem
        public PayrollAccountCode[] AccountCodes; // PayrollSystem
        public PayrollBaseOptions Options;
    }
}
