using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    /// <summary>
    /// Attest is 2, the same value as AdministrationDuty.Attest.
    /// </summary>
    public enum AttestDuty
    {
        SelfAttest = 1,
        Attest = 2,
        Payroll = 3,
        Approve = 4,
        // Names the server business layer (038) uses. The attest path writes a day's approval, unit attest and self attest
        // under one name and reads it under another (an approved violation day, a unit attested, a day missing attest).
        Absent = Approval,
        Approval = 6,
        Approved = 7,
        Approver = 8,
        Attestation = Attest,
        Day = 10,
        Final = 11,
        OuAttest = Attest,
        OwnAttest = SelfAttest,
        Period = 14,
        Schedule = 15,
    }
}
