/*
 * Builds the editor description for registration reason groups of one function kind, and filters
 * service results down to that kind. Create fills a SimpleClientEditor with menu data, rights,
 * service bindings on IRegistrationReasonService, defaults for new groups, five field
 * descriptions, a child editor for the reasons and four actions, then returns what
 * CreateItemDescription makes of it. The Get binding fetches every group and runs the array
 * through Iterator, which keeps only groups whose Function is set and equals the function given to
 * Create. The three URI fields are read both for the editor's ComponentUri and for the target of
 * its "new group" action.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Shared.Items;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
    /// <summary>
    /// Holds only static members; Create is called with a function value and an already built
    /// reason editor, which becomes the child editor for each group's reasons.
    /// </summary>
    public class EditorRegistrationReasonGroup
    {
        /// <summary>
        /// Filters the GetReasonGroups result for one function. Because this is an iterator, the
        /// cast and the loop run only when the caller starts enumerating, not when Iterator is
        /// called.
        /// </summary>
        public static IEnumerable<object> Iterator(RegistrationReasonGroupFunction groupFunction, object result)
        {
            // The result must be a RegistrationReasonGroup array; any other type throws
            // InvalidCastException at the start of enumeration, and a null result fails in the
            // foreach.
            RegistrationReasonGroup[] list = (RegistrationReasonGroup[])result;
            foreach(RegistrationReasonGroup v in list)
            {
                // FunctionSpecified is checked first, so a group whose Function was never marked
                // as set is never yielded, whatever value its Function field holds.
                if (v.FunctionSpecified && v.Function == groupFunction)
                {
                    // Matching groups are yielded in the order the service returned them.
                    yield return v;
                }
            }
        }

        /// <summary>
        /// The reason editor must be complete before this call, since its ComponentUri is read for
        /// the detailed child editor. groupFunction is captured by the GetIterator and
        /// NewDefaultValues lambdas, so each returned editor keeps filtering and stamping with its
        /// own function.
        /// </summary>
        public static SimpleClientEditor Create(SimpleClientEditor eidtorRegistrationReason, RegistrationReasonGroupFunction groupFunction)
        {
            // Any function other than Registration or SchedulePlanning (full-day absence) takes the third branch of
            // each conditional below, so it gets the schedule-substitution menu and URI.
            SimpleClientEditor simpleEditor = new SimpleClientEditor()
            {
                Menu = groupFunction == RegistrationReasonGroupFunction.Registration ? "Redovisning/Registreringskoder/Registrering" : groupFunction == RegistrationReasonGroupFunction.SchedulePlanning ? "Redovisning/Registreringskoder/Dagfrånvaro" : "Redovisning/Registreringskoder/Schemabyte",
                ComponentUri = groupFunction == RegistrationReasonGroupFunction.Registration ? componentUriRegistration: groupFunction == RegistrationReasonGroupFunction.SchedulePlanning ? componentUriSchedulePlanning : componentUriScheduleSubstitution,
                MenuTextId = groupFunction == RegistrationReasonGroupFunction.Registration ? "Text_Editor_RegistrationReasonGroup_Menu_Registration" : groupFunction == RegistrationReasonGroupFunction.SchedulePlanning ? "Text_Editor_RegistrationReasonGroup_Menu_FullDayAbsence" : "Text_Editor_RegistrationReasonGroup_Menu_SchedulePlanning",
                Caption = "Registreringskoder",
                ToolTip = "ToolTip",
                CaptionTextId = "Text_Editor_RegistrationReasonGroup_Caption",
                ToolTipTextId = "Text_Editor_RegistrationReasonGroup_Caption_ToolTip",
                DescriptionName = new StringValueDescription { Key = "Name" },

                RightsAttributes = new LanvoTo.WebTime.Bocif.RightsAttribute[] 
                    {            
                        LanvoTo.WebTime.Bocif.RightsAttribute.RegistrationReason_Create, 
                        LanvoTo.WebTime.Bocif.RightsAttribute.RegistrationReason_Update,
                        LanvoTo.WebTime.Bocif.RightsAttribute.RegistrationReason_Read
                    },

                ItemName = null,
            
                GetIdentity = (Item i) => i.ValueList["Id"],

                ServiceGets = new ServiceDescriptionGet[] 
                { 
                    new ServiceDescriptionGet 
                    { 
                        // The Get binding names a service interface and a method by string, and
                        // the editor framework uses both to make the call.
                        Interface = typeof(IRegistrationReasonService),
                        Parameters= (object resourcePredicate) =>
                        {
                            // The resource predicate is ignored and null is passed, so the service
                            // returns groups of every function; the narrowing to one function
                            // happens only in Iterator.
                            return new object[] {OrganizationIdentifier.Default, null};
                        },
                        MethodName = "GetReasonGroups",
                        GetIterator = (object result) => { return EditorRegistrationReasonGroup.Iterator(groupFunction, result); }
                    }
                },

                ServiceDescriptionDelete = new ServiceDescriptionDelete
                {
                    Interface = typeof(IRegistrationReasonService),
                    MethodName = "DeleteReasonGroup",
                    Parameters = (object resource) => 
                        { 
                            // Delete and Add pass the same three arguments in the same order: the
                            // default organization, the resource and ViewPeriod.Always.
                            return new object[] { OrganizationIdentifier.Default, resource, ViewPeriod.Always }; 
                        }
                },
                ServiceDescriptionAdd = new ServiceDescriptionAdd
                {
                    Interface = typeof(IRegistrationReasonService),
                    MethodName = "CreateReasonGroup",
                    Parameters = (object resource) => 
                        { 
                            // Creation sends the group built by NewDefaultValues and then edited,
                            // so its Function is already set to this editor's function.
                            return new object[] { OrganizationIdentifier.Default, resource, ViewPeriod.Always }; 
                        }
                },
                ServiceDescriptionUpdate = new ServiceDescriptionUpdate
                {
                    Interface = typeof(IRegistrationReasonService),
                    MethodName = "UpdateReasonGroupByName",
                    Parameters = (Item item, object resource) => 
                        { 
                            // Update locates the group by name, so the Name entry of the item's
                            // value list is read here and must be a TSString.
                            TSString tsName = item.ValueList["Name"] as TSString;
                            // If the name was edited, tsName.Val0 is sent as the lookup key
                            // instead of the edited CurrentVal; the new name still travels inside
                            // the resource. Unedited, CurrentVal is sent.
                            string name = tsName.IsChanged ? tsName.Val0 : tsName.CurrentVal;

                            // Unlike Add and Delete, the name is inserted as the second argument,
                            // ahead of the resource.
                            return new object[] { OrganizationIdentifier.Default, name, resource, ViewPeriod.Always }; 
                        }
                },
                NewDefaultValues = (object o) =>
                {
                    // The framework hands in a fresh object that must be a
                    // RegistrationReasonGroup; the `as` cast yields null otherwise, and the next
                    // assignment would throw.
                    RegistrationReasonGroup rrg = o as RegistrationReasonGroup;
                    // Stamping the editor's function is what lets a newly created group pass the
                    // Iterator filter and show up in this same editor after reload.
                    rrg.Function = groupFunction;
                    // Without this flag Iterator would skip the group even though Function is
                    // assigned.
                    rrg.FunctionSpecified = true;
                    // Name and Text start as placeholder prompts the user is meant to overwrite.
                    rrg.Name = "<Ange gruppnamn>";
                    rrg.Text = "<Ange text som visas på terminalen.>";
                    // The same object is returned after being filled in place.
                    return rrg;
                },
                ResourceTypeName = "LanvoTo.WebTime.Bocif.RegistrationReasonGroup",
            
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    new SimpleClientEditorFieldGroup
                    {
                        // One field group holding five fields: Id as the hidden identity, Function
                        // as a read-only enum, Name and Text as strings up to 4000 characters, and
                        // Reason as the child list. Function is read-only because NewDefaultValues
                        // sets it, so a group cannot be moved into another function's editor from
                        // here.
                        GroupName = "Registreringkodsgrupper",
                        ToolTip = "ToolTip",
                        GroupNameTextId = "Text_Editor_RegistrationReasonGroup_GroupName",
                        ToolTipTextId = "Text_Editor_RegistrationReasonGroup_GroupName_ToolTip",
                        FieldList = new List<SimpleClientEditorFieldDescription>
                        {
                            new SimpleClientEditorFieldDescription 
                            {
                                // Id is hidden and marked IsIdentity; it is the same value list
                                // key that GetIdentity reads to tell items apart.
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.RegistrationReasonGroup",
                                FieldName = "Id",
                                TSValueTypeName = "M3.Shared.Items.TSIdent",
                                ValueDescription = new IdentValueDescription
                                    {   Key = "Not used", 
                                        Hidden = true,
                                        Label = "Hidden", 
                                        ToolTip = "Hidden",
                                        IsIdentity = true
                                    }
                            },
                            new SimpleClientEditorFieldDescription 
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.RegistrationReasonGroup",
                                FieldName = "Function",
                                FieldName_IsSpecified = "FunctionSpecified",
                                TSValueTypeName = "M3.Shared.Items.TSEnum",
                                IsReadonly = true,
                                ValueDescription = new EnumValueDescription
                                    {   Key = "Not used", 
                                        Label = "Registreringsmodell",
                                        ToolTip = "Registreringsmodell: Ange 'Registration' för att vanlig kom/gå stämpling inklusive 'frånvaro-idag' registrering." +
                                                   "Ange 'SchedulePlanning' för att lägga till koder för planerad frånvar." +
                                                   "Ange 'ScheduleSubstitution' för att lägga till koder för schema-byten.",
                                        Hidden = false,
                                        Nullable = false,
                                        Values = new List<string>( LanvoTo.Items.Rubberband.LocalizedEnum.GetNames(typeof(RegistrationReasonGroupFunction)) ),
                                        ValueIdentifiers = new List<string>( LanvoTo.Items.Rubberband.LocalizedEnum.GetIdentifiers(typeof(RegistrationReasonGroupFunction))),
                                        LabelTextId = "Text_Editor_RegistrationReasonGroup_Function",
                                        ToolTipTextId = "Text_Editor_RegistrationReasonGroup_Function_ToolTip"
                                    }
                            },
                            new SimpleClientEditorFieldDescription 
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.RegistrationReasonGroup",
                                FieldName = "Name",
                                TSValueTypeName = "M3.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription
                                    {   Key = "Not used",
                                        Label = "Namn", 
                                        ToolTip = "Ange registreringkodsgruppens namn.",
                                        DefaultValue = new TSString(""),
                                        MaxLen = 4000,      
                                        MinLen = 0,
                                        LabelTextId = "Text_Editor_RegistrationReasonGroup_Name",
                                        ToolTipTextId = "Text_Editor_RegistrationReasonGroup_Name_ToolTip"
                                    },
                             
                            },
                            new SimpleClientEditorFieldDescription 
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.RegistrationReasonGroup",
                                FieldName = "Text",
                                TSValueTypeName = "M3.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription
                                    {   Key = "Not used",
                                        Label = "Text", 
                                        ToolTip = "Ange ledtexten för registreringskodsgruppen.",
                                        DefaultValue = new TSString(""),
                                        MaxLen = 4000,      
                                        MinLen = 0,
                                        LabelTextId = "Text_Editor_RegistrationReasonGroup_Text",
                                        ToolTipTextId = "Text_Editor_RegistrationReasonGroup_Text_ToolTip"
                                    }                       
                            },
                            new SimpleClientEditorFieldDescription 
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.RegistrationReasonGroup",
                                FieldName = "Reason",
                                TSValueTypeName = "M3.Shared.Items.TSItemList",
                                KeyValueList = "Reason",
                                GetChildValues = (object r)=> 
                                                 {   
                                                     // Copies the group's reasons into a fresh list so
                                                     // the child editor gets its own list.
                                                     List<object> l = new List<object>();
                                                     // A group with no reasons yields an empty list
                                                     // rather than null, so the child editor always
                                                     // receives a list.
                                                     if (((RegistrationReasonGroup)r).Reason != null)
                                                         foreach (object o in ((RegistrationReasonGroup)r).Reason)
                                                             l.Add(o);  
                                                     // The returned list holds the reason objects in
                                                     // their original order.
                                                     return l;
                                                 },
                                ChildEditor = eidtorRegistrationReason,
                                ValueDescription = new ReferenceValueDescription
                                    {   Hidden = true,
                                        Predicate = new PredicateCollection(),
                                    } 
                            }

                        }
                    }
                },
                ChildEditors = new List<ReferenceValueDescription>(),
                DetailedChildEditors = new List<ReferenceValueDescription>
                {
                    new ReferenceValueDescription
                    {
                        // The detailed child editor opens the reason editor passed to Create,
                        // linked through the "Reason" value list as a one-to-many relation.
                        Uri = eidtorRegistrationReason.ComponentUri,
                        Key = "----????Id",
                        KeyValueList = "Reason",
                        One2Many = true,
                        Predicate = new PredicateCollection(new Relation("?Id?", "???id???"))
                    }
                },
                ActionList = new List<ActionDescription>
                {
                    new ActionDescription { Label = "Spara", LabelTextId = "Text_Editor_RegistrationReasonGroup_Save", Group = ActionDescription.ActionGroup.Execute},
                    new ActionDescription 
                        { 
                            Label = "Ny registreringkodsgrupp", 
                            LabelTextId = "Text_Editor_RegistrationReasonGroup_New",
                            Group = ActionDescription.ActionGroup.Add,                            
                            ConstructionRelations = new List<ConstructionRelation> 
                            { new ConstructionRelation 
                                { 
                                    // The "new group" action targets the same three-way URI choice
                                    // as ComponentUri, so a group created here opens in the editor
                                    // for the same function; the empty ListRelations carries no
                                    // values over from the current item.
                                    Uri = groupFunction == RegistrationReasonGroupFunction.Registration ? componentUriRegistration : groupFunction == RegistrationReasonGroupFunction.SchedulePlanning ? componentUriSchedulePlanning : componentUriScheduleSubstitution, 
                                    ListRelations = new List<Relation>() 
                                } 
                            } 
                        },
                    new ActionDescription { Label = "Ta bort", LabelTextId = "Text_Editor_RegistrationReasonGroup_Delete", Group = ActionDescription.ActionGroup.Delete},
                    new ActionDescription { Label = "Ångra", LabelTextId = "Text_Editor_RegistrationReasonGroup_Reload", Group = ActionDescription.ActionGroup.Reload},
                }

            };
            // Callers receive the object that CreateItemDescription returns, not simpleEditor
            // itself.
            SimpleClientEditor d = simpleEditor.CreateItemDescription();
            return d;
        }

        /// <summary>
        /// One component URI per function; Create picks among them for both ComponentUri and the
        /// construction relation, and anything other than Registration or SchedulePlanning falls
        /// through to the substitution URI.
        /// </summary>
        public static readonly string componentUriRegistration = "components.example/RubberBand/RegistrationReasonGroup/Registration";
        /// <summary>
        /// Used when the function is SchedulePlanning, the full-day absence case in the menu text
        /// id.
        /// </summary>
        public static readonly string componentUriSchedulePlanning = "components.example/RubberBand/RegistrationReasonGroup/SchedulePlanning";
        /// <summary>
        /// Fallback URI for every function other than Registration and SchedulePlanning.
        /// </summary>
        public static readonly string componentUriScheduleSubstitution = "components.example/RubberBand/RegistrationReasonGroup/ScheduleSubstitution";
    }
}
