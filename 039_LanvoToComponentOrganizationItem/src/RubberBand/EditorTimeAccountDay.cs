/*
 * Builds the description of an editable register of day-resolution time accounts. Create sets one
 * expanded field group, a new-item initializer and four actions, then returns the built
 * description. The initializer fills name, group and resolution on each new TimeAccount, and the
 * hidden Resolution field then carries that Days value without the user seeing it. The New action
 * constructs against the same URI the editor is registered under, so the register creates its own
 * rows. Unlike the read-only account editor, no service gets or iterators are set here.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.License;
using PRITANEX.Logger;
using PRITANEX.Shared.Remoting;
using PRITANEX.Shared.Items;
using LanvoTo.Component;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
    /// <summary>
    /// Stateless holder of the single static factory for the day time-account register.
    /// </summary>
    public class EditorTimeAccountDay
    {

        /// <summary>
        /// Takes no arguments: the component URI is fixed here and repeated in the New action's
        /// construction relation. Changing one without the other points new items at a different
        /// register.
        /// </summary>
        public static SimpleClientEditor Create()
        {
            // NewDefaultValues reads the new object as TimeAccount and sets placeholder Name and
            // Group values. It also sets Resolution to Days together with ResolutionSpecified =
            // true, then returns the same instance. The flag is set alongside the value because
            // the Resolution field below names ResolutionSpecified as its FieldName_IsSpecified,
            // so value and flag stay consistent. ItemName casts to Account and shows group, " - ",
            // then name; e.g. a fresh item shows the group placeholder, " - ", then the name
            // placeholder.
            var simpleEditor = new SimpleClientEditor
            {
                ComponentUri = "LanvoTo.zalnebex.se/RubberBand/TimeDayAccountRegister",
                Caption = "Kontoregister tid[dag]",
                CaptionTextId = "Text_Editor_TimeAccountDay_Caption",
                ToolTipTextId = "Text_Editor_TimeAccountDay_Caption_ToolTip",
                DescriptionName = new ValueDescription { Key = "Name", Label = "Not Used", Nullable = false, ToolTip = "Tool Tip"},
                ItemName = r => new TSString(((Account)r).Group + " - " + ((Account)r).Name),
                NewDefaultValues = o => {var tid = o as TimeAccount; tid.Name = "<Ange kontots namn>"; tid.Group = "!!!Syns inte sätts!!!"; tid.Resolution = TimeAccountResolution.Days; tid.ResolutionSpecified = true; return tid; },
                ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeAccount",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                    {
                        new SimpleClientEditorFieldGroup
                            {
                                // Six fields in order. Id, Name and StandardType name the Account
                                // resource type; Resolution and the two Limits fields name
                                // TimeAccount. Resolution is hidden, so users never edit it and
                                // each new row keeps the Days value from NewDefaultValues.
                                // Limits.Minimum and Limits.Maximum use a dotted path into a
                                // nested Limits value. Both are nullable, default to zero and
                                // accept the whole TimeSpan range from MinValue to MaxValue, so
                                // nothing here ties the minimum to the maximum.
                                GroupName = "Gruppnamn för tidkonton[dag]",
                                ToolTip = "Tooltip för tidkonton[dag]",
                                GroupNameTextId = "Text_Editor_TimeAccountDay_GroupName",
                                ToolTipTextId = "Text_Editor_TimeAccountDay_GroupName_ToolTip",
                                Collapsed = false,
                                FieldList = new List<SimpleClientEditorFieldDescription>
                                {
                                        new SimpleClientEditorFieldDescription
                                            {
                                                // Hidden identity key. Name below is also marked
                                                // identity and is limited to 0 to 4000 characters.
                                                // StandardType and Resolution each name their
                                                // Specified flag property and take choices and
                                                // identifiers from the same enum type, so index i of
                                                // Values matches index i of ValueIdentifiers.
                                                ResourceTypeName = "LanvoTo.WebTime.Bocif.Account",
                                                FieldName = "Id",
                                                TSValueTypeName = "M3.Shared.Items.TSIdent",
                                                ValueDescription = new IdentValueDescription {Key = "Id",Hidden = true, Label = "Hidden", ToolTip = "Hidden", IsIdentity = true}
                                            },
                                        new SimpleClientEditorFieldDescription
                                            {
                                                ResourceTypeName = "LanvoTo.WebTime.Bocif.Account",
                                                FieldName = "Name",
                                                TSValueTypeName = "M3.Shared.Items.TSString",
                                                ValueDescription = new StringValueDescription
                                                    {
                                                        IsIdentity = true,
                                                        Key = "Name",
                                                        ToolTip = "toolTip",
                                                        Label = "Namn tidkonto",
                                                        Hidden = false,
                                                        Nullable = false,
                                                        DefaultValue = new TSString("defaultValue"),
                                                        MinLen = 0,
                                                        MaxLen = 4000,
                                                        LabelTextId = "Text_Editor_TimeAccountDay_Name",
                                                        ToolTipTextId = "Text_Editor_TimeAccountDay_Name_ToolTip"
                                                    }
                                            },
                                        new SimpleClientEditorFieldDescription
                                            {
                                                ResourceTypeName = "LanvoTo.WebTime.Bocif.Account",
                                                FieldName = "StandardType",
                                                FieldName_IsSpecified = "StandardTypeSpecified",
                                                TSValueTypeName = "M3.Shared.Items.TSEnum",
                                                ValueDescription = new EnumValueDescription
                                                    {
                                                        ToolTip = "toolTip", 
                                                        Label = "Kontotyp", 
                                                        Hidden = false, 
                                                        Nullable = false, 
                                                        Values = new List<string>(LocalizedEnum.GetNames(typeof(StandardAccountType))), 
                                                        ValueIdentifiers = new List<string>(LocalizedEnum.GetIdentifiers(typeof(StandardAccountType))),
                                                        LabelTextId = "Text_Editor_TimeAccountDay_StandardType", 
                                                        ToolTipTextId = "Text_Editor_TimeAccountDay_StandardType_ToolTip" 
                                                    }
                                            },
                                        new SimpleClientEditorFieldDescription
                                            {
                                                ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeAccount",
                                                FieldName = "Resolution",
                                                FieldName_IsSpecified = "ResolutionSpecified",
                                                TSValueTypeName = "M3.Shared.Items.TSEnum",
                                                ValueDescription = new EnumValueDescription
                                                    {
                                                        Key = "Not used",
                                                        ToolTip = "toolTip", 
                                                        Label = "Upplösning", 
                                                        Hidden = true, 
                                                        Nullable = false, 
                                                        Values = new List<string>(LocalizedEnum.GetNames(typeof(TimeAccountResolution))), 
                                                        ValueIdentifiers = new List<string>(LocalizedEnum.GetIdentifiers(typeof(TimeAccountResolution))),
                                                        LabelTextId = "Text_Editor_TimeAccountDay_Resolution", 
                                                        ToolTipTextId = "Text_Editor_TimeAccountDay_Resolution_ToolTip" 
                                                    }
                                            },
                                        new SimpleClientEditorFieldDescription
                                            {
                                                ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeAccount",
                                                FieldName = "Limits.Minimum",
                                                TSValueTypeName = "M3.Shared.Items.TSTimeSpan",
                                                ValueDescription = new TimeSpanValueDescription
                                                    {
                                                        Key = "NOT USED", 
                                                        ToolTip = "toolTip",
                                                        Label = "Min värde", 
                                                        Hidden = false, 
                                                        Nullable = true, 
                                                        Default = new TSTimeSpan(TimeSpan.Zero),
                                                        Min = new TSTimeSpan(TimeSpan.MinValue),
                                                        Max = new TSTimeSpan(TimeSpan.MaxValue)
                                                    }
                                            },
                                        new SimpleClientEditorFieldDescription
                                            {
                                                ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeAccount",
                                                FieldName = "Limits.Maximum",
                                                TSValueTypeName = "M3.Shared.Items.TSTimeSpan",
                                                ValueDescription = new TimeSpanValueDescription
                                                    {
                                                        Key = "NOT USED", 
                                                        ToolTip = "toolTip",
                                                        Label = "Max värde", 
                                                        Hidden = false, 
                                                        Nullable = true, 
                                                        Default = new TSTimeSpan(TimeSpan.Zero),
                                                        Min = new TSTimeSpan(TimeSpan.MinValue),
                                                        Max = new TSTimeSpan(TimeSpan.MaxValue)
                                                    }
                                            }
                                }
                            }
                    },
                ChildEditors = new List<ReferenceValueDescription>(),
                DetailedChildEditors = new List<ReferenceValueDescription>(),
                ActionList = new List<ActionDescription>
                    {
                        new ActionDescription 
                            { 
                                // Four actions, Save, New, Delete and Reload, all with
                                // ActOnPreloaded set. Only New carries a construction relation. It
                                // points to this same register URI with an empty relation list, so
                                // a new account is created in this register with no list
                                // relations.
                                Label = "Spara konto", 
                                LabelTextId = "Text_Editor_TimeAccountDay_Save", 
                                ActOnPreloaded = true, 
                                Group = ActionDescription.ActionGroup.Save 
                            },
                        new ActionDescription 
                            { 
                                Label = "Nytt tidkonto", 
                                LabelTextId = "Text_Editor_TimeAccountDay_New", 
                                ActOnPreloaded = true, 
                                Group = ActionDescription.ActionGroup.New,
                                ConstructionRelations = new List<ConstructionRelation> { new ConstructionRelation{Uri = "LanvoTo.zalnebex.se/RubberBand/TimeDayAccountRegister", ListRelations = new List<Relation>()}}
                            },
                        new ActionDescription 
                            { 
                                Label = "Ta bort", 
                                LabelTextId = "Text_Editor_TimeAccountDay_Delete", 
                                ActOnPreloaded = true, 
                                Group = ActionDescription.ActionGroup.Delete 
                            },
                        new ActionDescription 
                            { 
                                Label = "Ångra", 
                                LabelTextId = "Text_Editor_TimeAccountDay_Reload",
                                ActOnPreloaded = true, 
                                Group = ActionDescription.ActionGroup.Reload 
                            }
                    }
            };

            // Hands out the description built from the configured editor; the editor object itself
            // is not returned.
            return simpleEditor.CreateItemDescription();
        }
    }
}
