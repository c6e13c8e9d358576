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
        Approve = 4
    }
}
