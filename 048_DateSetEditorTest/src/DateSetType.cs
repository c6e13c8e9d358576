using PRITANEX.Shared.Items;

namespace DateSetEditorTest
{
    /// <summary>
    /// A kind of date set part the list editor offers: its name and description, the operand it
    /// needs, a default item and the parser that recognises its shape in a DateSet.
    /// </summary>
    public abstract class DateSetType
    {
        public abstract string Name { get; }

        public abstract string Description { get; }

        public abstract DateSetOperands Operands { get; }

        public abstract DateSetItem Create();

        public abstract bool TryParse(PRITANEX.Shared.DateSet.DateSet dateSet, out DateSetItem entry);

        public override string ToString()
        {
            return Name;
        }
    }
}
