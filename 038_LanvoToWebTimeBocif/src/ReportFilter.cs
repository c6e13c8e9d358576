using System;
using System.Collections.Generic;
using PRITANEX.Collections;

using PRITANEX.Localization;

namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Note: this comprises both the old "resource filter" and "report filter"
	/// </summary>
	public class ResourceFilter {
		/// <summary>
		/// The base filter has no properties, so AssignFromExpression does nothing unless a
		/// subclass overrides this.
		/// </summary>
		protected virtual ResourceFilterPropertyOperand[] Properties {
			get {
				return null;
			}
		}
		public Dictionary<string, string> Parameters { get; private set; }

		/// <summary>
		/// Takes only equality tests between a property and a literal, in either order; other
		/// operators are ignored. Boolean nodes are walked on both sides, whatever their operator.
		/// </summary>
		internal void AssignFromExpression (ResourceFilterExpression expression)
		{
			if (Properties == null || Properties.Length == 0) {
				return;
			}

			if (expression is ResourceFilterBinaryOperandExpression) {
				ResourceFilterBinaryOperandExpression binary = expression as ResourceFilterBinaryOperandExpression;
				if (binary.Operator == ResourceFilterBinaryComparisonOperator.Equals) {
					if (binary.Left is ResourceFilterPropertyOperand && binary.Right is ResourceFilterLiteralOperand) {
						FindAndAssign (binary.Left as ResourceFilterPropertyOperand, binary.Right as ResourceFilterLiteralOperand);
						return;
					}
					if (binary.Left is ResourceFilterLiteralOperand && binary.Right is ResourceFilterPropertyOperand) {
						FindAndAssign (binary.Right as ResourceFilterPropertyOperand, binary.Left as ResourceFilterLiteralOperand);
						return;
					}
				}
			} else if (expression is ResourceFilterBinaryBooleanExpression) {
				ResourceFilterBinaryBooleanExpression boolExpr = expression as ResourceFilterBinaryBooleanExpression;
				AssignFromExpression (boolExpr.Left);
				AssignFromExpression (boolExpr.Right);
			}
		}

		void FindAndAssign (ResourceFilterPropertyOperand property, ResourceFilterLiteralOperand literal)
		{
			// Matches by reference, so the expression must hold the very operand instances this
			// filter returns, not copies.
			ResourceFilterPropertyOperand op = Properties.Where(p => ReferenceEquals(p, property)).FirstOrNull();
			// By reference: != on an operand builds a filter condition, false for a property not yet set.
			if (!ReferenceEquals(op, null)) {
				op.TryAssign (literal.GetObjectValue());
			}
		}

		public bool HasValue {
			get {
				return Properties != null && Properties.Any(p => p.HasValue);
			}
		}

		public virtual void AssignFromString (string filter)
		{
		}

		public void AddParameters(params string[] parameters)
		{
			// With an empty array Parameters stays as it was, so it may remain null.
			if(parameters.Count() > 0)
			{
				this.Parameters = new Dictionary<string, string>();
				
				foreach(string parameter in parameters)
				{
					// Only "key=value" entries survive; entries with no "=" or more than one are
					// dropped. A repeated key makes Dictionary.Add throw.
					string[] splittedParameter = parameter.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
					if(splittedParameter.Count() == 2)
					{
						this.Parameters.Add(splittedParameter[0], splittedParameter[1]);
					}
				}
			}
		}

		public bool HasParameters
		{
			get
			{
				return this.Parameters != null && this.Parameters.Count > 0;
			}
		}
	}

	public class ReportFilter : ResourceFilter
	{
		public ResourceStringIdentifier Name { get; set; }
		public ResourceStringIdentifier Parameter { get; set; }

		public ReportFilter()
		{
			Name = new ResourceStringIdentifier();
			Parameter = new ResourceStringIdentifier();
		}

		protected override ResourceFilterPropertyOperand[] Properties
		{
			get
			{
				// A new array is built on each read, but it holds the same Name and Parameter
				// instances, so reference matching still works.
				return new ResourceFilterPropertyOperand[] { Name, Parameter };
			}
		}

		public override void AssignFromString(string filter)
		{
			// Splits at the first ';' only, so the parameter part may itself hold further ';'.
			// String.Split always returns at least one element, so the length check below never
			// throws.
			string[] parts = filter.Split(new char[] { ';' }, 2);
			if (parts.Length == 0)
			{
				throw new ArgumentException(Localization.GetText(Texts.InvalidReportFilterFormat));
			}

			Name.TryAssign(parts[0]);
			if (parts.Length > 1)
			{
				Parameter.TryAssign(parts[1]);
			}
		}
	}
}
