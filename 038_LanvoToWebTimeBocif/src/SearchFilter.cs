using System;
using System.Linq;
using PRITANEX.Shared.Orm;

namespace LanvoTo.WebTime.Bocif
{
    #region class SearchFilter

    /// <summary>
    /// A filter that filters the search query.
    /// </summary>
    public class SearchFilter : ResourceFilter
    {
        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        public ResourceStringIdentifier SearchText { get; set; }

        /// <summary>
        /// Gets or sets a value that tells if the search string contains extact search terms.
        /// </summary>
        public bool SearchExact { get; set; }

        /// <summary>
        /// Initializes a new instance of the SearchFilter class.
        /// </summary>
        public SearchFilter()
        {
            SearchText = new ResourceStringIdentifier();
        }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        protected override ResourceFilterPropertyOperand[] Properties
        {
            get
            {
                var r = new ResourceFilterPropertyOperand[1];

                r[0] = SearchText;

                return r;
            }
        }

        /// <summary>
        /// Constructs a piece of hql filter for text filters.
        /// </summary>
        /// <param name="property">Property of the entity.</param>
        /// <returns>An HQL filter.</returns>
        public Operator ApplyTextFilter(Operand property)
        {
            // An empty search text is rejected here, so callers must check it first, as GetQuery
            // does.
            if (string.IsNullOrEmpty(SearchText.Value))
            {
                throw new ArgumentException(Localization.GetText(Texts.InvalidSearchTextFilter));
            }

            // Result starts null and each word is combined with AND, so every word must match; for
            // "ann smith" both words must appear in the property.
            Operator result = null;
            if (SearchExact)
            {
                foreach (string textelem in BreakText(SearchText.Value))
                {
                    result = result & (property == textelem);
                }
            }
            else
            {
                foreach (string textelem in BreakText(SearchText.Value))
                {
                    // Each word is matched anywhere inside the property, not as a whole value.
                    result = result & property.Like(MakeLikeExpression(textelem));
                }
            }

            return result;
        }

        /// <summary>
        /// Makes the Sql like expression for a text filter.
        /// </summary>
        /// <param name="text">Text from filter.</param>
        /// <returns>Like expression for Sql.</returns>
        private static string MakeLikeExpression(string text)
        {
            // A percent sign typed by the user becomes a single-character wildcard, so it cannot
            // widen the match to any length; "50%" becomes "%50_%".
            return "%" + text.Trim().Replace("%", "_") + "%";
        }

        /// <summary>
        /// Breaks text.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <returns>Array of text.</returns>
        private static string[] BreakText(string text)
        {
            // Repeated spaces give no empty words, so "a  b" yields two words.
            return text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        #region ResourceFilter members

        /// <summary>
        /// Takes the string parameter to this connector filter.
        /// </summary>
        public override void AssignFromString(string filter)
        {
            // The raw filter string is taken as the search text without further parsing.
            SearchText.TryAssign(filter);
        }

        #endregion
    }

    #endregion // class SearchFilter
}
