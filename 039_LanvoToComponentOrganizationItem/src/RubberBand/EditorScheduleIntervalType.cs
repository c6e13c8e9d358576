/*
 * Builds two editor descriptions for schedule interval type records, one read-only and one
 * writable. Both lay out a single field group with a hidden identity field plus Category and Name
 * text fields. The writable editor also wires static delegates that build argument arrays for the
 * Gets, Delete, Create and Update methods of IScheduleIntervalTypeService. Each of those arrays
 * carries OrganizationIdentifier.Default and MyViewPeriod.Test. The array that Gets returns is
 * handed to Iterator or IteratorPredicate, which turn it into a sequence of objects. New records
 * receive placeholder Name and Category values through newValues.
 */
using System;
using System.Collections.Generic;
using System.Web;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Transformations;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
    /// <summary>
    /// Holds only static members, so nothing is shared between callers except the static delegate
    /// fields used by Create.
    /// </summary>
    public class EditorScheduleIntervalType
    {
        /// <summary>
        /// Yields every element of the array in order, typed as object. Because this is an
        /// iterator, the cast only runs when enumeration starts. A result that is not a
        /// ScheduleIntervalType[] then throws InvalidCastException, a null result throws
        /// NullReferenceException, and an empty array yields nothing.
        /// </summary>
        public static IEnumerable<object> Iterator(object result)
        {
            foreach (ScheduleIntervalType resource in (ScheduleIntervalType[])result)
            {
                yield return resource;
            }
        }

        /// <summary>
        /// Yields only those array elements whose Id maps to the same internal id as the
        /// predicate's Id, keeping all duplicates that match. For example, with three elements of
        /// which one shares the predicate's id, exactly one is yielded. A predicate that is not a
        /// ScheduleIntervalType becomes null through the as cast, and then throws on the first
        /// element. With an empty array it yields nothing and does not throw.
        /// </summary>
        public static IEnumerable<object> IteratorPredicate(object resourcePredicate, object result)
        {
            var scheduleIntervalType = resourcePredicate as ScheduleIntervalType;
            foreach (ScheduleIntervalType resource in (ScheduleIntervalType[])result)
            {
                // Both ids are converted with ToInternalId before comparing, so the two are
                // compared in the same form. The predicate's id is converted again for each
                // element rather than once.
                if (LanvoTo.Transformations.IdentifierTransformations.ToInternalId(scheduleIntervalType.Id) != LanvoTo.Transformations.IdentifierTransformations.ToInternalId(resource.Id))
                    continue;
                yield return resource;
            }
        }

        #region read only editor
        /// <summary>
        /// Returns the read-only variant. It has no service descriptions, no NewDefaultValues and
        /// an empty action list. Its item name is just the Name, whereas Create shows Category and
        /// Name together. Identity is read from the "Id" entry of the item's ValueList, matching
        /// the identity field declared below.
        /// </summary>
        public static LanvoTo.Items.Rubberband.SimpleClientEditor CreateReadOnly()
        {
            return new LanvoTo.Items.Rubberband.SimpleClientEditor
            {
                ComponentUri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalTypeReadyOnly",
                Caption = "Intervall",
                ToolTip = "ToolTip",
                CaptionTextId = "Text_Editor_ScheduleIntervalType_Caption",
                ToolTipTextId = "Text_Editor_ScheduleIntervalType_Caption_ToolTip",
                DescriptionName = new PRITANEX.Shared.Items.StringValueDescription { Key = "NameX" },
                ItemName = (r) => new PRITANEX.Shared.Items.TSString(((ScheduleIntervalType)r).Name),
                GetIdentity = (PRITANEX.Shared.Items.Item i) => i.ValueList["Id"],
                ResourceTypeName = "LanvoTo.WebTime.Bocif.ScheduleIntervalType",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    new SimpleClientEditorFieldGroup
                    {
                        // In this group both Id and Category are marked Hidden, so Name is the
                        // only visible field. Category and Name also carry IsReadonly, unlike the
                        // matching fields in Create.
                        GroupName = "Schema interval typer",
                        ToolTip = "toolTip",
                        GroupNameTextId = "Text_Editor_ScheduleIntervalType_GroupName",
                        ToolTipTextId = "Text_Editor_ScheduleIntervalType_GroupName_ToolTip",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                        {
                            new SimpleClientEditorFieldDescription 
                            { 
                                // The identity field is hidden and flagged IsIdentity. Its
                                // FieldName "Id" is the same key that GetIdentity reads from the
                                // item's ValueList.
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.ScheduleIntervalType",
                                FieldName = "Id",
                                TSValueTypeName = "M3.Shared.Items.TSIdent",
                                ValueDescription = new PRITANEX.Shared.Items.IdentValueDescription
                                {
                                    Hidden = true,
                                    IsIdentity = true
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.ScheduleIntervalType",
                                FieldName = "Category",
                                TSValueTypeName = "M3.Shared.Items.TSString",
                                IsReadonly = true,
                                ValueDescription = new PRITANEX.Shared.Items.StringValueDescription
                                {
                                    Hidden = true,
                                    ToolTip = "toolTip",
                                    Label = "Interval grupp",
                                    DefaultValue = new PRITANEX.Shared.Items.TSString("defaultValue"),
                                    MinLen = 0,
                                    MaxLen = 4000,
                                    LabelTextId = "Text_Editor_ScheduleIntervalType_Category",
                                    ToolTipTextId = "Text_Editor_ScheduleIntervalType_Category_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.ScheduleIntervalType",
                                FieldName = "Name",
                                TSValueTypeName = "M3.Shared.Items.TSString",
                                IsReadonly = true,
                                ValueDescription = new PRITANEX.Shared.Items.StringValueDescription
                                {
                                    ToolTip = "toolTip",
                                    Label = "Interval namn",
                                    DefaultValue = new PRITANEX.Shared.Items.TSString("defaultValue"),
                                    MinLen = 0,
                                    MaxLen = 50,
                                    LabelTextId = "Text_Editor_ScheduleIntervalType_Name",
                                    ToolTipTextId = "Text_Editor_ScheduleIntervalType_Name_ToolTip"
                                }
                            }
                        }
                    },
                },
                ChildEditors = new List<PRITANEX.Shared.Items.ReferenceValueDescription>
                {
                },
                DetailedChildEditors = new List<PRITANEX.Shared.Items.ReferenceValueDescription>
                {
                },
                ActionList = new List<PRITANEX.Shared.Items.ActionDescription>
                {
                }
            }.CreateItemDescription(); ;
        }

        #endregion

        #region writable editor
        /// <summary>
        /// Builds the display name as Category, a spaced dash, then Name. For example, Category "A"
        /// and Name "B" give "A - B". Under C# string concatenation a null Category becomes empty,
        /// which leaves " - B".
        /// </summary>
        private static LanvoTo.Items.Rubberband.ToItemName ToItemName = (r) => new PRITANEX.Shared.Items.TSString(((ScheduleIntervalType)r).Category + " - " + ((ScheduleIntervalType)r).Name);
        /// <summary>
        /// Reads the identity from the item's "Id" value. It must stay in step with the FieldName
        /// of the identity field in the group and argument descriptions.
        /// </summary>
        private static LanvoTo.Items.Rubberband.GetIdentity GetIdentity = (PRITANEX.Shared.Items.Item i) => i.ValueList["Id"];
        /// <summary>
        /// Ignores the predicate and always returns the default organization, a null, and
        /// MyViewPeriod.Test. The array is paired with MethodName "Gets", so its order and length
        /// must match that method's parameters.
        /// </summary>
        private static LanvoTo.Items.Rubberband.ServiceParametersGet IteratorServiceGet = (object resourcePredicate) => new object[] { OrganizationIdentifier.Default, null, Component.Organization.Items.Services.MyViewPeriod.Test };
        /// <summary>
        /// Builds the same arguments as the unfiltered get and likewise ignores the predicate. The
        /// service therefore returns the full set, and narrowing to one record happens afterwards
        /// in IteratorPredicate.
        /// </summary>
        private static LanvoTo.Items.Rubberband.ServiceParametersGet IteratorServiceGetPredicate = (object resourcePredicate) => new object[] { OrganizationIdentifier.Default, null, Component.Organization.Items.Services.MyViewPeriod.Test };
        /// <summary>
        /// Converts the record's Id with ToInternalIdentifier, which differs from the ToInternalId
        /// used by IteratorPredicate. A resource that is not a ScheduleIntervalType becomes null
        /// through the as cast and throws NullReferenceException when Id is read.
        /// </summary>
        private static LanvoTo.Items.Rubberband.ServiceParametersDelete serviceParametersDelete  = (object resource) => { var o = resource as ScheduleIntervalType; return new object[] { OrganizationIdentifier.Default, IdentifierTransformations.ToInternalIdentifier(o.Id), Component.Organization.Items.Services.MyViewPeriod.Test }; };
        /// <summary>
        /// Passes the resource itself, unconverted, between the default organization and the view
        /// period.
        /// </summary>
        private static LanvoTo.Items.Rubberband.ServiceParametersAdd serviceParametersAdd = (object resource) => new object[] { OrganizationIdentifier.Default, resource, Component.Organization.Items.Services.MyViewPeriod.Test };
        /// <summary>
        /// Builds the same shape as the add arguments. The item argument is not used; only the
        /// resource object is passed on.
        /// </summary>
        private static LanvoTo.Items.Rubberband.ServiceParametersUpdate serviceParametersUpdate = (PRITANEX.Shared.Items.Item item, object resource)  => new object[] { OrganizationIdentifier.Default, resource, Component.Organization.Items.Services.MyViewPeriod.Test };
        /// <summary>
        /// Mutates and returns the very instance it receives, overwriting any existing Name and
        /// Category with placeholder text. A value that is not a ScheduleIntervalType becomes null
        /// through the as cast and throws when Name is assigned.
        /// </summary>
        private static LanvoTo.Items.Rubberband.NewDefaultValues newValues  = (r) =>
        {
            var ae = r as ScheduleIntervalType;
            ae.Name = "<Namn>";
            ae.Category = "<Grupp namn>";
            return ae;
        };

        /// <summary>
        /// Returns the writable variant. It combines the static delegates above with two get
        /// descriptions, one unfiltered and one filtered by identity. Delete, Create and Update
        /// descriptions all target the same service interface, and the action list offers save,
        /// new, delete and undo.
        /// </summary>
        public static LanvoTo.Items.Rubberband.SimpleClientEditor Create()
        {
            return new LanvoTo.Items.Rubberband.SimpleClientEditor
            {
                ComponentUri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                Caption = "Intervall",
                ToolTip = "ToolTip",
                CaptionTextId = "Text_Editor_ScheduleIntervalType_Editor_Caption",
                ToolTipTextId = "Text_Editor_ScheduleIntervalType_Editor_Captoin_ToolTip",
                DescriptionName = new PRITANEX.Shared.Items.StringValueDescription { Key = "NameX" },
                ItemName = ToItemName,    
                GetIdentity = GetIdentity,
                ServiceGets = new ServiceDescriptionGet[]                
                {
                    new ServiceDescriptionGet
                    {
                        // Unfiltered get: calls Gets with IteratorServiceGet arguments and yields
                        // every returned record through Iterator.
                        Interface = typeof(IScheduleIntervalTypeService),
                        Parameters = IteratorServiceGet,
                        MethodName = "Gets",
                        GetIterator = Iterator
                    },
                    new ServiceDescriptionGet
                    {
                        Interface = typeof(IScheduleIntervalTypeService),
                        ArgumentFieldDescriptions = (new SimpleClientEditorFieldDescription[]
                        {
                            new SimpleClientEditorFieldDescription 
                            { 
                                // Filtered get: the single argument field describes only the
                                // hidden identity Id. That is the value IteratorPredicate
                                // compares, after the same Gets call, to pick out the matching
                                // record.
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.ScheduleIntervalType",
                                FieldName = "Id",
                                TSValueTypeName = "M3.Shared.Items.TSIdent",
                                ValueDescription = new PRITANEX.Shared.Items.IdentValueDescription
                                {
                                    Hidden = true,
                                    IsIdentity = true
                                }
                            }
                        }),
                        FieldPath = new FieldDescription{ResourceType = typeof(ScheduleIntervalType)},
                        Parameters = IteratorServiceGetPredicate,
                        MethodName = "Gets",
                        GetIteratorPredicate = IteratorPredicate
                    }
                },
                ServiceDescriptionDelete = new ServiceDescriptionDelete
                {
                    Interface = typeof(IScheduleIntervalTypeService),
                    MethodName = "Delete",
                    Parameters = serviceParametersDelete
                },
                ServiceDescriptionAdd = new ServiceDescriptionAdd
                {
                    Interface = typeof(IScheduleIntervalTypeService),
                    MethodName = "Create",
                    Parameters = serviceParametersAdd
                },
                ServiceDescriptionUpdate = new ServiceDescriptionUpdate
                {
                    Interface = typeof(IScheduleIntervalTypeService),
                    MethodName = "Update",
                    Parameters = serviceParametersUpdate
                },
                ResourceTypeName = "LanvoTo.WebTime.Bocif.ScheduleIntervalType",
                NewDefaultValues = newValues,
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    new SimpleClientEditorFieldGroup
                    {
                        // Unlike the read-only group, Category is visible here, and neither
                        // Category nor Name is marked IsReadonly. Category allows up to 4000
                        // characters while Name allows up to 50, both with a minimum length of 0.
                        GroupName = "Schemaintervalltyper",
                        ToolTip = "toolTip",
                        GroupNameTextId = "Text_Editor_ScheduleIntervalType_Editor_GroupName",
                        ToolTipTextId = "Text_Editor_ScheduleIntervalType_Editor_GroupName_ToolTip",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                        {
                            new SimpleClientEditorFieldDescription 
                            { 
                                // The hidden identity field has to stay named "Id". Both
                                // GetIdentity and the filtered get's argument description rely on
                                // that name.
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.ScheduleIntervalType",
                                FieldName = "Id",
                                TSValueTypeName = "M3.Shared.Items.TSIdent",
                                ValueDescription = new PRITANEX.Shared.Items.IdentValueDescription
                                {
                                    Hidden = true,
                                    IsIdentity = true
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.ScheduleIntervalType",
                                FieldName = "Category",
                                TSValueTypeName = "M3.Shared.Items.TSString",
                                ValueDescription = new PRITANEX.Shared.Items.StringValueDescription
                                {
                                    ToolTip = "toolTip",
                                    Label = "Intervallgrupp",
                                    DefaultValue = new PRITANEX.Shared.Items.TSString("defaultValue"),
                                    MinLen = 0,
                                    MaxLen = 4000,
                                    LabelTextId = "Text_Editor_ScheduleIntervalType_Editor_Category",
                                    ToolTipTextId = "Text_Editor_ScheduleIntervalType_Editor_Category_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.ScheduleIntervalType",
                                FieldName = "Name",
                                TSValueTypeName = "M3.Shared.Items.TSString",
                                ValueDescription = new PRITANEX.Shared.Items.StringValueDescription
                                {
                                    ToolTip = "toolTip",
                                    Label = "Intervallnamn",
                                    DefaultValue = new PRITANEX.Shared.Items.TSString("defaultValue"),
                                    MinLen = 0,
                                    MaxLen = 50,
                                    LabelTextId = "Text_Editor_ScheduleIntervalType_Editor_Name",
                                    ToolTipTextId = "Text_Editor_ScheduleIntervalType_Editor_Name_ToolTip"
                                }
                            }
                        }
                    },
                },
                ChildEditors = new List<PRITANEX.Shared.Items.ReferenceValueDescription>
                {
                },
                DetailedChildEditors = new List<PRITANEX.Shared.Items.ReferenceValueDescription>
                {
                },
                ActionList = new List<PRITANEX.Shared.Items.ActionDescription>
                {
                    new PRITANEX.Shared.Items.ActionDescription
                    {
                        // Each action is tied to a group: Save, Other, Delete or Undo. Only the
                        // Other action, labelled as a new-record action, carries a construction
                        // relation.
                        Label = "Spara",
                        LabelTextId = "Text_Editor_ScheduleIntervalType_Editor_Save",
                        Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.Save
                    },
                    new PRITANEX.Shared.Items.ActionDescription
                    {
                        Label = "Ny",
                        LabelTextId = "Text_Editor_ScheduleIntervalType_Editor_New",
                        Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.Other,
                        ConstructionRelations =  new List<PRITANEX.Shared.Items.ConstructionRelation>
                        {
                            new PRITANEX.Shared.Items.ConstructionRelation
                            {
                                // Points back to the ComponentUri declared at the top of Create,
                                // so a new record is opened in this same writable editor. The two
                                // strings must change together, and the relation list is empty.
                                Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType", 
                                ListRelations = new List<PRITANEX.Shared.Items.Relation>()
                            }
                        }
                    },
                    new PRITANEX.Shared.Items.ActionDescription
                    {
                        Label = "Ta bort",
                        LabelTextId = "Text_Editor_ScheduleIntervalType_Editor_Delete",
                        Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.Delete
                    },
                    new PRITANEX.Shared.Items.ActionDescription
                    {
                        Label = "Ångra",
                        LabelTextId = "Text_Editor_ScheduleIntervalType_Editor_Reload",
                        Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.Undo
                    }
                }
            }.CreateItemDescription();            
        }
        #endregion
    }
}
