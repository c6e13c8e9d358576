/*
 * Builds the client-side editor description used to edit an overtime-relative rule interval: its
 * date condition, its hour range and the schedule interval types it links to. Create first
 * registers four extra types, then fills one SimpleClientEditor with a caption, a default-value
 * hook, a single field group and three actions. It returns what CreateItemDescription makes from
 * that editor. Each field name is a path into an OvertimeRelativeRuleInterval member, such as
 * range.d0 and range.d1.
 */
using PRITANEX.Shared;
using PRITANEX.Shared.Items;
using System;
using System.Collections.Generic;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.Overtime.Relative
{
    public class OvertimeRelativeRuleIntervalEditor
    {
        /// <summary>
        /// uriEditor becomes the editor's ComponentUri. Every call registers the types again and
        /// builds a new editor from scratch, so nothing is shared between calls.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor)
        {
            // The configuration, header, interval and range types are registered with one call
            // each, before any editor object is built.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(OvertimeRelativeRuleConfiguration)});
            RegistrateExtraTypes.Registrate(new Type[] {typeof(LanvoTo.Rule.Overtime.Base.OvertimeRuleConfigurationHeader)});
            RegistrateExtraTypes.Registrate(new Type[] {typeof(OvertimeRelativeRuleInterval)});
            RegistrateExtraTypes.Registrate(new Type[] { typeof(RangeXmlCoded) });

            var editor = new SimpleClientEditor() { ComponentUri = uriEditor };
            editor.Caption = "Övertidsintervall";
            editor.DescriptionName = new StringValueDescription();
            editor.ItemName = new ToItemName(r => { return new TSString("Övertidsintervall"); });
            // The hook expects an OvertimeRelativeRuleInterval. It clears the date condition and
            // the planned-attendance reference, then returns the same instance. Any other object
            // becomes null through the as cast, and the first assignment on it would throw.
            editor.NewDefaultValues = new NewDefaultValues(delegate(object r)
            {
                var a = r as OvertimeRelativeRuleInterval;
                a.condition = null;
                a.IntervalSubTypeIdPlannedAttendance = null;
                return a;
            });
            editor.ResourceTypeName = typeof(OvertimeRelativeRuleInterval).FullName;

            var fieldGroupList = new List<SimpleClientEditorFieldGroup>();
            var fieldGroup = new SimpleClientEditorFieldGroup();
            fieldGroup.GroupName = "Villkor för övertidsintervall";
            fieldGroup.Collapsed = false;
            fieldGroupList.Add(fieldGroup);

            var fieldList = new List<SimpleClientEditorFieldDescription>();
            // This hidden TSInt32 field is marked as the identity, so each row carries dummyId
            // without the user seeing it.
            var field0 = new SimpleClientEditorFieldDescription() { ResourceTypeName = typeof(OvertimeRelativeRuleInterval).FullName, FieldName = "dummyId" ,TSValueTypeName="PRITANEX.Shared.Items.TSInt32" };
            field0.ValueDescription = new Int32ValueDescription() { Hidden = true , IsIdentity=true }; fieldList.Add(field0);

            var field1 = new SimpleClientEditorFieldDescription() { ResourceTypeName = typeof(OvertimeRelativeRuleInterval).FullName, FieldName = "condition" };
            // The named-period reference map lets the date rule refer to named periods rather than
            // only to literal dates.
            field1.FieldName_ReferenceMap = ReferenceMapCollection.NamedPeriodMap;
            field1.TSValueTypeName = "PRITANEX.Shared.Items.TSDateSet";
            field1.ValueDescription = new DateSetValueDescription() { Label = "Datumregel", ToolTip = "Ange för vilka datum som intervalltypen gäller.", NamedDateSetURI = "LanvoTo.zalnebex.se/RubberBand/NamedPeriod" };
            fieldList.Add(field1);

            // Both bounds are limited separately to 0–24 hours. This editor does not compare d0
            // with d1.
            var field21 = new SimpleClientEditorFieldDescription() { ResourceTypeName = typeof(OvertimeRelativeRuleInterval).FullName, FieldName="range.d0" ,TSValueTypeName="PRITANEX.Shared.Items.TSTimeSpan"};
            field21.ValueDescription = new TimeSpanValueDescription() { Label = "Från och med timme",Min = new TSTimeSpan(TimeSpan.FromHours(0) ),Max = new TSTimeSpan(TimeSpan.FromHours(24) ) }; fieldList.Add(field21);

            var field22 = new SimpleClientEditorFieldDescription() { ResourceTypeName = typeof(OvertimeRelativeRuleInterval).FullName, FieldName = "range.d1" ,TSValueTypeName="PRITANEX.Shared.Items.TSTimeSpan"};   
            field22.ValueDescription = new TimeSpanValueDescription() { Label = "Till timme", Min = new TSTimeSpan(TimeSpan.FromHours(0)), Max = new TSTimeSpan(TimeSpan.FromHours(24)) }; fieldList.Add(field22);

            var field5 = new SimpleClientEditorFieldDescription() { ResourceTypeName = typeof(OvertimeRelativeRuleInterval).FullName, FieldName = "IntervalSubTypeIdPlannedAttendance" };
            field5.FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap;
            field5.TSValueTypeName = "PRITANEX.Shared.Items.TSRef";
            // One2Many allows several schedule interval types per interval. The predicate relates
            // this field's value to the referenced type's Id.
            field5.ValueDescription = new ReferenceValueDescription() { Label = "Intervall", One2Many = true, Predicate = new PredicateCollection(new Relation(field5.FieldName, "Id")), ToolTip = "Intervall", Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType" };
            fieldList.Add(field5);

            // The list is attached only after all five fields are added. The group is the only one
            // in the editor.
            fieldGroup.FieldList = fieldList;

            editor.FieldGroupList = fieldGroupList;

            editor.ActionList = new List<ActionDescription>();
            // All three actions set ActOnPreloaded to true.
            editor.ActionList.Add(new ActionDescription() { Group = ActionDescription.ActionGroup.Save, ActOnPreloaded = true, Label = "Spara" });
            editor.ActionList.Add(new ActionDescription() { Group = ActionDescription.ActionGroup.Create, ActOnPreloaded = true, Label = "Nytt villkor" });
            editor.ActionList.Add(new ActionDescription() { Group = ActionDescription.ActionGroup.Delete, ActOnPreloaded = true, Label = "Ta bort" });

            // The caller gets the description built by CreateItemDescription, not the configured
            // editor object itself.
            SimpleClientEditor itemDescription = editor.CreateItemDescription();
            return itemDescription;
        }

    }
}
