using M3.Presentation;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
	/// <summary>
	/// Represents a single PermissionViewModel instance.
	/// </summary>
	public class PermissionViewModel : EditableViewModel
	{
		/// <summary>
		/// Initializes a new instance of the PermissionViewModel class.
		/// </summary>
		public PermissionViewModel() : this(null, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PermissionViewModel class.
		/// </summary>
		public PermissionViewModel(ViewModel parent, Permission permission) : base(parent, true)
		{
			this.rightsGroups = new RightsGroupSelectorModel(this);
			this.units = new OrganizationalUnitSelectorModel(this, false);

			// A null permission leaves the selectors empty, as the parameterless constructor does.
			if (permission != null)
			{
				RightsGroup = new RightsGroupSelectorModelItem(this, permission.Rights);
				// A permission with no unit shows no selected unit.
				OrganizationalUnit = (permission.OrganizationalUnit != null) ? new OrganizationalUnitSelectorModelItem(this, permission.OrganizationalUnit, true) : null;
				// IsGlobal counts only when the service marked it as specified.
				IsGlobal = permission.IsGlobalSpecified && permission.IsGlobal;
			}
		}

		/// <summary>
		/// Requires a selected RightsGroup. A permission with no unit is always sent as global, and
		/// a global one never carries a unit, so the two cannot conflict.
		/// </summary>
		public Permission GetPermission()
		{
			return new Permission
			{
				Rights = this.RightsGroup.GetRightsGroup(),
				IsGlobalSpecified = true,
				IsGlobal = this.IsGlobal || this.OrganizationalUnit == null,
				OrganizationalUnit = !this.IsGlobal && this.OrganizationalUnit != null ? this.OrganizationalUnit.GetOrganizationalUnitId() : null
			};
		}

		/// <summary>
		/// Gets the RightsGroups ViewModel.
		/// </summary>
		public RightsGroupSelectorModel RightsGroups
		{
			get
			{
				return this.rightsGroups;
			}
		}

		/// <summary>
		/// Gets the OrganizationalUnits ViewModel.
		/// </summary>
		public OrganizationalUnitSelectorModel OrganizationalUnits
		{
			get
			{
				return this.units;
			}
		}

		/// <summary>
		/// Gets or sets the RightsGroup (RightsGroupSelectorModelItem) value.
		/// </summary>
		public RightsGroupSelectorModelItem RightsGroup
		{
			get { return GetPropertyValue<RightsGroupSelectorModelItem>(RightsGroupProperty); }
			set { SetPropertyValue(RightsGroupProperty, value); }
		}

		/// <summary>
		/// Gets or sets the OrganizationalUnit (OrganizationalUnitSelectorModelItem) value.
		/// </summary>
		public OrganizationalUnitSelectorModelItem OrganizationalUnit
		{
			get { return GetPropertyValue<OrganizationalUnitSelectorModelItem>(OrganizationalUnitProperty); }
			set 
			{
				SetPropertyValue(OrganizationalUnitProperty, value);
				// Expands the unit tree so the chosen unit is visible.
				units.ExpandTo(value);
			}
		}
		/// <summary>
		/// Gets or sets the IsGlobal (bool) value.
		/// </summary>
		public bool IsGlobal
		{
			get { return GetPropertyValue<bool>(IsGlobalProperty); }
			set { SetPropertyValue(IsGlobalProperty, value); }
		}

		/// <summary>
		/// IgnoreNull coalescing on both selector properties, so null assignments are ignored
		/// rather than clearing the value.
		/// </summary>
		private static readonly IDynamicProperty RightsGroupProperty = RegisterProperty<RightsGroupSelectorModelItem>("RightsGroup", typeof(PermissionViewModel), false, null, null, Coalesce<RightsGroupSelectorModelItem>.IgnoreNull);
		private static readonly IDynamicProperty OrganizationalUnitProperty = RegisterProperty<OrganizationalUnitSelectorModelItem>("OrganizationalUnit", typeof(PermissionViewModel), false, null, null, Coalesce<OrganizationalUnitSelectorModelItem>.IgnoreNull);
		private static readonly IDynamicProperty IsGlobalProperty = RegisterProperty<bool>("IsGlobal", typeof(PermissionViewModel), false);

        private RightsGroupSelectorModel rightsGroups;
		private OrganizationalUnitSelectorModel units;
        
	}
}
