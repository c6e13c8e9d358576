/*
 * Describes the configuration editor for a POL160 payroll instance and produces its item
 * description. Create registers POL160PayrollOptions and builds a SimpleClientEditor with four
 * fields: a hidden identity, the instance name, and two hidden references for UserSelection and
 * Config. Those two references are served by the selection and config editors passed in by the
 * caller. UpgradeUserSelection lets stored settings written in the older PayrollBaseOptions shape
 * still be read. NewDefaultValues seeds a new record from POL160PayrollOptions.Default.
 */
using System;
using LanvoTo.Payroll.Base;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Payroll.POL160
{
	public class POL160PayrollEditor
	{
		/// <summary>
		/// Builds a fresh instance only to call Create; the instance holds no state, so each call
		/// yields an independent description.
		/// </summary>
		public static SimpleClientEditor Creator(string uri, SimpleClientEditor userSelectionEditor, SimpleClientEditor configEditor)
		{
			POL160PayrollEditor pse = new POL160PayrollEditor();
			return pse.Create(uri, userSelectionEditor, configEditor);
		}

		/// <summary>
		/// Used as TryUpgradeDeserialize. It first reads the string as the current
		/// POL160PayrollOptions, then as the older PayrollBaseOptions; each attempt swallows its
		/// exception so the next step still runs.
		/// </summary>
		private object UpgradeUserSelection(SimpleClientEditor editor, string s)
		{
			try
			{
				return editor.DeSerialize<POL160PayrollOptions>(s);
			}
			catch (Exception)
			{ }
			// Try the old
			try
			{
				// Doing old and new XmlSerializer
				PayrollBaseOptions pbo = editor.DeSerialize<PayrollBaseOptions>(s);
				// Converts the older shape by keeping Config and InstanceName and wrapping its
				// base selection in a POL160PayrollSelection with empty period and company, the
				// same conversion the service constructor uses.
				return new POL160PayrollOptions
				{
					Config = pbo.Config,
					InstanceName = pbo.InstanceName,
					UserSelection = new POL160PayrollSelection("", "", pbo.UserSelection)
				};
			}
			catch (Exception)
			{ }
			// Reached only when both deserializations throw.
			return null;
		}



		public SimpleClientEditor Create(string uri, SimpleClientEditor userSelectionEditor, SimpleClientEditor configEditor)
		{
			// Registration happens before the editor is built, so the options type is known when
			// the field descriptions name it via typeof(...).ToString().
			RegistrateExtraTypes.Registrate(typeof(POL160PayrollOptions));

			SimpleClientEditor p = new SimpleClientEditor
				{
					ComponentUri = uri,
					Caption = "Löneöverföring Inställningar",
					ToolTip = "ToolTip",
					DescriptionName = new PRITANEX.Shared.Items.StringValueDescription
					{
						Key = "NameX"
					},
					ItemName = new ToItemName(r => new PRITANEX.Shared.Items.TSString(((POL160PayrollOptions)r).InstanceName)),
					ResourceTypeName = typeof(POL160PayrollOptions).ToString(),
					TryUpgradeDeserialize = new TryUpgradeDeserialize(UpgradeUserSelection),
					NewDefaultValues = new NewDefaultValues(r =>
					{
						// Defaults exist only for a null seed and return
						// POL160PayrollOptions.Default, with InstanceName "Parameters". Any
						// non-null argument throws ArgumentException.
						if (r == null)
						{
							return POL160PayrollOptions.Default;
						}
						throw new ArgumentException();
					}),
					FieldGroupList = new System.Collections.Generic.List<SimpleClientEditorFieldGroup>
						{
							new SimpleClientEditorFieldGroup
							{
								// A single expanded group lists the fields in order: hidden
								// identity dummyId, editable InstanceName (0 to 4000 characters,
								// not nullable), then the hidden UserSelection and Config
								// references that open the child editors.
								GroupName = "Inställningar",
								ToolTip = "toolTip",
								Collapsed = false,
								FieldList =
									new System.Collections.Generic.List<SimpleClientEditorFieldDescription>
										{new SimpleClientEditorFieldDescription
											{
												ResourceTypeName = typeof(POL160PayrollOptions).ToString(),
												FieldName = "dummyId", TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
												ValueDescription = new PRITANEX.Shared.Items.Int32ValueDescription{
													Hidden = true,
													IsIdentity = true}},
										  new SimpleClientEditorFieldDescription
											{
												ResourceTypeName = typeof(POL160PayrollOptions).ToString(),
												FieldName = "InstanceName",
												TSValueTypeName = "PRITANEX.Shared.Items.TSString",
												ValueDescription = new PRITANEX.Shared.Items.StringValueDescription{
													IsIdentity = false,
													ToolTip = "toolTip",
													Label = "Namn",
													Hidden = false,
													Nullable = false,
													DefaultValue = new PRITANEX.Shared.Items.TSString("defaultValue"),
													MinLen = 0,
													MaxLen = 4000}},
										  new SimpleClientEditorFieldDescription
											{
												ResourceTypeName = typeof(POL160PayrollOptions).ToString(),
												FieldName = "UserSelection",
												TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
												KeyValueList = "UserSelection",
												GetChildValues = new GetChildValues(r =>
												{
													// Yields zero or one child: an empty list when
													// UserSelection is null, otherwise a one-element
													// list, so the child editor always gets a list.
													System.Collections.Generic.List<object> Ret = new System.Collections.Generic.List<object>();
													if (!ReferenceEquals(((POL160PayrollOptions)r).UserSelection, null))
													{
														POL160PayrollSelection o0 = ((POL160PayrollOptions)r).UserSelection;
														Ret.Add(o0);
													}
													return Ret;
												}),
												ChildEditor = userSelectionEditor,
												ValueDescription = new PRITANEX.Shared.Items.ReferenceValueDescription{
													Hidden = true,
													Predicate = new PRITANEX.Shared.Items.PredicateCollection(new PRITANEX.Shared.Items.Relation[]{})}},
												 new SimpleClientEditorFieldDescription
											{
												ResourceTypeName = typeof(POL160PayrollOptions).ToString(),
												FieldName = "Config",
												TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
												KeyValueList = "Config",
												GetChildValues = new GetChildValues(r =>
												{
													// Same zero-or-one rule as UserSelection, applied to
													// Config.
													System.Collections.Generic.List<object> Ret = new System.Collections.Generic.List<object>();
													if (!ReferenceEquals(((POL160PayrollOptions)r).Config, null))
													{
														PayrollBaseConfig o0 = ((POL160PayrollOptions)r).Config;
														Ret.Add(o0);
													}
													return Ret;
												}),
												ChildEditor = configEditor,
												ValueDescription = new PRITANEX.Shared.Items.ReferenceValueDescription{
													Hidden = true,
													Predicate = new PRITANEX.Shared.Items.PredicateCollection(new PRITANEX.Shared.Items.Relation[]{})}}
										}},
						},
					ChildEditors = new System.Collections.Generic.List<PRITANEX.Shared.Items.ReferenceValueDescription>
												{
													new PRITANEX.Shared.Items.ReferenceValueDescription()
														{
														// Each child editor is linked by its own
														// ComponentUri and by a KeyValueList name matching
														// the field descriptions above. One2Many is false
														// because each option holds a single selection and a
														// single config.
														Uri = userSelectionEditor.ComponentUri,
														KeyValueList = "UserSelection",
														One2Many = false,
														Predicate = new PRITANEX.Shared.Items.PredicateCollection(new PRITANEX.Shared.Items.Relation[]{})
														},
													new PRITANEX.Shared.Items.ReferenceValueDescription()
														{
														Uri = configEditor.ComponentUri,
														KeyValueList = "Config",
														One2Many = false,
														Predicate = new PRITANEX.Shared.Items.PredicateCollection(new PRITANEX.Shared.Items.Relation[]{})
														}
												},
					DetailedChildEditors = new System.Collections.Generic.List<PRITANEX.Shared.Items.ReferenceValueDescription>
                    {
                    },
					ActionList = new System.Collections.Generic.List<PRITANEX.Shared.Items.ActionDescription>
						{
                            new PRITANEX.Shared.Items.ActionDescription
							{
								Label = "Spara",
								Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.Teal,
								ActOnPreloaded = true
							}
						}
				};
			// The return value is the result of CreateItemDescription, not the editor configured
			// above.
			return p.CreateItemDescription();
		}
	}
}
