/*
 * Name and text Id of one entry in the unit combobox.
 */
namespace Recalculator
{
    public class OuUnit
    {
        public string Name { get; set; }
        public string Id { get; set; }
    }
}
