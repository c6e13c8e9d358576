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
        // Names the server business layer (038) uses.
        Absent = 5,
        Approval = 6,
        Approved = 7,
        Approver = 8,
        Attestation = 9,
        Day = 10,
        Final = 11,
        OuAttest = 12,
        OwnAttest = 13,
        Period = 14,
        Schedule = 15,
    }
}
