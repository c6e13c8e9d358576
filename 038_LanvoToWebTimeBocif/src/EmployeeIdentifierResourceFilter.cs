/*
 * Holds the ways a client can pick employees and turns the chosen one into an ORM condition on
 * employee operands. AssignFromString parses a short filter string into one of the identifier
 * properties, which the base class sees through Properties. Apply then checks the properties in a
 * fixed order and builds a condition from the first one that is set. ExpectManyResults tells
 * callers whether the active selector is one that may match several employees.
 */
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class EmployeeIdentifierResourceFilter : ResourceFilter
    {
        public ResourceInternalIdentifier InternalIdentifier { get; private set; }
        public ResourceIdentifier Identifier { get; private set; }
        public ResourceStringIdentifier EmployeeNumber { get; private set; }
        public ResourceStringIdentifier Identification { get; private set; }
        public ResourceStringIdentifier Name { get; private set; }
        public ResourceFlag UseCurrentEmployee { get; private set; }

        public EmployeeIdentifierResourceFilter()
        {
            InternalIdentifier = new ResourceInternalIdentifier();
            Identifier = new ResourceIdentifier();
            EmployeeNumber = new ResourceStringIdentifier();
            Identification = new ResourceStringIdentifier();
            Name = new ResourceStringIdentifier();
            UseCurrentEmployee = new ResourceFlag();
        }

        /// <summary>
        /// A new array is built on each read, in the same order the properties are declared.
        /// </summary>
        protected override ResourceFilterPropertyOperand[] Properties
        {
            get
            {
                return new ResourceFilterPropertyOperand[]
                {
                    InternalIdentifier,
                    Identifier,
                    EmployeeNumber,
                    Identification,
                    Name,
                    UseCurrentEmployee
                };
            }
        }

        public override void AssignFromString(string filter)
        {
            int i;

            if (filter == "!")
                UseCurrentEmployee.TryAssign(true); // current employee

            else if (filter.StartsWith("@"))
                EmployeeNumber.TryAssign(filter.Substring(1)); // employee number

            else if (filter.StartsWith("$"))
                Identification.TryAssign(filter.Substring(1)); // employee identification

            else if (int.TryParse(filter, out i))
                InternalIdentifier.TryParse(filter); // internal id

            else throw new System.ArgumentException(Localization.GetText(Texts.InvalidEmployeeFilterFormat));
        }

        /// <summary>
        /// True when the filter has a value but none of the internal id, identifier or
        /// current-employee flag is set, leaving employee number, identification or name as the
        /// active selector.
        /// </summary>
        public bool ExpectManyResults
        {
            get { return HasValue && !InternalIdentifier.HasValue && !Identifier.HasValue && !UseCurrentEmployee.HasValue; }
        }

        internal PRITANEX.Shared.Orm.Operator Apply(EmployeeOID.Operands o)
        {
            // Only the first set property is used, in this order, even if several are set; with
            // none set NotSupportedException is thrown. An Identifier with an empty Source is
            // compared as an internal id, otherwise it is matched through the employee's external
            // identifiers.
            if (InternalIdentifier.HasValue)
                return o.Id == InternalIdentifier.Value;

            else if (Identifier.HasValue)
                if (string.IsNullOrEmpty(Identifier.Value.Source))
                    return o.Id == Identifier.Value.ToInternalId().Value;
                else return o.EmployeeExternalIdOrNullByOid_EmpId.ExternalIdentifierIn(new[] { Identifier.Value });

            else if (EmployeeNumber.HasValue)
                return o.EmployeeHistoryOrNullByOid_EmpId.EmpNo == EmployeeNumber.Value;

            else if (Identification.HasValue)
                return o.EmployeeHistoryOrNullByOid_EmpId.Identification == Identification.Value;

            else if (Name.HasValue)
                {
                    // Each space-separated word of Name must appear somewhere in the combined
                    // first, middle and last name: "Ann Lee" gives LIKE "%Ann%" and LIKE "%Lee%".
                    // A Name of only spaces yields no words, so null is returned.
                    var expr = o.FirstName + o.MiddleName + o.LastName;
                    Operator op = null;
                    foreach (var text in BreakText(Name.Value))
                        op &= expr.Like(MakeLikeExpression(text));
                    return op;
                }

            else if (UseCurrentEmployee.HasValue)
                return o.Id == Authorization.CurrentEmployeeId;
            
            else throw new System.NotSupportedException();
        }

        private static string MakeLikeExpression(string text)
        {
            // Surrounds the trimmed text with % for a contains match; a % typed by the caller
            // becomes _, so "50%" searches "%50_%".
            return "%" + text.Trim().Replace("%", "_") + "%"; 
        }

        private static string[] BreakText(string text)
        {
            // Empty entries are dropped so repeated spaces don't produce empty search words.
            return text.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
