/*
 * One grid row; IsSelected marks the employee for recalculation.
 */
namespace Recalculator
{
    public class RecalculatorEmployee
    {
        public int Id { get; set; }
        public bool IsSelected { get; set; }
        public string Name { get; set; }
    }
}
