/*
 * Builds the editor description for TimeRSoftware records, which is a set of settings rather than
 * code that runs here. It holds the captions and their localization ids, the access right, the
 * service calls for listing, creating, updating and deleting, one field group and four actions.
 * Each service call is given as an interface type, a method name string and a lambda that builds
 * the argument array later from the edited data. Every argument array starts with
 * OrganizationIdentifier.Default and ends with MyViewPeriod.Test. Create fills a
 * SimpleClientEditor step by step and returns what CreateItemDescription makes of it, so every
 * setting has to be made before that last call.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Component.Organization.Items.Services;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Localization;
using PRITANEX.License;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
    /// <summary>
    /// Has no fields or state; each Create call starts from a new SimpleClientEditor, so two calls
    /// share no settings.
    /// </summary>
    public class EditorTimeROsSw
    {
        /// <summary>
        /// Both arguments come from the caller. menu is copied into the editor and also decides
        /// whether the Image field gets a real description: a null or empty menu leaves a null
        /// entry in its place.
        /// </summary>
        public static SimpleClientEditor Create(string menu, string componentUri)
        {
            SimpleClientEditor item = new SimpleClientEditor();

            item.Menu = menu;
            item.ComponentUri = componentUri;
            // Caption and ToolTip are literal text. The *TextId properties set just below are the
            // localization ids for the menu, caption and tooltip.
            item.Caption = "TimeR OS version";
            item.ToolTip = "ToolTip";

            item.MenuTextId = "Text_Editor_TimeROsSw_Menu";
            item.CaptionTextId = "Text_Editor_TimeROsSw_Caption";
            item.ToolTipTextId = "Text_Editor_TimeROsSw_Caption_ToolTip";


            // Set the identity of the object
            item.DescriptionName = new StringValueDescription()
            {
                Key = "Name"
            };

            // Casts the record to TimeRSoftware and wraps its Name in a TSString, so any other
            // resource type passed in throws InvalidCastException.
            item.ItemName = (r => new TSString(((TimeRSoftware)r).Name));

            // The editor lists one right, Terminal_UpdateSoftware.
            item.RightsAttributes = new RightsAttribute[] {RightsAttribute.Terminal_UpdateSoftware};

            // Only one get call is described. Its lambda ignores resourcePredicate, so the same
            // two arguments, organization and view period, are sent every time.
            item.ServiceGets = new[]
                               {
                                   new ServiceDescriptionGet
                                       {
                                           // The method names are plain strings paired with this
                                           // interface type. Renaming a method on
                                           // ITerminalOsSoftwareService is not caught at compile
                                           // time, so the strings here must be changed with it.
                                           Interface = typeof(ITerminalOsSoftwareService), 
                                           MethodName = "GetTerminalOsSoftwares",
                                           Parameters = resourcePredicate => new object[]
                                                                                 {
                                                                                     OrganizationIdentifier.Default, 
                                                                                     MyViewPeriod.Test
                                                                                 }
                                       }
                               };

            // Delete sends three arguments in this order: the organization, the resource object
            // itself and the view period.
            item.ServiceDescriptionDelete = new ServiceDescriptionDelete()
            {
                Interface = typeof(ITerminalOsSoftwareService), 
                MethodName = "DeleteTerminalOsSoftware",
                Parameters = resource => new object[]
                                             {
                                                 OrganizationIdentifier.Default, 
                                                 resource, 
                                                 MyViewPeriod.Test
                                             }
            };

            // Add sends the same three arguments as delete. Its GetIdentity ignores the record it
            // gets and always returns TSIdent.Null().
            item.ServiceDescriptionAdd = new ServiceDescriptionAdd()
            {
                Interface = typeof(ITerminalOsSoftwareService), 
                MethodName = "CreateTerminalOsSoftware",
                Parameters = resource => new object[]
                                             {
                                                 OrganizationIdentifier.Default, 
                                                 resource, 
                                                 MyViewPeriod.Test
                                             }, 
                                             GetIdentity = r => TSIdent.Null()
            };

            // The update is keyed by name. The lambda gets the edited item and the resource and
            // builds four arguments, with the name placed between the organization and the
            // resource.
            item.ServiceDescriptionUpdate = new ServiceDescriptionUpdate()
            {
                Interface = typeof(ITerminalOsSoftwareService), 
                MethodName = "UpdateTerminalOsSoftwareByName",

                Parameters = (itemm, resource) =>
                    {
                        // Stays null unless the Name value reports a change, so an unchanged name
                        // is sent as null.
                        string name = null;
                        // Reads the Name entry of the item's ValueList; the field group below
                        // declares that field with TSString as its value type.
                        TSString val = itemm.ValueList["Name"] as TSString;

                        // Example: a record whose Name was edited has IsChanged true, so Val0 is
                        // sent as the name. A record whose Name was not touched sends null.
                        if (val.IsChanged)
                        {
                            // A changed name with no original value throws before any argument
                            // array exists, so the update call is never built in that case.
                            if (val.IsOriginalNull)
                                throw new ArgumentNullException("item.ValueList[\"Name\"]");

                            // The name argument comes from Val0, not from any other member of the
                            // TSString.
                            name = val.Val0;
                        }

                        // Argument order is organization, name, resource, view period.
                        return new object[]
                                                   {
                                                       OrganizationIdentifier.Default,
                                                       name,
                                                        resource, 
                                                       MyViewPeriod.Test
                                                   };
                    }
            };

            // The same type name string is repeated in both field descriptions below, and all
            // three copies are kept identical.
            item.ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRSoftware";

            
            // Holds one group that starts expanded. With a non-empty menu it has the Name and
            // Image fields. Otherwise it has Name followed by null, because the conditional puts
            // null into the array instead of dropping the entry, so FieldList has two entries
            // either way.
            item.FieldGroupList = new List<SimpleClientEditorFieldGroup>(new[]
                                                                 {
                                                                     new SimpleClientEditorFieldGroup
                                                                     {
                                                                         // GroupName is literal text; GroupNameTextId and
                                                                         // ToolTipTextId are its localization ids.
                                                                         GroupName = "Mjukvaruversion",
                                                                         GroupNameTextId = "Text_Editor_TimeROsSw_GroupName",
                                                                         ToolTipTextId = "Text_Editor_TimeROsSw_GroupName_ToolTip",

                                                                         Collapsed = false, 
                                                                         FieldList =  new List<SimpleClientEditorFieldDescription>(new[] 
                                                                                    { 
                                                                                         new SimpleClientEditorFieldDescription
                                                                                        {
                                                                                            // Name is the identity field. Its Key matches the
                                                                                            // DescriptionName key and the ValueList key read in
                                                                                            // the update lambda, so a change to one of these
                                                                                            // strings must be made to all of them.
                                                                                            ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRSoftware",
                                                                                            FieldName = "Name",
                                                                                            TSValueTypeName = typeof(TSString).FullName,

                                                                                            ValueDescription = new StringValueDescription 
                                                                                                                   {
                                                                                                                       IsIdentity = true,   
                                                                                                                       Key = "Name",
                                                                                                                       Label = "Version", 
                                                                                                                       ToolTip = "toolTip",
                                                                                                                       DefaultValue = new TSString("defaultValue"),
                                                                                                                       MaxLen = 4000,
                                                                                                                       MinLen = 0,

                                                                                                                       LabelTextId = "Text_Editor_TimeROsSw_Name",
                                                                                                                       ToolTipTextId = "Text_Editor_TimeROsSw_Name_ToolTip"
                                                                                                                   }
                                                                                        },

                                                                                        // menu != null visible in view site else not
                                                                                        string.IsNullOrEmpty(menu) ? null : 
                                                                                        new SimpleClientEditorFieldDescription
                                                                                        {
                                                                                            ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRSoftware",
                                                                                            FieldName = "Image",
                                                                                            TSValueTypeName = typeof(TSFileData).FullName,
                                                                                            ValueDescription = new FileDataValueDescription
                                                                                            {
                                                                                                Key = "Image",
                                                                                                ToolTip = "Program avbild",
                                                                                                Label = "Avbild",
                                                                                                Filter = "TimeR-paket|*.zip",
                                                                                                LabelTextId = "Text_Editor_TimeROsSw_Image",
                                                                                                ToolTipTextId = "Text_Editor_TimeROsSw_Image_ToolTip"
                                                                                            }
                                                                                        }
                                                                                 })
                                                                                
                                                                     }
                                                                 });

            // Both child editor lists are empty, so this editor references no related editors.
            item.ChildEditors = new List<ReferenceValueDescription>();
            item.DetailedChildEditors = new List<ReferenceValueDescription>();

            // Four actions, one for each ActionGroup: save is NonDestructive, new is Constructor,
            // delete is Destructive and undo is UndoRedo.
            item.ActionList = new List<ActionDescription>(new[]
                                 {
                                     new ActionDescription
                                         {
                                             // Each action has a literal Label and a LabelTextId
                                             // localization id.
                                             Label = "Spara Terminal Software Os", 
                                             LabelTextId = "Text_Editor_TimeROsSw_Save", 
                                             Group = ActionDescription.ActionGroup.NonDestructive
                                         }, 

                                     new ActionDescription
                                         {
                                             Label = "Ny (Terminal Software Os)", 
                                             LabelTextId = "Text_Editor_TimeROsSw_New", 
                                             Group = ActionDescription.ActionGroup.Constructor,
                                             ConstructionRelations = new List<ConstructionRelation>(new[]
                                                                                                        {
                                                                                                            new ConstructionRelation
                                                                                                                {
                                                                                                                    // The New action always uses this fixed URI,
                                                                                                                    // whatever componentUri was passed to Create, and
                                                                                                                    // carries an empty ListRelations list.
                                                                                                                    Uri = "LanvoTo.zalnebex.se/RubberBand/TimeROsSoftwareRegister", 
                                                                                                                    ListRelations = new List<Relation>()
                                                                                                                }
                                                                                                        })
                                         }, 

                                     new ActionDescription
                                         {
                                             Label = "Ta bort", 
                                             LabelTextId = "Text_Editor_TimeROsSw_Delete", 
                                             Group = ActionDescription.ActionGroup.Destructive
                                         }, 

                                     new ActionDescription
                                         {
                                             Label = "Ångra", 
                                             LabelTextId = "Text_Editor_TimeROsSw_Reload", 
                                             Group = ActionDescription.ActionGroup.UndoRedo
                                         }
                                 });

            // Has to stay last, since CreateItemDescription can only see the properties set above
            // it.
            return item.CreateItemDescription();
        }
    }
}
