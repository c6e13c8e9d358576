using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    /// <summary>
    /// Only value is 2, which matches AttestDuty.Attest.
    /// </summary>
    public enum AdministrationDuty
    {
        Attest = 2,
        // Names the server business layer (038) uses.
        AccessControl = 3,
        Attestor = 4,
    }
}
