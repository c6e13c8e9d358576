/*
 * Lists the terminals that are currently connected to the listener and describes an admin editor
 * that shows them and can restart one. Create builds the editor settings: four fields that are
 * hidden or read-only, delete and update actions, and a restart action. It also makes GetItems the
 * local item source, so rows come from live connections instead of a stored list. When the restart
 * action runs, it looks the chosen terminal up again in Listener by serial number and calls
 * Restart on that object.
 */
namespace LanvoTo.Component.CC3
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.Items.Rubberband;

    /// <summary>
    /// <br>A time r terminal status view. </br>
    /// <br>It uses a local connection from the tia which has been connected.</br>
    /// </summary>
    public class ViewTerminalStatus
    {
        /// <summary>
        /// Runs lazily, so Listener.ConnectedTerminals is read only when the caller enumerates.
        /// Each enumeration reflects the connections at that moment. Null entries are skipped, and
        /// each remaining terminal contributes its TimeRTerminalView object, not the terminal
        /// itself.
        /// </summary>
        public static IEnumerable<object> GetItems(PRITANEX.Shared.Items.PredicateItem predicate)
        {
            #region Implementation
            
            foreach (Terminal t in Listener.ConnectedTerminals)
            {
                if (t != null)
                {
                    yield return t.TimeRTerminalView;    
                }
            }  

            #endregion Implementation
        }
        /// <summary>
        /// Builds every setting in one object initializer and then converts it. No terminal is
        /// contacted while the description is built; only the restart CustomAction below touches a
        /// live terminal.
        /// </summary>
        public static LanvoTo.Items.Rubberband.SimpleClientEditor Create()
        {
            #region Implementation
            
            // ItemName renders a row as "S/N: " plus serial number, " - " and description. For
            // example, serial 42 with description Lobby gives "S/N: 42 - Lobby". GetIdentity reads
            // the Id value, which is the hidden identity field declared in the group below.
            var item = new LanvoTo.Items.Rubberband.SimpleClientEditor()
            {
                Menu = @"Terminal/Terminalstatus",
                ComponentUri = @"LanvoTo.zalnebex.se/RubberBand/TerminalStatus",
                Caption = "Terminalstatus",
                ToolTip = "ToolTip",
                DescriptionName = new PRITANEX.Shared.Items.StringValueDescription() { Key = "Name", },
                ItemName = r => new PRITANEX.Shared.Items.TSString("S/N: " + ((TimeRTerminal)r).SerialNumber.ToString() + " - " + ((TimeRTerminal)r).Description),
                RightsAttributes = new WebTime.Bocif.RightsAttribute[]
				{
					WebTime.Bocif.RightsAttribute.Terminal_Create,
					WebTime.Bocif.RightsAttribute.Terminal_Delete,
					WebTime.Bocif.RightsAttribute.Terminal_Update,
				},
                GetIdentity = (i) => i.ValueList["Id"],
                LocalGetItems = GetItems,
                ServiceDescriptionCustom = new ServiceDescriptionCustom
                {
                    CustomAction = (actionCmdKey, resource) =>
                    {
                        // The action works on a TimeRTerminal resource, and its serial number is
                        // the only value used to find the live terminal.
                        var r = resource as TimeRTerminal;
                        // The serial number is narrowed to ushort for the lookup. The editor
                        // allows serial numbers from 1 to 10000, and that range fits in a ushort.
                        var term = Listener.GetTerminal((ushort)r.SerialNumber);
                        term.Restart();
                        // A fixed Swedish confirmation text is returned to the editor once Restart
                        // has returned.
                        return "Omstarts kommando skickat till anslutna terminaler.";
                    },
                },
                ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminal",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>()
				{
					new SimpleClientEditorFieldGroup()
					{
						// Every field in this group is either hidden or read-only, so the editor
						// shows terminal data but offers no field to edit.
						GroupName = @"Terminal Identifiering",
						ToolTip = "",
						FieldList = new List<SimpleClientEditorFieldDescription>()
						{
                            new SimpleClientEditorFieldDescription()
                            {
                                // Id is hidden and marked as the identity. It is the value
                                // GetIdentity reads, and it is also one of the four fields named
                                // in the restart action's CustomPredicates.
                                ResourceTypeName = @"LanvoTo.WebTime.Bocif.TimeRTerminal",
                                FieldName = @"Id",
                                TSValueTypeName = @"M3.Shared.Items.TSIdent",
                                ValueDescription = new PRITANEX.Shared.Items.IdentValueDescription() { Hidden = true, IsIdentity = true, },
                            },
							new SimpleClientEditorFieldDescription()
							{
								ResourceTypeName = @"LanvoTo.WebTime.Bocif.TimeRTerminal",
								FieldName = @"SerialNumber",
                                FieldName_IsSpecified = @"SerialNumberSpecified",
								TSValueTypeName = @"M3.Shared.Items.TSInt32",
								ValueDescription = new PRITANEX.Shared.Items.Int32ValueDescription()
								{
									Label = "Serienummer",
									ToolTip = "Ange serie-nummer",
									Max = new PRITANEX.Shared.Items.TSInt32(10000),
									Min = new PRITANEX.Shared.Items.TSInt32(1),
								},
								IsReadonly = true,
							},
							new SimpleClientEditorFieldDescription()
							{
								ResourceTypeName = @"LanvoTo.WebTime.Bocif.TimeRTerminal",
								FieldName = @"TerminalNumber",
                                FieldName_IsSpecified = @"TerminalNumberSpecified",
								TSValueTypeName = @"M3.Shared.Items.TSInt32",
								ValueDescription = new PRITANEX.Shared.Items.Int32ValueDescription()
								{
									Label = "Terminalnummer",
									ToolTip = "Ange terminalnummer",
									Max = new PRITANEX.Shared.Items.TSInt32(10000),
									Min = new PRITANEX.Shared.Items.TSInt32(1),
								},
								IsReadonly = true,
							},
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = @"LanvoTo.WebTime.Bocif.TimeRTerminal",
                                FieldName = @"Description",
                                TSValueTypeName = @"M3.Shared.Items.TSString",
                                ValueDescription = new PRITANEX.Shared.Items.StringValueDescription()
                                {
                                    Label = "Beskrivning",
                                    ToolTip = "Beskrivande text, ex.vis var terminalen är placerad.",
                                    DefaultValue = new PRITANEX.Shared.Items.TSString(""),
                                    MaxLen = 4000,
                                    MinLen = 0,
                                },
                                IsReadonly = true,
                            },
							new SimpleClientEditorFieldDescription()
							{
								ResourceTypeName = @"LanvoTo.WebTime.Bocif.TimeRTerminal",
								FieldName = @"OrganizationalUnit.Id",
								TSValueTypeName = @"M3.Shared.Items.TSRef",
								ValueDescription = new PRITANEX.Shared.Items.ReferenceValueDescription()
								{
									Label = "Placering",
									KeyCache = @":Cache:storedInRoot:OrganisationalUnitList",
									Predicate = new PRITANEX.Shared.Items.PredicateCollection(new PRITANEX.Shared.Items.Relation[] { new PRITANEX.Shared.Items.Relation(@"OrganizationalUnit.Id", @"Id"), }),
									ToolTip = "Ange terminalens placering.",
                                    Uri = @"LanvoTo.zalnebex.se/RubberBand/OrganisationalUnitList",
								},
								IsReadonly = true,
							},
						},
					},
				},
                ChildEditors = new List<PRITANEX.Shared.Items.ReferenceValueDescription>()
                {
                },
                DetailedChildEditors = new List<PRITANEX.Shared.Items.ReferenceValueDescription>()
                {
                },
                ActionList = new List<PRITANEX.Shared.Items.ActionDescription>()
                {
                    new PRITANEX.Shared.Items.ActionDescription("Ta bort", PRITANEX.Shared.Items.ActionDescription.ActionGroup.Delete),
                    new PRITANEX.Shared.Items.ActionDescription("Uppdatera", PRITANEX.Shared.Items.ActionDescription.ActionGroup.Update),
                    new PRITANEX.Shared.Items.ActionDescription()
                    {
                        Label = "Starta om",
                        Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.ServiceCustomAction,
                        CustomPredicates = new List<string>()
                        {
                            "Id",
                            "SerialNumber",
                            "TerminalNumber",
                            "Description",
                        },  
                    },             
                },     
            };

            // CreateItemDescription turns the configured editor into the object returned to the
            // caller, with the same SimpleClientEditor type.
            var return_Item = item.CreateItemDescription();

            // The description is built anew on each call to Create, so no state is shared between
            // calls.
            return return_Item;   

            #endregion Implementation
        }
    }
}
