/*
 * Names export targets and kinds numbered 0 to 7; zero, the default value, is Employee, not None.
 */
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    public enum ExportType
    {
        Employee = 0,
        Scala = 1,
        LandeNia = 2,
        VismaProjekt = 3,
        // Names the server business layer (038) uses.
        ADInformation = 4,
        AttendanceEmployee = 5,
        AttendanceResult = 6,
        None = 7,
    }
}
