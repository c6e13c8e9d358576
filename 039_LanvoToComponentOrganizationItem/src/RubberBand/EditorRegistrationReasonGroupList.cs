/*
 * Describes a client editor for registration reason groups and supplies the filter it uses to find
 * one group by id. Create fills a SimpleClientEditor with captions, text ids, how an item is named
 * and identified, two service gets that both call GetReasonGroups on IRegistrationReasonService,
 * and one field group with Id, Function, Name and Text. The second get passes IteratorPredicate,
 * which narrows the returned array to the groups that share the selected group's internal id.
 * Create returns whatever CreateItemDescription gives back, cast to SimpleClientEditor.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;
using LanvoTo.WebTime.Bocif;
using Identifier = LanvoTo.WebTime.Bocif.Identifier;
using LanvoTo.Transformations;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
    /// <summary>
    /// Has only static members and keeps no state, so IteratorPredicate and Create can be called in
    /// any order and any number of times.
    /// </summary>
    public class EditorRegistrationReasonGroupList
    {
        /// <summary>
        /// Returns the groups in result whose internal id equals that of resourcePredicate, so a
        /// selected group is loaded by its id. Order follows the array.
        /// </summary>
        public static IEnumerable<object> IteratorPredicate(object resourcePredicate, object result)
        {
            // Because this method is an iterator, none of these casts run when it is called; they
            // run on the first MoveNext. A resourcePredicate that is not a RegistrationReasonGroup
            // leaves o null, and o.Id then throws inside the loop. A null result, or a result that
            // is not a RegistrationReasonGroup[], throws when enumeration starts.
            var o = resourcePredicate as RegistrationReasonGroup;
            // The direct cast requires result to be exactly a RegistrationReasonGroup array, as
            // returned by GetReasonGroups.
            RegistrationReasonGroup[] array = (RegistrationReasonGroup[])result;

            // An empty array yields an empty sequence.
            foreach( RegistrationReasonGroup p in array)
            {
                // Groups are compared by internal id rather than by the Identifier objects
                // themselves. Two nulls compare equal under int? equality, so when neither id
                // converts, the group is also returned.
                int? a = IdentifierTransformations.ToInternalId(p.Id);
                // b depends only on o, so it has the same value on every pass. For example, if the
                // groups in the array have internal ids 3, 5 and 3 and o has id 3, the first and
                // third groups are yielded.
                int? b = IdentifierTransformations.ToInternalId(o.Id);
                // Every group whose id matches is yielded, including ones that occur several
                // times; groups with another id are dropped.
                if (a == b)
                    yield return p;
            }

            // Ends the sequence once every element has been checked. The caller therefore gets
            // zero, one or several matches, never a single value.
            yield break;
        }

        /// <summary>
        /// Builds a new description on each call, so callers do not share one instance.
        /// </summary>
        public static SimpleClientEditor Create()
        {
            // ItemName shows a group as Name, then " - ", then Text, then Function in parentheses.
            // For example, Name "A", Text "B" and Function Registration give "A - B
            // (Registration)". GetIdentity reads the "Id" entry of an item's ValueList. The
            // ValueList key must stay the same as the Id FieldName declared below.
            SimpleClientEditor item = new SimpleClientEditor()
            {
                ComponentUri = @"LanvoTo.zalnebex.se/RubberBand/RegistrationReasonGroupList",
                Caption = "Registreringskoder",
                CaptionTextId = "Text_Editor_RegistrationReasonGroupList_Caption",
                ToolTipTextId = "Text_Editor_RegistrationReasonGroupList_Caption_ToolTip",
                ToolTip = "ToolTip",
                DescriptionName = new StringValueDescription() { Key = "Name" },
                ItemName = new ToItemName(r => new TSString(((RegistrationReasonGroup)r).Name + " - " + ((RegistrationReasonGroup)r).Text + " (" + ((RegistrationReasonGroup)r).Function.ToString()+")" )),
                GetIdentity = new GetIdentity(i => i.ValueList["Id"]),
                ServiceGets = new ServiceDescriptionGet[] {
                    new ServiceDescriptionGet
                    {
                        // The first get has no argument fields and no iterator predicate, so the
                        // full array from GetReasonGroups is used as it is returned. It is called
                        // with OrganizationIdentifier.Default and a null second argument.
                        Interface = typeof(IRegistrationReasonService),
                        Parameters = new ServiceParametersGet( resourcePredicate =>
                                {
                                    // The lambda ignores resourcePredicate, so the arguments never
                                    // depend on the selection.
                                    return new object[]
                                    {
                                        OrganizationIdentifier.Default,
                                        null
                                    };
                                }
                            ),
                        MethodName = "GetReasonGroups",
                    },
                    new ServiceDescriptionGet
                    {
                        Interface = typeof(IRegistrationReasonService),
                        Parameters = new ServiceParametersGet( resourcePredicate =>
                            {
                                // The second get calls the same method with the same arguments,
                                // but carries an Id argument field and IteratorPredicate, so its
                                // result is narrowed to the selected group.
                                return  new object[]
                                    {
                                        OrganizationIdentifier.Default,
                                        null
                                    };
                            }
                        ),
                        MethodName = "GetReasonGroups",
                        ArgumentFieldDescriptions = new SimpleClientEditorFieldDescription[]{
                            new SimpleClientEditorFieldDescription
                            {
                                // This argument field uses the same resource type, field name,
                                // value type and hidden identity flags as the Id field in the
                                // field list. A change to one should be made to the other.
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.RegistrationReasonGroup",
                                FieldName = "Id",
                                TSValueTypeName = "M3.Shared.Items.TSIdent",
                                ValueDescription = new IdentValueDescription { Hidden = true, IsIdentity = true }
                            }
                        },
                        FieldPath = new FieldDescription { ResourceType = typeof(RegistrationReasonGroup) },
                        GetIteratorPredicate = IteratorPredicate
                    }
                },
                ResourceTypeName = "LanvoTo.WebTime.Bocif.RegistrationReasonGroup",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>(
                    new SimpleClientEditorFieldGroup[]
                    {
                        new SimpleClientEditorFieldGroup()
                        {
                            // The group holds four fields. Id is hidden and marks identity.
                            // Function is a non-nullable enum whose presence is read through
                            // FunctionSpecified, and its Values and ValueIdentifiers both come
                            // from RegistrationReasonGroupFunction through LocalizedEnum. Name and
                            // Text are strings that default to empty and accept lengths from 0 to
                            // 4000, so an empty value passes.
                            GroupName = "Registreringkodsgrupper",
                            ToolTip = "ToolTip",
                            GroupNameTextId = "Text_Editor_RegistrationReasonGroupList_GroupName",
                            ToolTipTextId = "Text_Editor_RegistrationReasonGroupList_GroupName_ToolTip",
                            FieldList = new List<SimpleClientEditorFieldDescription>(
                                    new SimpleClientEditorFieldDescription[]
                                    {
                                        new SimpleClientEditorFieldDescription
                                        {
                                            // Each field repeats the editor's ResourceTypeName
                                            // string, and Id also appears here as the identity
                                            // field. Renaming the resource type means updating
                                            // every one of these strings.
                                            ResourceTypeName = "LanvoTo.WebTime.Bocif.RegistrationReasonGroup",
                                            FieldName = "Id",
                                            TSValueTypeName = "M3.Shared.Items.TSIdent",
                                            ValueDescription = new IdentValueDescription { Hidden = true, IsIdentity = true }
                                        },
                                        new SimpleClientEditorFieldDescription
                                        {
                                            ResourceTypeName = "LanvoTo.WebTime.Bocif.RegistrationReasonGroup",
                                            FieldName = "Function",
                                            FieldName_IsSpecified = "FunctionSpecified",
                                            TSValueTypeName = "M3.Shared.Items.TSEnum",
                                            ValueDescription = new EnumValueDescription
                                            {
                                                Key = "Not used",
                                                ToolTip = "toolTip",
                                                Label = "Registreringsmodell: Ange 'Registration' för att vanlig kom/gå stämpling inklusive 'frånvaro-idag' registrering." + 
                                                "Ange 'SchedulePlanning' för att lägga till koder för planerad frånvar." +
                                                "Ange 'ScheduleSubstitution' för att lägga till koder för schema-byten.",
                                                Hidden = false,
                                                Nullable = false,
                                                Values = new List<string>(LocalizedEnum.GetNames(typeof(RegistrationReasonGroupFunction))),
                                                ValueIdentifiers = new List<string>(LocalizedEnum.GetIdentifiers(typeof(RegistrationReasonGroupFunction))),
                                                LabelTextId = "Text_Editor_RegistrationReasonGroupList_Function",
                                                ToolTipTextId = "Text_Editor_RegistrationReasonGroupList_Function_ToolTip"
                                            }
                                        },
                                        new SimpleClientEditorFieldDescription
                                        {
                                            ResourceTypeName = "LanvoTo.WebTime.Bocif.RegistrationReasonGroup",
                                            FieldName = "Name",
                                            TSValueTypeName = "M3.Shared.Items.TSString",
                                            ValueDescription = new StringValueDescription
                                            {
                                                Label = "Namn",
                                                ToolTip = "Ange registreringkodsgruppens namn.",
                                                DefaultValue = new TSString(""),
                                                MaxLen = 4000,
                                                MinLen = 0,
                                                LabelTextId = "Text_Editor_RegistrationReasonGroupList_Name",
                                                ToolTipTextId = "Text_Editor_RegistrationReasonGroupList_Name_ToolTip"
                                            }
                                        },
                                        new SimpleClientEditorFieldDescription
                                        {
                                            ResourceTypeName = "LanvoTo.WebTime.Bocif.RegistrationReasonGroup",
                                            FieldName = "Text",
                                            TSValueTypeName = "M3.Shared.Items.TSString",
                                            ValueDescription = new StringValueDescription
                                            {
                                                Label = "Text",
                                                ToolTip = "Ange ledtexten för registreringskodsgruppen.",
                                                DefaultValue = new TSString(""),
                                                MaxLen = 4000,
                                                MinLen = 0,
                                                LabelTextId = "Text_Editor_RegistrationReasonGroupList_Text",
                                                ToolTipTextId = "Text_Editor_RegistrationReasonGroupList_Text_ToolTip"
                                            }
                                        }
                                    }
                                )
                        }
                    }
                ),
                ChildEditors = new List<ReferenceValueDescription>(),
                DetailedChildEditors = new List<ReferenceValueDescription>()
            };

            // ChildEditors and DetailedChildEditors are left as empty lists, so this editor
            // declares no child editors. Because of the "as" cast, Create returns null if
            // CreateItemDescription returns something that is not a SimpleClientEditor.
            return item.CreateItemDescription() as SimpleClientEditor;
        }
    }

}
