/*
 * Declares an empty class whose only constructor does nothing.
 */
namespace LanvoTo.Payroll.Hogia
{
    public class HogiaPayroll
    {
        public HogiaPayroll()
        {

        }
    }
}
