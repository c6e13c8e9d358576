/*
 * Builds the editor description for TimeR time zones, which are not fetched one by one but read
 * out of the organization's settings object. The single get call fetches Settings, and Iterator
 * turns that one result into a sequence of TimeRTimeZone records for the editor. Create, delete
 * and update go through a separate ITimeZone interface in Online mode, and the update is keyed by
 * the record's Name. A new record gets a default name and time zone rule from NewDefaultValues.
 * Everything is set on a SimpleClientEditor and turned into the final description by the last call
 * in Create.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Component.Organization.Items.Services;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Localization;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
    /// <summary>
    /// Has no state. Iterator and Create are both static, and Create passes Iterator by method
    /// group into the get description.
    /// </summary>
    public class EditorTimeZone
    {
        /// <summary>
        /// Gets the raw result of the GetSettings call and yields each entry of
        /// TimeRTerminalSettings.TimeRTimeZones in list order. Because it is an iterator, the cast
        /// and the property reads happen only on the first MoveNext, not when Iterator is called.
        /// </summary>
        public static IEnumerable<object> Iterator(object result)
        {
            // The cast to Settings throws InvalidCastException on enumeration if result is some
            // other type. The explicit TimeRTimeZone loop variable also casts each list element.
            foreach (TimeRTimeZone timeZone in ((Settings) (result)).TimeRTerminalSettings.TimeRTimeZones)
            {
                // Yields the same instances held by the settings object, so changes the editor
                // makes to them are made on that object.
                yield return timeZone;
            }
        }



        /// <summary>
        /// Takes no arguments: the menu path and component URI are fixed here, unlike editors whose
        /// Create receives them.
        /// </summary>
        public static SimpleClientEditor Create()
        {
            SimpleClientEditor item = new SimpleClientEditor();

            // Menu and ComponentUri are fixed strings. The New action below points at the same
            // component URI.
            item.Menu = "Terminal/TimeR tidzon";
            item.ComponentUri = "LanvoTo.zalnebex.se/RubberBand/TimeRTimeZone";
            item.Caption = "TimeR Tidzon";
            item.ToolTip = "ToolTip";

            item.MenuTextId = "Text_Editor_TimeZone_Menu";
            item.CaptionTextId = "Text_Editor_TimeZone_Caption";
            item.ToolTipTextId = "Text_Editor_TimeZone_Caption_ToolTip";


            // Set the identity of the object
            item.DescriptionName = new StringValueDescription()
            {
                Key = "NameX"
            };

            // Casts the record to TimeRTimeZone and wraps its Name; any other record type throws
            // InvalidCastException.
            item.ItemName = (r => new TSString(((TimeRTimeZone) r).Name));

            // The editor lists one right, Terminal_UpdateTimeZone.
            item.RightsAttributes = new RightsAttribute[] { RightsAttribute.Terminal_UpdateTimeZone };

            // The identity of an edited item is its Name value, the same field marked IsIdentity
            // below and read by the update lambda.
            item.GetIdentity = delegate(Item a)
            {
                return a.ValueList["Name"];
            };

            // One get call: GetSettings receives the organization and view period and ignores
            // resourcePredicate. GetIterator then splits the returned Settings into individual
            // time zones.
            item.ServiceGets = new[]
                               {
                                   new ServiceDescriptionGet
                                       {
                                           // The get uses ISettingsService, while delete, add and
                                           // update use ITimeZone. Method names are plain strings,
                                           // so a rename on either interface has to be repeated
                                           // here.
                                           Interface = typeof(ISettingsService), 

                                           Parameters = resourcePredicate => new object[]
                                                                                 {
                                                                                     OrganizationIdentifier.Default, 
                                                                                     MyViewPeriod.Test
                                                                                 },
					   MethodName = "GetSettings",

                                           GetIterator = Iterator
                                       }
                               };

            // Delete, add and update set Mode to OperationMode.Online; the get description leaves
            // Mode unset.
            item.ServiceDescriptionDelete = new ServiceDescriptionDelete()
            {
                Mode = OperationMode.Online, 
                Interface = typeof(ITimeZone), 
                MethodName = "DeleteTimeZone",

                Parameters = resource => new object[]
                                             {
                                                 OrganizationIdentifier.Default, 
                                                 resource, 
                                                 MyViewPeriod.Test
                                             }
            };

            // Add sends the organization, the new resource and the view period, the same shape as
            // delete. No GetIdentity is set on it.
            item.ServiceDescriptionAdd = new ServiceDescriptionAdd()
            {
                Mode = OperationMode.Online, 
                Interface = typeof(ITimeZone), 
                MethodName = "CreateTimeZone",

                Parameters = resource => new object[]
                                             {
                                                 OrganizationIdentifier.Default,
                                                 resource, 
                                                 MyViewPeriod.Test
                                             }
            };

            // Update gets the edited item and the resource and sends four arguments, with the name
            // between the organization and the resource.
            item.ServiceDescriptionUpdate = new ServiceDescriptionUpdate()
            {
                Mode = OperationMode.Online, 
                Interface = typeof(ITimeZone), 
                MethodName = "UpdateTimeZoneByName",

                Parameters = (itemm, resource) => 
                        {
                            // Stays null when Name is unchanged, so an untouched name is sent as
                            // null.
                            string name = null;
                            // Reads the Name entry of the item's ValueList, declared below with
                            // TSString as its value type.
                            TSString val = itemm.ValueList["Name"] as TSString;

                            // Example: renaming a zone from "Sverige" makes IsChanged true, so
                            // Val0 is sent as the name. Editing only the TimeZone field sends
                            // null.
                            if (val.IsChanged)
                            {
                                // A changed name with no original value throws here, so no update
                                // arguments are produced for it.
                                if (val.IsOriginalNull)
                                    throw new ArgumentNullException("item.ValueList[\"Name\"]");

                                // The name argument is taken from Val0 of the TSString.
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


            // This type name string is repeated on both field descriptions below and kept
            // identical.
            item.ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTimeZone";

            // Fills a new record before it is shown. The resource is cast with as, changed in
            // place and returned as the same object.
            item.NewDefaultValues = resource =>
                                    {
                                        TimeRTimeZone r = resource as TimeRTimeZone;

                                        // Every new zone starts with the name Sverige, so creating
                                        // a second one without renaming it gives two records with
                                        // the same identity name.
                                        r.Name = "Sverige";
                                        // The default rule is a POSIX TZ string: standard time CET
                                        // at one hour ahead of UTC (POSIX writes the offset with
                                        // the opposite sign), summer time CEST, starting on the
                                        // last Sunday of March at 02:00 and ending on the last
                                        // Sunday of October at 03:00.
                                        r.TimeZone = "CET-1CEST,M3.5.0/2,M10.5.0/3";

                                        // Returns the same instance it was given.
                                        return r;
                                    };
            

            // Holds one group that starts expanded, with two non-nullable string fields: Name and
            // TimeZone.
            item.FieldGroupList = new List<SimpleClientEditorFieldGroup>(new[] 
                                                                 {
                                                                     new SimpleClientEditorFieldGroup
                                                                     {
                                                                         // GroupName and ToolTip are literal text; the two
                                                                         // TextId properties are their localization ids.
                                                                         GroupName = "Tidzon",
                                                                         ToolTip = "toolTip",
                                                                         GroupNameTextId = "Text_Editor_TimeZone_GroupName",
                                                                         ToolTipTextId = "Text_Editor_TimeZone_GroupName_ToolTip",
                                                                         Collapsed = false, 
                                                                         FieldList =  new List<SimpleClientEditorFieldDescription>(new[]
                                                                                    { 
                                                                                         new SimpleClientEditorFieldDescription()
                                                                                        {
                                                                                            // Name is the identity field, and its Key matches
                                                                                            // the ValueList key used by GetIdentity and the
                                                                                            // update lambda.
                                                                                            ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTimeZone",
                                                                                            FieldName = "Name",

                                                                                            TSValueTypeName = typeof(TSString).FullName,
                                                                                            ValueDescription = new StringValueDescription()
                                                                                                                {
                                                                                                                    IsIdentity = true,
                                                                                                                    Key = "Name",
                                                                                                                    ToolTip = "Ange namnet på tidzonen.", 
                                                                                                                    Label = "Namn", 
                                                                                                                    Hidden = false,
                                                                                                                    Nullable = false,
                                                                                                                    DefaultValue = new TSString("defaultValue"),
                                                                                                                    MinLen = 0,
                                                                                                                    MaxLen = 4000,

                                                                                                                    LabelTextId = "Text_Editor_TimeZone_Name",
                                                                                                                    ToolTipTextId = "Text_Editor_TimeZone_Name_ToolTip"
                                                                                                                }
                                                                                        },
                                                                                        
                                                                                        new SimpleClientEditorFieldDescription()
                                                                                        {
                                                                                            ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTimeZone",
                                                                                            FieldName = "TimeZone",

                                                                                            TSValueTypeName = typeof(TSString).FullName,
                                                                                            ValueDescription = new StringValueDescription()
                                                                                                                {
                                                                                                                    Key = "Not used",
                                                                                                                    ToolTip = "Ange tidzonen.", 
                                                                                                                    Label = "Tidzon", 
                                                                                                                    Hidden = false,
                                                                                                                    Nullable = false,
                                                                                                                    DefaultValue = new TSString("defaultValue"),
                                                                                                                    MinLen = 0,
                                                                                                                    MaxLen = 4000,

                                                                                                                    LabelTextId = "Text_Editor_TimeZone_TimeZone",
                                                                                                                    ToolTipTextId = "Text_Editor_TimeZone_TimeZone_ToolTip"
                                                                                                                }
                                                                                        },
                                                                                        

                                                                                        
                                                                                 })
                                                                                
                                                                     }
                                                                 });

            // Both child editor lists are empty, so this editor references no related editors.
            item.ChildEditors = new List<ReferenceValueDescription>();
            item.DetailedChildEditors = new List<ReferenceValueDescription>();

            // Four actions, one for each ActionGroup: save, new, delete and undo.
            item.ActionList = new List<ActionDescription>(new[]
                                 {
                                     new ActionDescription
                                         {
                                             // Each action has a literal Label and a LabelTextId
                                             // localization id.
                                             Label = "Spara", 
                                             LabelTextId = "Text_Editor_TimeZone_Save", 
                                             Group = ActionDescription.ActionGroup.NonDestructive
                                         }, 

                                     new ActionDescription
                                         {
                                             Label = "Ny", 
                                             LabelTextId = "Text_Editor_TimeZone_New", 
                                             Group = ActionDescription.ActionGroup.Constructor,

					    ConstructionRelations = new List<ConstructionRelation>(new[]
                                                                                                        {
                                                                                                            new ConstructionRelation
                                                                                                                {
                                                                                                                    // The New action points at this editor's own
                                                                                                                    // component URI and carries an empty ListRelations
                                                                                                                    // list.
                                                                                                                    Uri = "LanvoTo.zalnebex.se/RubberBand/TimeRTimeZone", 
                                                                                                                    ListRelations = new List<Relation>()
                                                                                                                }
                                                                                                        }),
                                         }, 

                                     new ActionDescription
                                         {
                                             Label = "Ta bort", 
                                             LabelTextId = "Text_Editor_TimeZone_Delete", 
                                             Group = ActionDescription.ActionGroup.Destructive
                                         }, 

                                     new ActionDescription
                                         {
                                             Label = "Ångra", 
                                             LabelTextId = "Text_Editor_TimeZone_Reload", 
                                             Group = ActionDescription.ActionGroup.UndoRedo
                                         }
                                 });

            // Has to stay last, since CreateItemDescription can only see the properties set above
            // it, including NewDefaultValues and GetIdentity.
            return item.CreateItemDescription();
        }
    }
}
