/*
 * View models for showing and editing one organizational unit. OrganizationDetailViewModel listens
 * for SelectedOrganizationalUnit changes in the view state and fetches that unit asynchronously,
 * including subsidiary, cost centre and administration memberships. It then builds three child
 * view models from the first result: basics, attestants and history. The basics model copies unit
 * fields into validated dynamic properties. On save it sends a freshly built unit and a view
 * period, made from the chosen change dates, to the update service. When there is no id or the
 * fetch yields nothing, all three children are set to null.
 */
using System;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using bocif = LanvoTo.WebTime.Bocif;

namespace LanvoTo.Client.Advanced
{
	public class OrganizationDetailViewModel : ViewModel
	{
		/// <summary>
		/// Id of the currently shown unit. It is null until a selection arrives, and it decides
		/// whether RefreshCommand can execute and whether OnRefresh loads anything.
		/// </summary>
		private int? ouid;

		public System.Windows.Input.ICommand RefreshCommand { get; private set; }

        private OrganizationalUnitBasicsViewModel basicsViewModel;

	    public OrganizationDetailViewModel(ViewModel parent)
			: base(parent)
		{
            RefreshCommand = new DelegateCommand(OnRefresh, () => ouid.HasValue);
            // Loading is driven entirely by this subscription, so nothing is fetched until the
            // first selection change.
            ViewState.RegisterOnChanged<SelectedOrganizationalUnit>(OnOrganizationalUnitChanged);
        }

        private void OnOrganizationalUnitChanged(object sender, ViewStateChangedEventArgs<SelectedOrganizationalUnit> args)
        {
            // A selection whose Id is null still goes through OnRefresh, which then clears all
            // three children instead of fetching.
            ouid = args.NewValue.Id;
            OnRefresh();
        }

        private void OnRefresh()
        {
            if (ouid.HasValue)
            {
                // The single id is wrapped in an array because the service call takes a list of
                // identifiers.
                bocif.Identifier[] identifier = ouid.ToIdentifierArray();
                // The include path asks for the subsidiary, the cost centre and the administration
                // memberships with their employees, which Basics and Attestants read. Only the
                // first returned unit is used, and an empty result reaches OnUnitChanged as null
                // through FirstOrDefault.
                DoAsyncWork(()=> BocifModel.Current.GetOrganizationalUnitService().GetOrganizationalUnitsWithInclude(LanvoTo.WebTime.Bocif.OrganizationIdentifier.Default, identifier, bocif.ViewPeriod.Now, "subsidiary|costcentre|administrationmembership/employee"), ous => OnUnitChanged(ous.FirstOrDefault()));
            }
            else
                OnUnitChanged(null);
        }

        private void OnUnitChanged(bocif.OrganizationalUnit unit)
        {
            if (unit != null)
            {
                // Each child is replaced with a new instance rather than updated in place, so
                // edits not yet saved in the previous Basics are dropped. Every setter raises
                // PropertyChanged so bindings switch to the new objects.
                Basics = new OrganizationalUnitBasicsViewModel(this, ouid.ToIdentifier(), unit);
                // Administration may be null; the attestants constructor treats that as an empty
                // list.
                Attestants = new OrganizationalUnitAttestantsViewModel(this, ouid.ToIdentifier(), unit.Administration);
                History = new OrganizationalUnitHistoryViewModel(this, unit);    
            }
            else
            {
                Basics = null;
                Attestants = null;
                History = null;
            }
        }

        public OrganizationalUnitBasicsViewModel Basics
        {
            get { return basicsViewModel; }
            set { basicsViewModel = value;  RaisePropertyChangedEvent("Basics"); }
        }

        private OrganizationalUnitAttestantsViewModel attestants;

        public OrganizationalUnitAttestantsViewModel Attestants
        {
            get { return attestants; }
            set { attestants = value;  RaisePropertyChangedEvent("Attestants"); }
        }

        private OrganizationalUnitHistoryViewModel history;

        public OrganizationalUnitHistoryViewModel History
        {
            get { return history; }
            set { history = value;  RaisePropertyChangedEvent("History"); }
        }
	}

	public class OrganizationalUnitBasicsViewModel : EditableViewModel
	{
		/// <summary>
		/// Name, Subsidiary and OrganisationNo carry the NotNullOrEmpty validator, while
		/// CostCentre, the parent and the two flags are registered with no validator.
		/// </summary>
		private static readonly IDynamicProperty NameProperty = RegisterProperty<string>("Name", typeof(OrganizationalUnitBasicsViewModel), false, StringValidators.NotNullOrEmpty);
		private static readonly IDynamicProperty SubsidiaryProperty = RegisterProperty<string>("Subsidiary", typeof(OrganizationalUnitBasicsViewModel), false, StringValidators.NotNullOrEmpty);
		private static readonly IDynamicProperty OrganisationNoProperty = RegisterProperty<string>("OrganisationNo", typeof(OrganizationalUnitBasicsViewModel), false, StringValidators.NotNullOrEmpty);
		private static readonly IDynamicProperty CostCentreProperty = RegisterProperty<string>("CostCentre", typeof(OrganizationalUnitBasicsViewModel), false, null);
		private static readonly IDynamicProperty ParentProperty = RegisterProperty<OrganizationalUnitSelectorModelItem>("Parent", typeof(OrganizationalUnitBasicsViewModel), false, null, null, Coalesce<OrganizationalUnitSelectorModelItem>.IgnoreNull);
		
		private static readonly IDynamicProperty IsAttestUnitProperty = RegisterProperty<bool>("IsAttestUnit", typeof(OrganizationalUnitBasicsViewModel), false, null);
		private static readonly IDynamicProperty IsSelfAttestUnitProperty = RegisterProperty<bool>("IsSelfAttestUnit", typeof(OrganizationalUnitBasicsViewModel), false, null);

		public OrganizationalUnitBasicsViewModel(ViewModel parent, bocif.Identifier id, bocif.OrganizationalUnit unit)
			: base(parent, true)
		{
			this.id = id;
			Name = unit.Name;
			// When the unit has no cost centre or no subsidiary, those properties are simply not
			// set and keep their initial values.
			if (unit.CostCentre != null)
				CostCentre = unit.CostCentre.Name;
			if (unit.Subsidiary != null)
			{
				Subsidiary = unit.Subsidiary.Name;
				OrganisationNo = unit.Subsidiary.Orgnr;
			}
			IsAttestUnit = unit.IsAttestUnit;
			IsSelfAttestUnit = unit.IsSelfAttestUnit;
			organizationalUnits = new OrganizationalUnitSelectorModel(this, true);

			// The parent falls back to OrganizationalUnitSelectorModel.RootUnit when ParentUnit is
			// missing or its Item is not an OrganizationalUnit, so Parent is never built from a
			// null unit.
			var parentUnit = (unit.ParentUnit != null && unit.ParentUnit.Item is bocif.OrganizationalUnit) ? unit.ParentUnit.Item as bocif.OrganizationalUnit : OrganizationalUnitSelectorModel.RootUnit;
			Parent = new OrganizationalUnitSelectorModelItem(this, parentUnit, true);
			subUnits = unit.SubUnits;
			this.id = id;
			// Creation and deletion times from the history bound the allowed change window through
			// MinimumChangeStart and MaximumChangeEnd. Both stay null when the unit has no
			// history.
			from = unit.History != null ? HistoryModelOperations.GetEventTime<bocif.HistoricCreateEvent>(unit.History.Items) : (DateTime?)null;
			to = unit.History != null ? HistoryModelOperations.GetEventTime<bocif.HistoricDeleteEvent>(unit.History.Items) : (DateTime?)null;
			// The default change window starts today and is open-ended; GetViewPeriod turns the
			// MaxValue end into a null end.
			changeStart = DateTime.Today;
			changeEnd = DateTime.MaxValue;
		}

		protected override void OnBeginSave()
		{
			var existingunit = Parent.GetOrganizationalUnit(); // keep the existing one since it might have been converted from the root, which can't be edited
			existingunit.SubUnits = null; // don't send in any of the sub units along with this
			// Only the editable fields are sent. An empty or null CostCentre becomes a null cost
			// centre rather than one with an empty name. A parent whose internal identifier is
			// empty is sent as a bare object instead of the unit. The Specified flags are set so
			// that false values of both booleans are still transmitted.
			var update = new bocif.OrganizationalUnit
			{
				Name = Name,
				CostCentre = CostCentre != null && CostCentre.Length > 0 ? new bocif.CostCentre { Name = CostCentre } : null,
				Subsidiary = new bocif.Subsidiary { Name = Subsidiary, Orgnr = OrganisationNo },
				ParentUnit = new bocif.OrganizationalUnitOrRoot { Item = string.IsNullOrEmpty(existingunit.Id.ToInternalIdentifier().Value) ? new object() : existingunit },
				IsSelfAttestUnit = IsSelfAttestUnit, IsSelfAttestUnitSpecified = true,
				IsAttestUnit = IsAttestUnit, IsAttestUnitSpecified = true,
			};
			// The period is built before DoAsyncWork, so the request uses the dates as they stood
			// when saving began.
			var viewPeriod = GetViewPeriod();
			DoAsyncWork(() => BocifModel.Current.GetOrganizationalUnitService().UpdateOrganizationalUnit(LanvoTo.WebTime.Bocif.OrganizationIdentifier.Default, id, update, viewPeriod), OnEndSave);
		}

		/// <summary>
		/// The DateTime extremes act as "no bound" and become null. For example, ChangeStart =
		/// today and ChangeEnd = DateTime.MaxValue give NullableStart = today and NullableEnd =
		/// null.
		/// </summary>
		private bocif.ViewPeriod GetViewPeriod()
		{
			return new bocif.ViewPeriod
			{
				NullableStart = changeStart != DateTime.MinValue ? changeStart : (DateTime?)null,
				NullableEnd = changeEnd != DateTime.MaxValue ? changeEnd : (DateTime?)null
			};
		}

		public string Name
		{
			get { return GetPropertyValue<string>(NameProperty); }
			set { SetPropertyValue(NameProperty, value); }
		}

		public string CostCentre
		{
			get { return GetPropertyValue<string>(CostCentreProperty); }
			set { SetPropertyValue(CostCentreProperty, value); }
		}

		public string Subsidiary
		{
			get { return GetPropertyValue<string>(SubsidiaryProperty); }
			set { SetPropertyValue(SubsidiaryProperty, value); }
		}

		public string OrganisationNo
		{
			get { return GetPropertyValue<string>(OrganisationNoProperty); }
			set { SetPropertyValue(OrganisationNoProperty, value); }
		}

		public bool IsAttestUnit
		{
			get { return GetPropertyValue<bool>(IsAttestUnitProperty); }
			set { SetPropertyValue(IsAttestUnitProperty, value); }
		}

		public bool IsSelfAttestUnit
		{
			get { return GetPropertyValue<bool>(IsSelfAttestUnitProperty); }
			set { SetPropertyValue(IsSelfAttestUnitProperty, value); }
		}

		/// <summary>
		/// The change dates are plain fields rather than registered dynamic properties, so no
		/// property validator is attached to them.
		/// </summary>
		private DateTime changeStart;

		public DateTime ChangeStart
		{
			get { return changeStart; }
			set { changeStart = value;  RaisePropertyChangedEvent("ChangeStart"); }
		}

		private DateTime changeEnd;

		public DateTime ChangeEnd
		{
			get { return changeEnd; }
			set { changeEnd = value;  RaisePropertyChangedEvent("ChangeEnd"); }
		}

		/// <summary>
		/// Falls back to DateTime.MinValue when no creation time is known. It raises no change
		/// notification, since from is only set in the constructor.
		/// </summary>
		public DateTime MinimumChangeStart
		{
			get { return from ?? DateTime.MinValue; }
		}

		/// <summary>
		/// Falls back to DateTime.MaxValue when no deletion time is known, which GetViewPeriod
		/// would also read as an open end.
		/// </summary>
		public DateTime MaximumChangeEnd
		{
			get { return to ?? DateTime.MaxValue; }
		}

		public OrganizationalUnitSelectorModelItem Parent
		{
			get { return GetPropertyValue<OrganizationalUnitSelectorModelItem>(ParentProperty); }
			set { SetPropertyValue(ParentProperty, value); }
		}

		private DateTime? from;
		private DateTime? to;
		private bocif.Identifier id;
		private bocif.OrganizationalUnit[] subUnits;

		private OrganizationalUnitSelectorModel organizationalUnits;

		public OrganizationalUnitSelectorModel OrganizationalUnits
		{
			get { return organizationalUnits; }
		}

		public override string ToString()
		{
			// Uses id.Value, so it relies on the identifier passed to the constructor being
			// non-null.
			return string.Format("OrganizationalUnitBasics[ID: {0}, Name: {1}]", id.Value, Name);
		}
	}

	public class OrganizationalUnitAttestantsViewModel : EditableCollectionViewModel<OrganizationalUnitAdministrationMemberViewModel>
	{
		private bocif.Identifier ouid;


		public OrganizationalUnitAttestantsViewModel(ViewModel parent, bocif.Identifier ouid, System.Collections.Generic.IEnumerable<bocif.AdministrationMembership> members)
			: base(parent)
		{
			this.ouid = ouid;
			// Members with any duty other than Attestant are left out, and a null sequence leaves
			// the collection empty.
			if (members != null)
			{
				AddRange(members.Where(a => a.Duty == bocif.AdministrationDuty.Attestant).Select(m => new OrganizationalUnitAdministrationMemberViewModel(this, m)));
			}
		}

		protected override void OnBeginSave()
		{
		}
	}

	public class OrganizationalUnitAdministrationMemberViewModel : EditableViewModel
	{
		private static readonly IDynamicProperty IsDeputyProperty = RegisterProperty<bool>("IsDeputy", typeof(OrganizationalUnitAdministrationMemberViewModel), false, null);
		private static readonly IDynamicProperty EmployeeNumberProperty = RegisterProperty<string>("EmployeeNumber", typeof(OrganizationalUnitAdministrationMemberViewModel), false, null);
		private static readonly IDynamicProperty EmployeeFullNameProperty = RegisterProperty<string>("EmployeeFullName", typeof(OrganizationalUnitAdministrationMemberViewModel), true, null);

        public OrganizationalUnitAdministrationMemberViewModel()
            : base(null)
        {
        }
		/// <summary>
		/// Expects membership.Employee and its Name to be present, since both are read without
		/// checks here and in GetFullName.
		/// </summary>
		public OrganizationalUnitAdministrationMemberViewModel(ViewModel parent, bocif.AdministrationMembership membership)
			: base(parent)
		{
			IsDeputy = membership.IsDeputy;
			EmployeeNumber = membership.Employee.EmployeeNumber;
			EmployeeFullName = GetFullName(membership.Employee);
		}

		private static string GetFullName(bocif.Employee employee)
		{
			// The result is "Last, First" when the middle name is null or empty, and "Last, First
			// Middle" otherwise. For example, parts L, F and M give "L, F M".
			return string.IsNullOrEmpty(employee.Name.MiddleName) ? string.Format("{0}, {1}", employee.Name.LastName, employee.Name.FirstName) : string.Format("{0}, {1} {2}", employee.Name.LastName, employee.Name.FirstName, employee.Name.MiddleName);
		}

		/// <summary>
		/// Only the employee number and the deputy flag are carried over; the duty and the other
		/// employee data are not set. IsDeputySpecified ensures a false deputy flag is still sent.
		/// </summary>
		public bocif.AdministrationMembership GetAdministrationMembership()
		{
			return new bocif.AdministrationMembership
			{
				Employee = new bocif.Employee { EmployeeNumber = EmployeeNumber },
				IsDeputySpecified = true,
				IsDeputy = IsDeputy
			};
		}
		public bool IsDeputy
		{
			get { return GetPropertyValue<bool>(IsDeputyProperty); }
			set { SetPropertyValue(IsDeputyProperty, value); }
		}

		public string EmployeeNumber
		{
			get { return GetPropertyValue<string>(EmployeeNumberProperty); }
			set { SetPropertyValue(EmployeeNumberProperty, value); }
		}

		public string EmployeeFullName
		{
			get { return GetPropertyValue<string>(EmployeeFullNameProperty); }
			set { SetPropertyValue(EmployeeFullNameProperty, value); }
		}
	}

	public class OrganizationalUnitHistoryViewModel : ViewModel
	{
		/// <summary>
		/// Events stays null, not empty, when the unit has no history or no items. Items and
		/// ItemsElementName are read as parallel arrays with the same index, so the element name at
		/// i must describe the item at i.
		/// </summary>
		public OrganizationalUnitHistoryViewModel(ViewModel parent, bocif.OrganizationalUnit ou)
			: base(parent)
		{
			if (ou.History != null && ou.History.Items != null)
			{
				events = new System.Collections.Generic.List<HistoricEventViewModel>();
				for (int i = 0; i < ou.History.Items.Length; i++ )
					events.Add(new HistoricEventViewModel(this, ou.History.Items[i], ou.History.ItemsElementName[i]));
			}
		}

		private System.Collections.Generic.List<HistoricEventViewModel> events;

		public System.Collections.Generic.List<HistoricEventViewModel> Events
		{
			get { return events; }
		}
	}

	public class HistoricEventViewModel : ViewModel
	{
		public HistoricEventViewModel(ViewModel parent, bocif.HistoricEvent historicEvent, bocif.OrganizationalUnitHistoryType type)
			: base(parent)
		{
			dateTime = historicEvent.Time;
			description = GetDescription(historicEvent, type);
		}

		/// <summary>
		/// The event is matched on its runtime type in the order shown. Value-change events are
		/// further split by the history type. For the two attest flags, NewValue must parse with
		/// bool.Parse, so it must be "True" or "False" in any letter case, or the call throws. Any
		/// unmatched type or value-change kind throws NotImplementedException, which aborts
		/// building the whole history model.
		/// </summary>
		private static string GetDescription(bocif.HistoricEvent historicEvent, bocif.OrganizationalUnitHistoryType type)
		{
			if (historicEvent is bocif.HistoricCreateEvent)
			{
				return Localization.GetString("Text-OrganizationalUnitCreated");
			}
			if (historicEvent is bocif.HistoricDeleteEvent)
			{
				return Localization.GetString("Text-OrganizationalUnitDeleted");
			}
			if (historicEvent is bocif.HistoricLockEvent)
			{
				return Localization.GetString("Text-OrganizationalUnitLocked");
			}
			if (historicEvent is bocif.HistoricMoveEvent)
			{
				return Localization.GetString("Text-OrganizationalUnitMoved");
			}
			if (historicEvent is bocif.HistoricValueChangeEvent)
			{
				var historicValueChangeEvent = (bocif.HistoricValueChangeEvent)historicEvent;
				if (type == bocif.OrganizationalUnitHistoryType.Name)
				{
					return string.Format(Localization.GetString("Text-OrganizationalUnitRenameFromTo"), historicValueChangeEvent.OldValue, historicValueChangeEvent.NewValue);
				}
				if (type == bocif.OrganizationalUnitHistoryType.IsAttestUnit)
				{
					if (!bool.Parse(historicValueChangeEvent.NewValue))
						return Localization.GetString("Text-OrganizationalUnitNoLongerAttestUnit");
					return Localization.GetString("Text-OrganizationalUnitBecameAttestUnit");
				}
				if (type == bocif.OrganizationalUnitHistoryType.IsSelfAttestUnitChange)
				{
					if (!bool.Parse(historicValueChangeEvent.NewValue))
						return Localization.GetString("Text-OrganizationalUnitNoLongerSelfAttestUnit");
					return Localization.GetString("Text-OrganizationalUnitBecameSelfAttestUnit");
				}
				throw new NotImplementedException();
			}
			if (historicEvent is bocif.HistoricSubsidiaryChangeEvent)
			{
				var typedEvent = (bocif.HistoricSubsidiaryChangeEvent)historicEvent;
				return string.Format(Localization.GetString("Text-OrganizationalUnitSubsidiaryChangeFromTo"), typedEvent.OldSubsidiary.Name, typedEvent.NewSubsidiary.Name);
			}
			if (historicEvent is bocif.HistoricCostCentreChangeEvent)
			{
				var typedEvent = (bocif.HistoricCostCentreChangeEvent)historicEvent;
				// A missing old or new cost centre is shown as an empty string in the formatted
				// text.
				return string.Format(Localization.GetString("Text-OrganizationalUnitCostCentreChangeFromTo"), typedEvent.OldCostCentre != null ? typedEvent.OldCostCentre.Name : "", typedEvent.NewCostCentre != null ? typedEvent.NewCostCentre.Name : "");
			}
			throw new NotImplementedException();
		}

		private static string GetOuDescription(bocif.OrganizationalUnitOrRoot ouOrRoot)
		{
			// Returns the unit's internal id when Item is a unit, the localized root text for any
			// other non-null Item, and "?" when Item is null.
			return ouOrRoot.Item != null ? ouOrRoot.Item is bocif.OrganizationalUnit ? ((bocif.OrganizationalUnit)ouOrRoot.Item).Id.ToInternalIdentifier().Value : Localization.GetString("Text-OrganizationalUnitRoot") : "?";
		}

		private DateTime dateTime;

		public DateTime DateTime
		{
			get { return dateTime; }
		}

		private string description;

		public string Description
		{
			get { return description; }
		}
	}
}
