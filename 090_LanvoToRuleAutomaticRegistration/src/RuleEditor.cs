/*
 * Builds the client editor description for the rule configuration: one field group with a hidden
 * identity, a free-text description and a reference to a schedule interval type, plus a single
 * save action. `NewDefaultValues` supplies the initial `RuleConfiguration` shown for a new item.
 * The field names are dotted paths into `RuleConfiguration`, so renaming a field there means
 * updating the matching `FieldName` string here. `RuleControl.GetConfigurationEditor` calls
 * `Create` and then sets the text domain on the result.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;

namespace LanvoTo.Rule.Automatic.Registration
{
    public class RuleEditor
    {
        public SimpleClientEditor Create(string uriEditor)
        {

            // The configuration types are passed to `RegistrateExtraTypes` before the description
            // that names them is assembled.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(RuleConfiguration), typeof(RuleConfigurationHeader) });

            SimpleClientEditor scec;
            scec = new SimpleClientEditor();
            scec.ComponentUri = uriEditor;
            scec.Caption = "Automatisk registrering";
            scec.CaptionTextId = "Text_Editor_RuleConfiguration_Caption";
            scec.DescriptionName = new StringValueDescription();
            scec.ItemName = delegate(object iid)
            {
                return new TSString("Regel för automatisk registrering");
            };
            // Defaults are produced only when the referral is null; any non-null referral throws
            // `NotSupportedException`.
            scec.NewDefaultValues = delegate(object refferal)
            {
                if (refferal == null)
                {
                    // The planned attendance id starts as null, so a fresh config selects no
                    // interval type until the user picks one.
                    RuleConfiguration value = new RuleConfiguration
                    {
                        dummyId = 1,
                        Header = new RuleConfigurationHeader
                        {
                            Description = "<Beskrivning>",
                            IntervalSubTypeIdPlannedAttendance = null
                        }
                    };

                    return value;
                }
                throw new NotSupportedException();
            };
            // `ResourceTypeName` ties the editor to the full type name of `RuleConfiguration`,
            // which the field descriptions below repeat.
            scec.ResourceTypeName = typeof(RuleConfiguration).FullName;
            scec.FieldGroupList = new List<SimpleClientEditorFieldGroup>();

            #region SimpleClientEditorFieldGroup

            SimpleClientEditorFieldGroup groupSettings = new SimpleClientEditorFieldGroup();
            groupSettings.GroupName = "Inställningar för automatisk registrering";
            groupSettings.GroupNameTextId = "Text_Editor_RuleConfiguration_GroupName";
            groupSettings.ToolTip = "";
            groupSettings.Collapsed = false;
            groupSettings.FieldList = new List<SimpleClientEditorFieldDescription>();
            scec.FieldGroupList.Add(groupSettings);

            {
                SimpleClientEditorFieldDescription au = new SimpleClientEditorFieldDescription();
                au.ResourceTypeName = typeof(RuleConfiguration).FullName;
                // `dummyId` serves as the hidden identity field, and new items give it 1.
                au.FieldName = "dummyId";
                au.TSValueTypeName = "PRITANEX.Shared.Items.TSInt32";
                au.ValueDescription = new Int32ValueDescription
                {
                    Hidden = true,
                    IsIdentity = true
                };
                groupSettings.FieldList.Add(au);
            }
            {
                SimpleClientEditorFieldDescription au = new SimpleClientEditorFieldDescription();
                au.ResourceTypeName = typeof(RuleConfiguration).FullName;
                // The dotted path addresses `Description` inside the `Header` object.
                au.FieldName = "Header.Description";
                au.TSValueTypeName = "PRITANEX.Shared.Items.TSString";
                au.ValueDescription = new StringValueDescription
                {
                    Label = "Beskrivning",
                    MaxLen = 1024,
                    MinLen = 0,
                    Nullable = true,
                    ToolTip = "Skriv en text som ger bra stöd för minnet!",
                    LabelTextId = "Text_Editor_RuleConfiguration_Header_Description",
                    ToolTipTextId = "Text_Editor_RuleConfiguration_Header_Description_ToolTip"
                };
                groupSettings.FieldList.Add(au);
            }
            {                
                SimpleClientEditorFieldDescription au = new SimpleClientEditorFieldDescription();
                au.ResourceTypeName = typeof(RuleConfiguration).FullName;
                au.FieldName = "Header.IntervalSubTypeIdPlannedAttendance";
                // This is the same map that `AutomaticRegistrationRule.ReMapReferences` uses to
                // translate the stored id.
                au.FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap;
                au.TSValueTypeName = "PRITANEX.Shared.Items.TSRef";
                au.ValueDescription = new ReferenceValueDescription
                {
                    Label = "Planerad närvaro",
                    One2Many = true,
                    Predicate = new PredicateCollection(new Relation[] { new Relation("Header.IntervalSubTypeIdPlannedAttendance", "Id") }),
                    ToolTip = "Intervalltyp som används vid planering av närvaro.",
                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                    LabelTextId = "Text_Editor_RuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance",
                    ToolTipTextId = "Text_Editor_RuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance_ToolTip"
                };
                groupSettings.FieldList.Add(au);
            }
            #endregion SimpleClientEditorFieldGroup

            // The single action is Save, marked to act on preloaded data.
            scec.ActionList = new List<ActionDescription>() {
                    new ActionDescription {Label="Spara",LabelTextId="Text_Editor_RuleConfiguration_Save",Group=ActionDescription.ActionGroup.action,ActOnPreloaded=true}
                };

            // `Create` returns what `CreateItemDescription` yields rather than the local `scec`
            // itself.
            return scec.CreateItemDescription();
        }
    }
}
