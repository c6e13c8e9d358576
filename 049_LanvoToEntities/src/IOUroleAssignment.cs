/*
 * Shape of a role assignment row: read-only Id and RowVersion, settable Oid_OUId and RoleId.
 */
using System;
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    public interface IOuRoleAssignment
     {
        Int32? Id { get; }
        Int32? RowVersion { get; }
        Int32? Oid_OUId { get; set; }
        Int32 RoleId { get; set; }
     }
}
