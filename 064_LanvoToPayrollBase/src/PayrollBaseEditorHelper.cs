/*
 * Builds the editor description that a generic client editor uses to list, create, update, copy
 * and delete payroll system records of one payroll system type. PayrollBaseEditorHelper keeps a
 * type identifier whose Name filters the listed records in Iterator and is stamped on new records
 * in NewDefaultValues. Create wires IPayrollService calls, a field group, child editors and
 * actions into a SimpleClientEditor, then returns what CreateItemDescription produces. An optional
 * config editor decides whether Options is edited through a nested editor or shown as a read-only
 * string. Account codes are always a nested one-to-many list, ordered by
 * PayrollAccountCodeComparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanvoTo.Component.Organization.Items.Services;
using LanvoTo.Items.Rubberband;
using LanvoTo.Payroll.Base;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Shared.Items;

namespace LanvoTo.Payroll.Base
{
	public class PayrollBaseEditorHelper
	{
		/// <summary>
		/// Shared by NewDefaultValues and Iterator, so a record created by this editor carries the
		/// same Type that the listing filter later matches.
		/// </summary>
		private PayrollSystemTypeIdentifier payrollSystemTypeIdentifier;

		public PayrollBaseEditorHelper(PayrollSystemTypeIdentifier payrollSystemTypeIdentifier)
		{
			this.payrollSystemTypeIdentifier = payrollSystemTypeIdentifier;
		}

		/// <summary>
		/// Same as the full overload, with String.Empty as the menu text id.
		/// </summary>
		public SimpleClientEditor Create(String editorUri, String menu, SimpleClientEditor payrollSystemConfigEditor, CustomAction customAction, SimpleClientEditor accountCodeEditor)
		{
			return Create(editorUri, menu, String.Empty, payrollSystemConfigEditor, customAction, accountCodeEditor);
		}

		/// <summary>
		/// accountCodeEditor must not be null, because its ComponentUri is read when the detailed
		/// child editors are built; payrollSystemConfigEditor may be null and switches how Options
		/// is presented.
		/// </summary>
		public SimpleClientEditor Create(String editorUri, String menu, String menuTextId, SimpleClientEditor payrollSystemConfigEditor, CustomAction customAction, SimpleClientEditor accountCodeEditor)
		{
			SimpleClientEditor editor = new SimpleClientEditor
			{
				Menu = menu,
				MenuTextId = menuTextId,
				ComponentUri = editorUri,
				Caption = "Lönesystem instans",
				CaptionTextId = "Text_Editor_Helper_Caption",
				ToolTip = "",
				ToolTipTextId = "Text_Editor_Helper_Caption_ToolTip",
				DescriptionName = new StringValueDescription(),
				ItemName = delegate(Object r)
				{
					// The hard cast means any row that is not a PayrollSystem throws
					// InvalidCastException when its display name is requested.
					return new TSString(((LanvoTo.WebTime.Bocif.PayrollSystem)r).Name);
				},
				RightsAttributes = new LanvoTo.WebTime.Bocif.RightsAttribute[]{
					 LanvoTo.WebTime.Bocif.RightsAttribute.CONFIG_SYSTEM_MANAGEMENT,
					 LanvoTo.WebTime.Bocif.RightsAttribute.USER_PAYROLL_CONFIGURATION,
					 LanvoTo.WebTime.Bocif.RightsAttribute.SYSTEM_MANAGEMENT
				 }
			};
			// The resource predicate is ignored; every fetch asks GetPayrollSystems for the
			// default organization with a null second argument and the Test period, and the raw
			// result is narrowed by Iterator.
			editor.ServiceGets = new ServiceDescriptionGet[]{
				new ServiceDescriptionGet{
					Interface=typeof(IPayrollService),
					Parameters = resourcePredicate => new object[]{
						OrganizationIdentifier.Default,
						null,
						LanvoTo.Component.Organization.Items.Services.MyViewPeriod.Test
					},
					MethodName="GetPayrollSystems",
					GetIterator=Iterator
				}
			};
			editor.ServiceDescriptionAdd = new ServiceDescriptionAdd
			{
				Interface = typeof(IPayrollService),
				MethodName = "CreatePayrollSystem",
				Parameters = resource => {
					// With as, a non-PayrollSystem resource is passed to the service as null
					// instead of throwing here.
					var ps = resource as LanvoTo.WebTime.Bocif.PayrollSystem;

					return new object[]{
						OrganizationIdentifier.Default,
						ps,
						LanvoTo.Component.Organization.Items.Services.MyViewPeriod.Test
					};
				},
				GetIdentity = r => {
					var psr = r as LanvoTo.WebTime.Bocif.PayrollSystem;
					// If the record's Id has no internal form, the identity becomes
					// TSIdent.Null(); a null record would throw at psr.Id.
					var id = IdentifierTransformations.ToInternalId(psr.Id);
					if (id.HasValue)
					{
						return new TSIdent(id.Value);
					} else
					{
						return TSIdent.Null();
					}
				}
			};

			editor.ServiceDescriptionUpdate = new ServiceDescriptionUpdate
			{
				Interface = typeof(IPayrollService),
				MethodName = "UpdatePayrollSystem",
				Parameters = (item, resource) => new object[]{
					OrganizationIdentifier.Default,
					resource as LanvoTo.WebTime.Bocif.PayrollSystem,
					LanvoTo.Component.Organization.Items.Services.MyViewPeriod.Test
				}
			};

			// Mutates and returns the same instance it was given; a null argument throws at the
			// first assignment.
			editor.NewDefaultValues = r =>
			{
				var psr = r as LanvoTo.WebTime.Bocif.PayrollSystem;

				psr.Name = "<Ange namn>";
				// Null Options makes the config field's GetChildValues fall back to the config
				// editor's own defaults for a new record.
				psr.Options = null;
				psr.Type = payrollSystemTypeIdentifier.Name;

				return psr;
			};

			editor.ServiceDescriptionDelete = new ServiceDescriptionDelete
			{
				Interface = typeof(IPayrollService),
				MethodName = "DeletePayrollSystem",
				Parameters = resource =>
				{
					// Unlike add and update, a direct cast is used, so a resource of the wrong
					// type throws InvalidCastException before the service call.
					return new object[]{
					OrganizationIdentifier.Default,
					(LanvoTo.WebTime.Bocif.PayrollSystem)resource,
					LanvoTo.Component.Organization.Items.Services.MyViewPeriod.Test
				};}
			};

			editor.ServiceDescriptionCustom = new ServiceDescriptionCustom()
			{
				CustomAction = customAction
			};

			editor.ResourceTypeName = "LanvoTo.WebTime.Bocif.PayrollSystem";

			editor.FieldGroupList = new List<SimpleClientEditorFieldGroup>{
				new SimpleClientEditorFieldGroup
				{
					GroupName = "Lönesystemparametrar",
					GroupNameTextId = "Text_Editor_Helper_GroupName",
					ToolTip = "",
					ToolTipTextId = "Text_Editor_Helper_GroupName_ToolTip",
					Collapsed = false,
					FieldList = new List<SimpleClientEditorFieldDescription> {						
						new SimpleClientEditorFieldDescription {
							// Hidden identity field that carries the record's Id through edits.
							ResourceTypeName = "LanvoTo.WebTime.Bocif.PayrollSystem",
							FieldName = "Id",
							TSValueTypeName = "PRITANEX.Shared.Items.TSIdent",
							ValueDescription = new IdentValueDescription{
								IsIdentity=true,
								Hidden=true
							}
						},
						new SimpleClientEditorFieldDescription {
							ResourceTypeName = "LanvoTo.WebTime.Bocif.PayrollSystem",
							FieldName = "IsActive",
							FieldName_IsSpecified = "IsActiveSpecified",
							TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
							ValueDescription = new BoolValueDescription{
								ToolTip= "Anger om den här löneexporten är aktiv.",
								ToolTipTextId = "Text_Editor_Helper_IsActive_ToolTip",
								Label="Aktiv",
								LabelTextId = "Text_Editor_Helper_IsActive",
								Default = new TSBool(false)
							}
						},
						new SimpleClientEditorFieldDescription {
							ResourceTypeName = "LanvoTo.WebTime.Bocif.PayrollSystem",
							FieldName = "Name",
							TSValueTypeName = "PRITANEX.Shared.Items.TSString",
							ValueDescription = new StringValueDescription{
								ToolTip= "toolTip",
                                ToolTipTextId = "Text_Editor_Helper_Name_ToolTip",
								Label = "Namn lönesystem",
                                LabelTextId="Text_Editor_Helper_Name",
								Hidden = false,
								Nullable = false,
								DefaultValue = new TSString("defaultValue"),
								MinLen = 0,
								MaxLen = 4000
							}
						},
						payrollSystemConfigEditor != null ?
						new SimpleClientEditorFieldDescription {
							ResourceTypeName = "LanvoTo.WebTime.Bocif.PayrollSystem",
							FieldName = "Options",
							TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
							KeyValueList="Options",
							GetChildValues = r => {
								List<Object> list = new List<Object>();
								// Either branch adds exactly one entry, which matches the single,
								// not one-to-many, Options child reference registered in
								// ChildEditors.
								if (!ReferenceEquals(((PayrollSystem)r).Options, null)) {
									Object po;
									// TryUpgradeDeserialize is preferred when set and receives the
									// config editor itself along with the stored Options;
									// otherwise plain Deserialize is used.
									if (payrollSystemConfigEditor.TryUpgradeDeserialize != null)
									{
										po = payrollSystemConfigEditor.TryUpgradeDeserialize(payrollSystemConfigEditor, ((PayrollSystem)r).Options);
									}
									else
									{
										po = payrollSystemConfigEditor.Deserialize(((PayrollSystem)r).Options);
									}
									list.Add(po);
								}
								else
									list.Add(payrollSystemConfigEditor.NewDefaultValues(null));
								return list;
							},
							SetChildValue = r => {
								// A null child value is stored as String.Empty, not null; a
								// non-string result from Serialize makes the cast throw
								// InvalidCastException.
								String serVal = String.Empty;
								if (!ReferenceEquals (r, null)) {
                                    Object b = payrollSystemConfigEditor.Serialize(r);
							        serVal = (String) b;
								}
								return serVal;
							},
							ChildEditor = payrollSystemConfigEditor,
							ValueDescription = new ReferenceValueDescription{ Hidden = true, Predicate = new PredicateCollection() }
						} :
						new SimpleClientEditorFieldDescription {
							ResourceTypeName = "LanvoTo.WebTime.Bocif.PayrollSystem",
							FieldName = "Options",
							TSValueTypeName = "PRITANEX.Shared.Items.TSString",
							IsReadonly=true,
							ValueDescription = new StringValueDescription{
                                ToolTip= "toolTip",
								Label = "Config",
								Hidden = false,
								Nullable = false,
								DefaultValue = new TSString("defaultValue"),
								MinLen = 0,
								MaxLen = 4000
							}
						}
						,
                        new SimpleClientEditorFieldDescription {
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.PayrollSystem",
                            FieldName = "Type",
                            TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                            IsReadonly=true,
                            ValueDescription = new StringValueDescription{
                                ToolTip= "Namnet på lönesystemsmodellen.",
                                ToolTipTextId = "Text_Editor_Helper_Type_ToolTip",
                                Label = "Lönesystemsmodellnamn",
                                LabelTextId="Text_Editor_Helper_Type",
                                Hidden = false,
                                Nullable = false,
                                DefaultValue = new TSString("defaultValue"),
                                MinLen = 0,
                                MaxLen = 4000
                            }
                        },
						new SimpleClientEditorFieldDescription {
							ResourceTypeName = "LanvoTo.WebTime.Bocif.PayrollSystem",
							FieldName = "AccountCodes",
							TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
							KeyValueList="AccountCodes",
                            GetChildValues = r => {
                                // Codes are copied into a new list so sorting never reorders the
                                // record's own collection; null AccountCodes yields an empty list.
                                var sorted =new List<PayrollAccountCode>();
                                List<Object> list = new List<Object>();
                                if (!ReferenceEquals(((PayrollSystem)r).AccountCodes, null)) {
                                    foreach (var o in ((PayrollSystem)r).AccountCodes) {
                                        sorted.Add(o);
                                    }
                                }
                                // Orders by Code, breaking ties by account group and name, so the
                                // nested list shows the same order on every load.
                                sorted.Sort(PayrollAccountCodeComparer.Instance);
                                foreach (var o in sorted) {
                                    list.Add(o);
                                }
                                return list;
                            },
							ChildEditor = accountCodeEditor,
							ValueDescription = new ReferenceValueDescription{ Hidden = true, Predicate = new PredicateCollection() }
						}
					}
				}
			};

			// With no config editor there is no child reference at all, and Options is shown only
			// as a read-only string field.
			editor.ChildEditors = payrollSystemConfigEditor == null ? 
			                            new List<ReferenceValueDescription>() : 
			                            new List<ReferenceValueDescription>{
                                        		new ReferenceValueDescription{
                                        			Uri = payrollSystemConfigEditor.ComponentUri,
                                        			KeyValueList = "Options",
                                        			One2Many = false,
                                        			Predicate = new PredicateCollection()
                                        		}
			                            };

			// One-to-many reference keyed on "AccountCodes", matching the KeyValueList of the
			// account code field.
			editor.DetailedChildEditors = new List<ReferenceValueDescription> {
				new ReferenceValueDescription{
					Uri = accountCodeEditor.ComponentUri,
					KeyValueList = "AccountCodes",
					One2Many = true,
					Predicate = new PredicateCollection()
				}
			};

			// The create action's construction relation points back to editorUri, so new records
			// open in this same editor; the copy action lists all six field names of the field
			// group.
			editor.ActionList = new List<ActionDescription>{
				new ActionDescription{
					Label="Spara", LabelTextId = "Text_Editor_Helper_Save",
					Group = ActionDescription.ActionGroup.Save
				},
				new ActionDescription{
					Label="Ny parameteruppsättning", LabelTextId = "Text_Editor_Helper_New",
					Group = ActionDescription.ActionGroup.Create,
					ConstructionRelations = new List<ConstructionRelation>{
						new ConstructionRelation{ Uri = editorUri, ListRelations = new List<Relation>() }
			    	}

				},
				new ActionDescription{
					Label="Ny parameteruppsättning från...", LabelTextId = "Text_Editor_Helper_NewCopy",
					Group = ActionDescription.ActionGroup.CopyMove,
					CustomPredicates = new List<String>{ "Id", "IsActive", "Name", "Options", "Type", "AccountCodes" }
				},
				new ActionDescription{
					Label="Ladda om", LabelTextId = "Text_Editor_Helper_Reload",
					Group = ActionDescription.ActionGroup.Reload
				},
				new ActionDescription{
					Label="Ta bort", LabelTextId = "Text_Editor_Helper_Delete",
					Group = ActionDescription.ActionGroup.Delete
				}
			};

			SimpleClientEditor result = editor.CreateItemDescription();
			return result;
		}

		/// <summary>
		/// Filtering is lazy and runs only as the caller enumerates; a result that is not a
		/// PayrollSystem array leaves resources null, and the foreach then throws
		/// NullReferenceException.
		/// </summary>
		public IEnumerable<Object> Iterator(object result)
		{
			var resources = result as WebTime.Bocif.PayrollSystem[];
			foreach (WebTime.Bocif.PayrollSystem r in resources) 
			{
				// Records with a null Type are skipped; all others must equal the identifier's
				// Name exactly, so other payroll system types never appear in this editor.
				if (r.Type != null && r.Type.Equals (payrollSystemTypeIdentifier.Name)) 
				{					
					yield return r;
				}
			}
		}				
	}		

	/// <summary>
	/// Stateless comparer exposed only through Instance, since the constructor is private.
	/// </summary>
	public class PayrollAccountCodeComparer : IComparer<WebTime.Bocif.PayrollAccountCode>
	{
		private PayrollAccountCodeComparer ()
		{
		}

		public static readonly IComparer<WebTime.Bocif.PayrollAccountCode> Instance = new PayrollAccountCodeComparer ();

		public int Compare (WebTime.Bocif.PayrollAccountCode x, WebTime.Bocif.PayrollAccountCode y)
		{
			// Any null argument or null Account throws NullReferenceException; Code alone decides
			// unless the codes are equal.
			int result = x.Code.CompareTo (y.Code);
			if (result == 0) {
				// Group and name are joined before comparing, so with equal codes, group "A" with
				// name "BC" and group "AB" with name "C" both give "ABC" and compare as 0.
				return (x.Account.Group + x.Account.Name).CompareTo (y.Account.Group + y.Account.Name);
			} else {
				return result;
			}
		}
	}
}
