using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
    /// <summary>
    /// Field paths for the editor descriptions, taken from a lambda over the resource type.
    /// </summary>
    public static class AnnotationDescription
    {
        /// <summary>
        /// The dotted member path the lambda reads, such as "Item.Id" for item => item.Item.Id.
        /// </summary>
        public static string Path<T>(Expression<Func<T, object>> field)
        {
            Expression e = field.Body;
            var names = new List<string>();
            while (e != null)
            {
                // Casts (a value-type member boxed to object, an object member cast to its type)
                // add nothing to the path.
                if (e.NodeType == ExpressionType.Convert)
                    e = ((UnaryExpression)e).Operand;
                else if (e is MemberExpression)
                {
                    var member = (MemberExpression)e;
                    names.Insert(0, member.Member.Name);
                    e = member.Expression;
                }
                else break;
            }
            if (e == null || e.NodeType != ExpressionType.Parameter || names.Count == 0)
                throw new ArgumentException("Not a member path: " + field, "field");
            return string.Join(".", names);
        }
    }
}
