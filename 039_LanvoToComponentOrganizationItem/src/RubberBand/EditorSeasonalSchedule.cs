/*
 * Builds the description of an editor for shared seasonal schedules and holds the two filters it
 * uses when reading data. Create assembles one SimpleClientEditor object graph. It says how items
 * are read, added, updated and deleted through IPlannedScheduleService by method name. It also
 * sets which fields the page shows, which nested editors handle seasons and interval types, and
 * which actions the page offers. Schedules read back from GetPlannedSchedules go through
 * GetIterator or GetIteratorPredicate, which keep only shared seasonal schedules. The class holds
 * no state, but the season and interval-type editors must be built before Create is called, since
 * they are passed in.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Component.Organization.Items.Services;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Transformations;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
    /// <summary>
    /// Has no fields; all members are static, so the filters can be handed to service descriptions
    /// as plain method groups.
    /// </summary>
    public class EditorSeasonalSchedule
    {
        /// <summary>
        /// Filters a GetPlannedSchedules result down to shared seasonal schedules. Being an
        /// iterator, its body runs only when enumerated, so a bad cast of result shows up on the
        /// first MoveNext, not on the call.
        /// </summary>
        public static IEnumerable<Object> GetIterator(Object result)
        {
            // Result must be a PlannedSchedule array: any other type throws InvalidCastException,
            // and a null result throws NullReferenceException when the loop starts.
            foreach(var resource in (PlannedSchedule[])result)
            {
                // A null element fails the type test and is skipped. IsSharedSpecified is checked
                // before IsShared, so an IsShared value that was never set is not trusted even if
                // it reads true.
                if (resource is SeasonalSchedule && 
                    resource.IsSharedSpecified &&
                    resource.IsShared)
                {
                    // The type test above already passed, so this as-cast never yields null.
                    yield return resource as SeasonalSchedule;
                }
            }
        }

        /// <summary>
        /// Same filter as GetIterator, narrowed to schedules whose internal id equals that of the
        /// predicate object. Every matching element is yielded, so two entries with one internal id
        /// both come back.
        /// </summary>
        public static IEnumerable<Object> GetIteratorPredicate(Object resourcePredicate, Object result)
        {
            // An as-cast, so a predicate of any other type becomes null, and the loop then yields
            // nothing instead of throwing.
            var ps = resourcePredicate as PlannedSchedule;
            // The cast rules of GetIterator apply here too: a non-array result throws
            // InvalidCastException, a null one NullReferenceException.
            foreach (var resource in (PlannedSchedule[])result)
            {
                // The ps null check comes before ps.Id, so a missing predicate ends the test
                // through short-circuiting before any member is read. Ids are compared through
                // ToInternalId, not as Id objects.
                if (resource is SeasonalSchedule && 
                    resource.IsSharedSpecified &&
                    resource.IsShared &&
                    ps != null &&
                    (ps.Id.ToInternalId() == resource.Id.ToInternalId()))
                {
                    // Reached only after the type test passed, so the yielded value is never null.
                    yield return resource as SeasonalSchedule;
                }
            }
        }

        /// <summary>
        /// Both parameters are nested editors: editorScheduleSeason handles the Season list and
        /// editorScheduleIntervalType the IntervalTypes list. editorScheduleSeason is dereferenced
        /// for its ComponentUri, so it cannot be null. Only editorScheduleSeason is also registered
        /// in ChildEditors; the interval-type editor is reached through its field alone.
        /// </summary>
        public static SimpleClientEditor Create(SimpleClientEditor editorScheduleSeason, SimpleClientEditor editorScheduleIntervalType)
        {
            // Reads go through two ServiceGets, writes through the delete, add and update
            // descriptions, and each names its service method by string. The add description gets
            // the new identity by casting the saved resource to PlannedSchedule and converting its
            // Id with ToInternalId. A resource of another type makes that cast null and the call
            // throw. NewDefaultValues sets IsShared and IsSharedSpecified to true, the flags
            // GetIterator tests. Its name "<Namn>" is 6 characters, inside the 2 to 50 range of
            // the Name field.
            var editor = new SimpleClientEditor
            {
                Menu = "Redovisning/" + "Säsongsschema",
                ComponentUri = "LanvoTo.zalnebex.se/RubberBand/EditorSeasonalSchedule",
                Caption = "Säsongsschema", // Text for editor page
                ToolTip = "ToolTip",
                MenuTextId = "Text_Editor_SeasonalSchedule_Menu",
                CaptionTextId = "Text_Editor_SeasonalSchedule_Caption",
                ToolTipTextId = "Text_Editor_SeasonalSchedule_Caption_ToolTip",
                DescriptionName = new PRITANEX.Shared.Items.StringValueDescription
                {
                    Key = "Name",
                },
                RightsAttributes = new[] { RightsAttribute.PlannedSchedule_Read, RightsAttribute.PlannedSchedule_Update, RightsAttribute.PlannedSchedule_Create },
                ItemName = null,
                ItemIsHidden = r => new PRITANEX.Shared.Items.TSBool(((SeasonalSchedule)r).IsHidden),
                GetIdentity = i => i.ValueList["Id"],
                ServiceGets = new[] {
                    new ServiceDescriptionGet{
                        // Both ServiceGets call GetPlannedSchedules with the same fixed arguments
                        // and ignore resourcePredicate. The first narrows the result with
                        // GetIteratorPredicate and declares Id as its argument field. The second
                        // keeps every shared seasonal schedule through GetIterator.
                        Interface   =   typeof(IPlannedScheduleService),
                        Parameters  =   resourcePredicate => new object[] 
                                    {
                                        OrganizationIdentifier.Default, 0,
                                        ViewPeriod.Always
                                    },
                        MethodName  =   "GetPlannedSchedules",
                        ArgumentFieldDescriptions   =   new[]
                                    {
                                        new SimpleClientEditorFieldDescription()
                                        {
                                            // Resource and value types are named here as strings,
                                            // so renaming SeasonalSchedule or a shared value type
                                            // won't update them; the same strings repeat in each
                                            // field description below.
                                            ResourceTypeName    =   "LanvoTo.WebTime.Bocif.SeasonalSchedule",
                                            FieldName           =   "Id",
                                            TSValueTypeName     =   "M3.Shared.Items.TSIdent",
                                            ValueDescription    =   new PRITANEX.Shared.Items.IdentValueDescription
                                            {
                                                Hidden      =   true,
                                                IsIdentity  =   true,
                                            },
                                        },
                                    },
                        FieldPath   =   new FieldDescription
                                    {
                                        ResourceType = typeof(SeasonalSchedule)
                                    },
                        GetIteratorPredicate    =   GetIteratorPredicate
                    },
                    new ServiceDescriptionGet{
                        Interface   =   typeof(IPlannedScheduleService),
                        Parameters  =   resourcePredicate => new object[] 
                                    {
                                        OrganizationIdentifier.Default, 0,
                                        ViewPeriod.Always
                                    },
                        MethodName  =   "GetPlannedSchedules",
                        GetIterator =   GetIterator,
                    },

                },
                ServiceDescriptionDelete = new ServiceDescriptionDelete
                {
                    Interface = typeof(IPlannedScheduleService),
                    MethodName = "DeletePlannedSchedule",
                    Parameters = resource => new object[] 
                                    { 
                                        OrganizationIdentifier.Default,
                                        (PlannedSchedule)resource, // only the resource is interesting
                                        MyViewPeriod.Test 
                                    },
                },
                ServiceDescriptionAdd = new ServiceDescriptionAdd
                {
                    Interface = typeof(IPlannedScheduleService),
                    MethodName = "CreatePlannedSchedule",
                    Parameters = resource => new object[]
                                    {
                                        OrganizationIdentifier.Default, 
                                        resource, // The resource to save, but the resource lacks Identity
                                        MyViewPeriod.Test
                                    },
                    GetIdentity = resource => new PRITANEX.Shared.Items.TSIdent((resource as PlannedSchedule).Id.ToInternalId()),
                },
                ServiceDescriptionUpdate = new ServiceDescriptionUpdate
                {
                    Interface = typeof(IPlannedScheduleService),
                    MethodName = "UpdatePlannedSchedule",
                    Parameters = (item, resource) => new object[]
                                    {
                                        OrganizationIdentifier.Default, 
                                        resource, // The resource to save, but the resource lacks Identity
                                        MyViewPeriod.Test
                                    },
                },
                NewDefaultValues = r => new SeasonalSchedule
                {
                    IsShared = true,
                    IsSharedSpecified = true,
                    Name = "<Namn>",
                },
                ResourceTypeName = "LanvoTo.WebTime.Bocif.SeasonalSchedule",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>(
                    new[]{
                        new SimpleClientEditorFieldGroup{
                            // All six fields sit in one group. Id and IsHidden are hidden, and
                            // Season and IntervalTypes are hidden references edited through their
                            // child editors, which leaves Name and IsShared as the plain inputs.
                            GroupName = "Säsongsschema",
                            ToolTip = "ToolTip",
                            GroupNameTextId = "Text_Editor_SeasonalSchedule_GroupName",
                            ToolTipTextId = "Text_Editor_SeasonalSchedule_GroupName_ToolTip",
                            FieldList = new List<SimpleClientEditorFieldDescription>(
                                new []{
                                    new SimpleClientEditorFieldDescription { 
                                        // FieldName "Id" is the same key that the editor's
                                        // GetIdentity reads from ValueList, so the two strings
                                        // must stay equal.
                                        ResourceTypeName    =   "LanvoTo.WebTime.Bocif.SeasonalSchedule", 
                                        FieldName           =   "Id", TSValueTypeName       =   "M3.Shared.Items.TSIdent",
                                        ValueDescription    =   new PRITANEX.Shared.Items.IdentValueDescription
                                        {
                                            Hidden      =   true,
                                            IsIdentity  =   true,
                                        },
                                    },
                                    new SimpleClientEditorFieldDescription { 
                                        ResourceTypeName    =   "LanvoTo.WebTime.Bocif.SeasonalSchedule", 
                                        FieldName           =   "IsHidden", 
                                        TSValueTypeName     =   "M3.Shared.Items.TSBool", 
                                        ValueDescription    =   new PRITANEX.Shared.Items.IdentValueDescription
                                        {
                                            IsIdentity = false,
                                            Hidden = true,
                                        }
                                    },
                                    new SimpleClientEditorFieldDescription { 
                                        ResourceTypeName    =   "LanvoTo.WebTime.Bocif.SeasonalSchedule", 
                                        FieldName           =   "Name", 
                                        TSValueTypeName     =   "M3.Shared.Items.TSString",
                                        ValueDescription    =   new PRITANEX.Shared.Items.StringValueDescription
                                                                {
                                                                    Label = "Schemanamn",
                                                                    ToolTip = "Ange säsongsschemats namn.",
                                                                    DefaultValue = new PRITANEX.Shared.Items.TSString(""),
                                                                    MaxLen = 50,
                                                                    MinLen = 2,
                                                                    LabelTextId = "Text_Editor_SeasonalSchedule_Name",
                                                                    ToolTipTextId = "Text_Editor_SeasonalSchedule_Name_ToolTip"
                                                                }
                                    },
                                    new SimpleClientEditorFieldDescription { 
                                        ResourceTypeName    =   "LanvoTo.WebTime.Bocif.SeasonalSchedule", 
                                        FieldName           =   "IsShared", 
                                        FieldName_IsSpecified = "IsSharedSpecified",
                                        TSValueTypeName     =   "M3.Shared.Items.TSBool",
                                        ValueDescription    =   new PRITANEX.Shared.Items.BoolValueDescription
                                                                {
                                                                    Label = "Delat schema",
                                                                    ToolTip = "Anger om schemat går att dela",
                                                                    Default = new PRITANEX.Shared.Items.TSBool(true),
                                                                    LabelTextId = "Text_Editor_SeasonalSchedule_IsShared",
                                                                    ToolTipTextId = "Text_Editor_SeasonalSchedule_IsShared_ToolTip",
                                                                }},
                                    new SimpleClientEditorFieldDescription {
                                        ResourceTypeName    =   "LanvoTo.WebTime.Bocif.SeasonalSchedule", 
                                        FieldName           =   "Season",
                                        TSValueTypeName     =   "M3.Shared.Items.TSItemList",
                                        KeyValueList        =   "Season",
                                        GetChildValues = r =>{
                                            // Copies the seasons into a new List<object>, so the
                                            // caller gets its own list and never the schedule's
                                            // own collection.
                                            var lst = new List<object>();
                                            // A null Season gives an empty list, never null, so a
                                            // new schedule with no seasons still yields a usable
                                            // child list.
                                            if (!Object.ReferenceEquals(((SeasonalSchedule)r).Season, null))
                                            {
                                                // Keeps the order of the Season collection, with no
                                                // filtering.
                                                foreach(var season in ((SeasonalSchedule)r).Season)
                                                {
                                                    lst.Add(season);
                                                }
                                            }
                                            return lst;
                                        },
                                        ChildEditor         =   editorScheduleSeason,
                                        ResetIdentityOnNewFrom  =   false,
                                        ValueDescription    =   new PRITANEX.Shared.Items.ReferenceValueDescription{
                                                                    Hidden = true,
                                                                    Predicate = new PRITANEX.Shared.Items.PredicateCollection()
                                                                    }
                                    },
                                     new SimpleClientEditorFieldDescription {
                                        ResourceTypeName    =   "LanvoTo.WebTime.Bocif.SeasonalSchedule", 
                                        FieldName           =   "IntervalTypes",
                                        TSValueTypeName     =   "M3.Shared.Items.TSItemList",
                                        KeyValueList        =   "IntervalTypes",
                                        GetChildValues = r =>{
                                            var lst = new List<object>();
                                            // The value is read through the PlannedSchedule type,
                                            // and r must be a SeasonalSchedule or the cast throws
                                            // InvalidCastException. A null IntervalTypes gives an
                                            // empty list, as in the Season field.
                                            if (!Object.ReferenceEquals(((PlannedSchedule)((SeasonalSchedule)r)).IntervalTypes, null))
                                            {
                                                // Copies interval types in order into the new list,
                                                // so changes to the returned list don't touch the
                                                // schedule's own collection.
                                                foreach(var intervalType in ((PlannedSchedule)((SeasonalSchedule)r)).IntervalTypes)
                                                {
                                                    lst.Add(intervalType);
                                                }
                                            }
                                            // Always returns a list, empty when the schedule has
                                            // no interval types.
                                            return lst;
                                        },
                                        ChildEditor         =   editorScheduleIntervalType,
                                        ResetIdentityOnNewFrom  =   false,
                                        ValueDescription    =   new PRITANEX.Shared.Items.ReferenceValueDescription{
                                                                    Hidden = true,
                                                                    Predicate = new PRITANEX.Shared.Items.PredicateCollection()
                                                                    }
                                    },
                                })
                        }
                    }),
                ChildEditors = new List<PRITANEX.Shared.Items.ReferenceValueDescription>
                            {
                                new PRITANEX.Shared.Items.ReferenceValueDescription {
                                    // Links the Season list to the season editor by reading its
                                    // ComponentUri at build time, so a later change to that
                                    // editor's Uri is not seen here.
                                    Uri = editorScheduleSeason.ComponentUri,
                                    KeyValueList    =   "Season", 
                                    One2Many = true,
                                    Predicate = new PRITANEX.Shared.Items.PredicateCollection()
                                },
                            },
                ActionList = new List<PRITANEX.Shared.Items.ActionDescription>(
                    new PRITANEX.Shared.Items.ActionDescription[]
                    {
                        new PRITANEX.Shared.Items.ActionDescription
                        {
                            // Seven actions follow: save, new schedule, copy, new season, delete,
                            // undo and show/hide. The copy action lists five field names by
                            // string, and these must match FieldName values in the field group
                            // above.
                            Label = "Spara Schema",
                            LabelTextId = "Text_Editor_SeasonalSchedule_Save",
                            Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.Action,
                        },
                        new PRITANEX.Shared.Items.ActionDescription
                        {
                            Label = "Nytt schema",
                            LabelTextId = "Text_Editor_SeasonalSchedule_Schedule_New",
                            Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.Create,
                            ConstructionRelations =
                                new List<PRITANEX.Shared.Items.ConstructionRelation>{
                                    new PRITANEX.Shared.Items.ConstructionRelation{ 
                                        // This Uri is the same literal as this editor's own
                                        // ComponentUri, so "new schedule" opens another instance
                                        // of this editor; the two strings have to be changed
                                        // together.
                                        Uri = "LanvoTo.zalnebex.se/RubberBand/EditorSeasonalSchedule", 
                                        ListRelations = new List<PRITANEX.Shared.Items.Relation>{ }, 
                                    }
                                }
                        },
                        new PRITANEX.Shared.Items.ActionDescription
                        {
                            Label = "Nytt schema från..",
                            LabelTextId = "Text_Editor_SeasonalSchedule_NewCopy",
                            Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.CreateCopy,
                            CustomPredicates = new List<string>(new string[]
                                               {
                                                   "Id",
                                                   "Name",
                                                   "IsShared",
                                                   "Season",
                                                   "IntervalTypes"
                                               }),
                        },
                        new PRITANEX.Shared.Items.ActionDescription
                        {
                            Label = "Ny säsong",
                            LabelTextId = "Text_Editor_SeasonalSchedule_Season_New",
                            ActOnPreloaded = true,
                            Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.Create,
                            ConstructionRelations =
                                new List<PRITANEX.Shared.Items.ConstructionRelation>{
                                                new PRITANEX.Shared.Items.ConstructionRelation{
                                                    // A literal Uri, not read from
                                                    // editorScheduleSeason.ComponentUri as the
                                                    // ChildEditors entry is, so nothing in code ties the
                                                    // two together. ActOnPreloaded is set on this action
                                                    // only.
                                                    Uri = "LanvoTo.zalnebex.se/RubberBand/EditorScheduleSeason",
                                                    ListRelations = new List<PRITANEX.Shared.Items.Relation>{ }
                                                }
                                            }
                        },
                        new PRITANEX.Shared.Items.ActionDescription{ 
                            Label = "Ta bort",
                            LabelTextId = "Text_Editor_SeasonalSchedule_Delete",
                            Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.Delete,
                        },
                        new PRITANEX.Shared.Items.ActionDescription{ 
                            Label = "Ångra",
                            LabelTextId = "Text_Editor_SeasonalSchedule_Reload",
                            Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.Undo,
                        },
                        new PRITANEX.Shared.Items.ActionDescription
                        {
                            Label = "Göm/Visa",
                            LabelTextId = "Text_Editor_ShowHide",
                            Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.ToggleHidden,
                        },
                    }),
            };
            // The SimpleClientEditor built above is not returned itself: the caller gets the
            // result of CreateItemDescription on it.
            var seasonalScheduleTreeItemDesctiption = editor.CreateItemDescription();
            // The value returned is what the caller receives as the editor for seasonal schedules.
            return seasonalScheduleTreeItemDesctiption;
        }
    }   
}
