/*
 * Lists an employee's permissions as PermissionViewModel rows. Saving sends an Employee that
 * carries only the employee id and the permissions rebuilt from each row by GetPermission, so the
 * sent list follows the rows in order. The service call runs in DoAsyncWork, with OnEndSave as its
 * completion callback.
 */
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;
using M3.Presentation.ViewModel;

namespace LanvoTo.Client.Advanced
{
	public class PermissionCollectionViewModel : EditableCollectionViewModel<PermissionViewModel>
	{
		/// <summary>
		/// Initializes a new instance of the PermissionCollectionViewModel class.
		/// </summary>
		public PermissionCollectionViewModel(ViewModel parent, Identifier employeeId, IEnumerable<Permission> permissions)
			: base(parent, true)
		{
			this.employeeId = employeeId;
			this.AddRange(permissions.Select(p => new PermissionViewModel(this, p)));
		}

		protected override void OnBeginSave()
		{
			var updatedEmployee = new Employee()
			{
				Id = new Identifier[] { employeeId },
				Permissions = this.Select(p => p.GetPermission()).ToArray()
			};
			DoAsyncWork(() => BocifModel.Current.GetEmployeeService().UpdateEmployee(OrganizationIdentifier.Default, updatedEmployee, ViewPeriod.NowUntilForever), () => OnEndSave());
		}

		private Identifier employeeId;
	}
}
