/*
 * Builds the editor description for software resources of type TimeRSoftware. Static delegates
 * turn each editor operation (list, add, delete, update) into an argument array for a method on
 * ITerminalApplicationSoftwareService. Create combines these delegates with menu, field, rights
 * and action settings in a SimpleClientEditor and returns the result of its CreateItemDescription.
 * The delegates hold no state and build a fresh array on every call. Every array starts with the
 * default organization identifier and ends with the Test view period; the resource, and for
 * updates the name, sit in between.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
    public class EditorTimeRAppSw
    {
        /// <summary>
        /// Casts the resource to TimeRSoftware and wraps its Name in a TSString. Any other resource
        /// type throws InvalidCastException here.
        /// </summary>
        private static ToItemName toIName = resource => new TSString(((WebTime.Bocif.TimeRSoftware)resource).Name);

        /// <summary>
        /// The argument is ignored, so the list fetch always asks for the default organization and
        /// the Test period, whatever item is selected.
        /// </summary>
        private static ServiceParametersGet datums = resourcePre => new object[]{
            WebTime.Bocif.OrganizationIdentifier.Default, 
            Services.MyViewPeriod.Test
        };

        /// <summary>
        /// The whole resource object is passed as the middle argument, not an identifier taken from
        /// it.
        /// </summary>
        private static ServiceParametersDelete datumsDelete = resource => new object[]{
            WebTime.Bocif.OrganizationIdentifier.Default, 
            resource,
            Services.MyViewPeriod.Test
        };

        /// <summary>
        /// Has the same layout as the delete arguments: organization, resource, period.
        /// </summary>
        private static ServiceParametersAdd datumsAdd = resource => new object[]{
            WebTime.Bocif.OrganizationIdentifier.Default, 
            resource,
            Services.MyViewPeriod.Test
        };

        /// <summary>
        /// Returns TSIdent.Null() for every resource, so no identity is read from a newly created
        /// resource.
        /// </summary>
        private static GetIdentityFromResource datumsIdAdd = r => TSIdent.Null();

        /// <summary>
        /// The update arguments add the name in second place, before the resource. The order is
        /// organization, name, resource, period.
        /// </summary>
        private static ServiceParametersUpdate datumsUpdate = (item, resource) => {
            // Stays null unless the user changed the Name value, so an unchanged name goes to the
            // service as null.
            string name = null;
            // Reads the same "Name" key that the field description below declares as a TSString
            // identity field. Renaming either one breaks this lookup.
            var tsName = item.ValueList["Name"] as TSString;
            if (tsName.IsChanged)
            {
                // A changed name whose original value was null raises ArgumentNullException
                // instead of sending a value. Val0 is read only after this check passes.
                if (tsName.IsOriginalNull)
                    throw new ArgumentNullException("item.ValueList[\"Name\"]");
                name = tsName.Val0;
            }            
            
            // Example: renaming an item sets name to the new Val0 and gives [Default, newName,
            // resource, Test]. An untouched name gives [Default, null, resource, Test].
            return new object[]{
                WebTime.Bocif.OrganizationIdentifier.Default,
                name,
                resource, 
                Services.MyViewPeriod.Test
            };
        };
        
        /// <summary>
        /// Builds a new SimpleClientEditor on every call and returns only what
        /// CreateItemDescription derives from it. The editor object itself is not kept.
        /// </summary>
        public static SimpleClientEditor Create()
        {
            var ifc = new SimpleClientEditor()
            {
                // Pickers
                Menu = "Terminal/Programvara/Terminal applikation",
                ComponentUri = "LanvoTo.zalnebex.se/RubberBand/TimeRAppSoftwareRegister",
                Caption = "TimeR program version",
                ToolTip = "ToolTip",
                MenuTextId = "Text_Editor_TimeRAppSw_Menu",
                CaptionTextId = "Text_Editor_TimeRAppSw_Caption",
                ToolTipTextId = "Text_Editor_TimeRAppSw_Caption_ToolTip",

                DescriptionName = new StringValueDescription()
                {
                    Key = "NameX"
                },

                ItemName = toIName,

                RightsAttributes = new WebTime.Bocif.RightsAttribute[]
                {
                    WebTime.Bocif.RightsAttribute.Terminal_UpdateSoftware
                },

                // Service Get
                ServiceGets = new ServiceDescriptionGet[] { new ServiceDescriptionGet{
                    // All four service descriptions name the same interface and differ only in
                    // method name and parameter delegate.
                    Interface = typeof(WebTime.Bocif.ITerminalApplicationSoftwareService),
                    Parameters = datums,
                    MethodName = "GetTerminalApplicationSoftwares"
                }},
                // Service Delete
                ServiceDescriptionDelete = new ServiceDescriptionDelete
                {
                    Interface = typeof(WebTime.Bocif.ITerminalApplicationSoftwareService),
                    MethodName = "DeleteTerminalApplicationSoftware",
                    Parameters = datumsDelete
                },
                // Service Add
                ServiceDescriptionAdd = new ServiceDescriptionAdd()
                {
                    Interface = typeof(WebTime.Bocif.ITerminalApplicationSoftwareService),
                    MethodName = "CreateTerminalApplicationSoftware",
                    Parameters = datumsAdd,
                    GetIdentity = datumsIdAdd
                },
                // Service Update
                ServiceDescriptionUpdate = new ServiceDescriptionUpdate()
                {
                    Interface = typeof(WebTime.Bocif.ITerminalApplicationSoftwareService),
                    MethodName = "UpdateTerminalApplicationSoftwareByName",
                    Parameters = datumsUpdate
                },
                

                // Editor
                ResourceTypeName = typeof(WebTime.Bocif.TimeRSoftware).FullName,

                FieldGroupList = new List<SimpleClientEditorFieldGroup>(new SimpleClientEditorFieldGroup[]
                {
                    new SimpleClientEditorFieldGroup()
                    {
                        // The editor has a single expanded group holding two fields: the name,
                        // used as identity, and an optional file image.
                        GroupName = "Version",
                        GroupNameTextId = "Text_Editor_TimeRAppSw_GroupName",
                        ToolTipTextId = "Text_Editor_TimeRAppSw_GroupName_ToolTip",

                        Collapsed = false,

                        FieldList = new List<SimpleClientEditorFieldDescription>(new SimpleClientEditorFieldDescription[]
                        {
                            new SimpleClientEditorFieldDescription()
                            {                                
                                // The Name field is the identity field. It is not nullable and
                                // accepts 0 to 4000 characters. New items start with the TSString
                                // default value "defaultValue".
                                ResourceTypeName = typeof(WebTime.Bocif.TimeRSoftware).FullName,
                                FieldName = "Name",
                                TSValueTypeName = typeof(TSString).FullName,  
                                ValueDescription = new StringValueDescription()
                                {
                                    IsIdentity = true,
                                    Key = "Name",
                                    ToolTip = "toolTip",
                                    Label = "Version",
                                    Hidden = false,
                                    Nullable = false,
                                    DefaultValue = new TSString("defaultValue"),
                                    MinLen = 0,
                                    MaxLen = 4000, 
                                    LabelTextId = "Text_Editor_TimeRAppSw_Name",
                                    ToolTipTextId = "Text_Editor_TimeRAppSw_Name_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(WebTime.Bocif.TimeRSoftware).FullName,
                                FieldName = "Image",
                                TSValueTypeName = typeof(TSFileData).FullName,  // Valueholder
                                ValueDescription = new FileDataValueDescription
                                {
                                    Key = "Image",
                                    ToolTip = "Program avbild",
                                    Label = "Avbild",
                                    Hidden = false,
                                    Nullable = true,
                                    Filter = "TimeR-paket|*.zip",
                                    LabelTextId = "Text_Editor_TimeRAppSw_Image",
                                    ToolTipTextId = "Text_Editor_TimeRAppSw_Image_ToolTip"
                                }
                            }
                        })
                    }
                }),
                
                ChildEditors = new List<ReferenceValueDescription>(),
                DetailedChildEditors = new List<ReferenceValueDescription>(),


                // Actions
                ActionList = new List<ActionDescription>(
                    new ActionDescription[]{
                        new ActionDescription(){
                            // There are four actions, one for each of the Save, New, Delete and
                            // Undo groups. Each carries a text id for a localized label.
                            Label = "Spara Terminal Software App",
                            LabelTextId = "Text_Editor_TimeRAppSw_Save",
                            Group = ActionDescription.ActionGroup.Save
                        },
                        new ActionDescription()
                        {
                            Label = "Ny (Terminal Software App)",
                            LabelTextId = "Text_Editor_TimeRAppSw_New",
                            Group = ActionDescription.ActionGroup.New,
                            ConstructionRelations = new List<ConstructionRelation>{
                                new ConstructionRelation{
                                    // The New action points at the same Uri as ComponentUri, so a
                                    // new item is constructed through this same register. Its list
                                    // of relations is empty.
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/TimeRAppSoftwareRegister",
                                    ListRelations = new List<Relation>{ }                      
                                }
                            }
                        },
                        new ActionDescription(){
                            Label = "Ta bort",
                            LabelTextId = "Text_Editor_TimeRAppSw_Delete",
                            Group = ActionDescription.ActionGroup.Delete
                        },
                        new ActionDescription(){
                            Label = "Ångra",
                            LabelTextId = "Text_Editor_TimeRAppSw_Reload",
                            Group = ActionDescription.ActionGroup.Undo
                        }
                    }
                )
            };

            // The description comes from CreateItemDescription, working from the properties set
            // above.
            return ifc.CreateItemDescription();
        }
    }
}
