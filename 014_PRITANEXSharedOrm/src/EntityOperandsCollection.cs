/*
 * Lets & chain EntityOperands into one collection; the left collection is added to in place and
 * returned, not copied.
 */
using System.Collections.Generic;

namespace PRITANEX.Shared.Orm {
	public class EntityOperandsCollection : List<EntityOperands> {
		public static EntityOperandsCollection operator &(EntityOperandsCollection left, EntityOperands right) {
			if (left == null) return (EntityOperandsCollection)right;
			if (right == null) return left;
			left.Add(right);
			return left;
		}
	}
}
