/*
 * Builds the client editor description for SvLonPayrollOptions, with two editors supplied by the
 * caller handling the user selection and the config. The static Creator makes an instance and
 * calls Create. Create registers the options type, sets up one field group of four fields and
 * links the two children under the keys "UserSelection" and "Config". It then adds one save action
 * and returns what CreateItemDescription produces. Static delegates give the item name, the
 * defaults and the child lists, while UpgradeUserSelection lets text stored in the
 * PayrollBaseOptions shape load as the new type.
 */
using System;
using System.Collections.Generic;

using PRITANEX.Shared.Items;

using LanvoTo.Payroll.Base;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Payroll.SvLon
{
	public class SvLonPayrollEditor
	{

		/// <summary>
		/// The item name is InstanceName wrapped in a TSString; the cast throws if the object is
		/// not a SvLonPayrollOptions.
		/// </summary>
		private static ToItemName itemNameGetter =
			delegate (object o)
			{
				return new PRITANEX.Shared.Items.TSString(((SvLonPayrollOptions)o).InstanceName);
			};

		/// <summary>
		/// Defaults exist only for a null argument: null gives SvLonPayrollOptions.Default, and any
		/// other value throws ArgumentException.
		/// </summary>
		private static NewDefaultValues defaultValuesFactory =
			delegate (object o)
			{
				if (o == null)
				{
					return SvLonPayrollOptions.Default;
				}

				throw new ArgumentException();
			};

		/// <summary>
		/// Returns a list of zero or one element, so an unset UserSelection gives an empty list
		/// rather than a list holding null.
		/// </summary>
		private static GetChildValues userSelectionChildValues =
			delegate (object o)
			{
				List<object> list = new List<object>();

				if (((SvLonPayrollOptions)o).UserSelection != null)
				{
					SvLonPayrollSelection selection = ((SvLonPayrollOptions)o).UserSelection;

					list.Add(selection);
				}

				return list;
			};

		/// <summary>
		/// Same zero-or-one rule as the user selection delegate, applied to Config.
		/// </summary>
		private static GetChildValues configChildValues =
			delegate (object o)
			{
				List<object> list = new List<object>();

				if (((SvLonPayrollOptions)o).Config != null)
				{
					PayrollBaseConfig configinst = ((SvLonPayrollOptions)o).Config;

					list.Add(configinst);
				}

				return list;
			};

		/// <summary>
		/// Creates Client UI for SvLon.
		/// Must be named Creator in this format:
		/// Can be overloaded with other arguments but that is not required.
		///	</summary>
		public static SimpleClientEditor Creator(string uri, SimpleClientEditor userSelectionEditor, SimpleClientEditor configEditor)
		{
			SvLonPayrollEditor instance = new SvLonPayrollEditor();

			return instance.Create(uri, userSelectionEditor, configEditor);
		}

		public SvLonPayrollEditor()
		{
		}

		/// <summary>
		/// Reads the current shape first; if that throws, reads PayrollBaseOptions and copies
		/// Config and InstanceName. Its selection is wrapped in a SvLonPayrollSelection with "00"
		/// and "00" as the first two arguments. If both reads throw, the exceptions are swallowed
		/// and null is returned.
		/// </summary>
		private object UpgradeUserSelection(SimpleClientEditor editor, string s)
		{
			try
			{
				return editor.DeSerialize<SvLonPayrollOptions>(s);
			}
			catch (Exception)
			{
				try
				{
					PayrollBaseOptions pbo = editor.DeSerialize<PayrollBaseOptions>(s);
					return new SvLonPayrollOptions { Config = pbo.Config, InstanceName = pbo.InstanceName, UserSelection = new SvLonPayrollSelection("00", "00", pbo.UserSelection) };
				}
				catch (Exception) { }
			}

			return null;
		}

		public SimpleClientEditor Create(string uri, SimpleClientEditor userSelectionEditor, SimpleClientEditor configEditor)
		{
			// Registration comes before the description is built, so the options type is known by
			// the time the editor is used.
			RegistrateExtraTypes.Registrate(new Type[] { typeof(SvLonPayrollOptions) });

			SimpleClientEditor ed;

			SimpleClientEditor result =
				new SimpleClientEditor()
				{
					ComponentUri = uri,

					Caption = "Löneöverföring Inställningar",
					ToolTip = "ToolTip",

					DescriptionName = new StringValueDescription { Key = "NameX" },

					ItemName = itemNameGetter,

					ResourceTypeName = "LanvoTo.Payroll.SvLon.SvLonPayrollOptions",

					TryUpgradeDeserialize = new TryUpgradeDeserialize(UpgradeUserSelection),
					NewDefaultValues = defaultValuesFactory,

					FieldGroupList = new List<SimpleClientEditorFieldGroup>(
						new SimpleClientEditorFieldGroup[] {
							new SimpleClientEditorFieldGroup
							{
								GroupName = "Inställningar",
								ToolTip = "toolTip",
								Collapsed = false,
								FieldList = new List<SimpleClientEditorFieldDescription>(
									new SimpleClientEditorFieldDescription[] {
										new SimpleClientEditorFieldDescription
										{
											// A hidden identity field named dummyId, typed
											// TSInt32.
											ResourceTypeName = "LanvoTo.Payroll.SvLon.SvLonPayrollOptions",
											FieldName = "dummyId",
											TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
											ValueDescription = new Int32ValueDescription { Hidden = true, IsIdentity = true }
										},

										new SimpleClientEditorFieldDescription
										{
											ResourceTypeName = "LanvoTo.Payroll.SvLon.SvLonPayrollOptions",
											FieldName = "InstanceName",
											TSValueTypeName = "PRITANEX.Shared.Items.TSString",
											ValueDescription =
												new StringValueDescription
												{
													IsIdentity = false,
													ToolTip = "toolTip",
													Label = "Namn",
													Hidden = false,
													Nullable = false,
													DefaultValue = new TSString("defaultValue"),
													MinLen = 0,
													MaxLen = 4000,
												}
										},

										new SimpleClientEditorFieldDescription
										{
											ResourceTypeName = "LanvoTo.Payroll.SvLon.SvLonPayrollOptions",
											FieldName = "UserSelection",
											TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
											KeyValueList = "UserSelection",
											GetChildValues = userSelectionChildValues,
											ChildEditor = userSelectionEditor,
											ValueDescription = new ReferenceValueDescription { Hidden = true, Predicate = new PredicateCollection() },
										},

										new SimpleClientEditorFieldDescription
										{
											ResourceTypeName = "LanvoTo.Payroll.SvLon.SvLonPayrollOptions",
											FieldName = "Config",
											TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
											KeyValueList = "Config",
											GetChildValues = configChildValues,
											ChildEditor = configEditor,
											ValueDescription = new ReferenceValueDescription { Hidden = true, Predicate = new PredicateCollection() },
										},
									}
								)
							}
						}
					)
				};

			// Each child is linked by its editor's ComponentUri under the same KeyValueList key as
			// its field description, so the keys must match. This is the first place either editor
			// is dereferenced, so a null editor throws NullReferenceException here.
			result.ChildEditors = new List<ReferenceValueDescription>() {
					new ReferenceValueDescription {
						Uri = userSelectionEditor.ComponentUri,
						KeyValueList = "UserSelection",
						One2Many = false,
						Predicate = new PredicateCollection(),
					},
					new ReferenceValueDescription {
						Uri = configEditor.ComponentUri,
						KeyValueList = "Config",
						One2Many = false,
						Predicate = new PredicateCollection(),
					}
				};

			// No detailed child editors; the list is empty rather than null.
			result.DetailedChildEditors = new List<ReferenceValueDescription>(new ReferenceValueDescription[] { });

			// Exactly one action, "Spara", in the content group, acting on preloaded items.
			result.ActionList = new List<ActionDescription>(
					new ActionDescription[]
					{
						new ActionDescription {
							Label = "Spara",
							Group = ActionDescription.ActionGroup.ADG_CONTENT,
							ActOnPreloaded = true,
						},
					}
				 );

			// The caller gets the object returned by CreateItemDescription, not result itself.
			ed = result.CreateItemDescription();

			return ed;
		}
	}
}
