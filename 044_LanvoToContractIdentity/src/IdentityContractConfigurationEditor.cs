/*
 * Builds and returns the client editor description for an IdentityContractConfiguration. Create
 * first registers the configuration type and several related option types, then fills a
 * SimpleClientEditor with a caption, a naming delegate, a default-value factory and six field
 * groups. Each field is a description holding a dotted field name, a value type name, a label and
 * tooltip pair, and for time spans and decimals a min, max and sometimes default. Two fields are
 * lists: their children come from the static delegates below, and the caller supplies their child
 * editors. These are also listed in DetailedChildEditors, a Save action is added, and the finished
 * editor is converted through CreateItemDescription.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;

namespace LanvoTo.Contract.Identity
{
    /// <summary>
    /// Class for creating an editor for IdentityContractConfigurations
    /// </summary>
    public class IdentityContractConfigurationEditor
    {
        /// <summary>
        /// delegate for mapping an object to its name
        /// </summary>
        private static ToItemName toName = (r) => { return new PRITANEX.Shared.Items.TSString("Avtalstinställning"); };

        /// <summary>
        /// delegate for creating an object with default values
        /// </summary>
        private static NewDefaultValues create = (r) => { return IdentityContractConfiguration.Default as IItem; };

        /// <summary>
        /// delegate determining which object that are children to the object
        /// </summary>
        private static GetChildValues childValueDifferentCostCenter = (r) =>
        {
            // Produces the child list for the differentCostCenterAccounts field. It returns a new
            // List<object> holding the member's elements in their original order, or an empty list
            // when the member is null. The argument r must be an IdentityContractConfiguration;
            // any other type makes the as-cast null, and reading the member then throws
            // NullReferenceException. Since a fresh list is built, adding or removing entries in
            // the result leaves the configuration's own collection unchanged, but the elements are
            // the same objects.
            List<object> differentCostCenterAccounts = new List<object>();
            // A null member is handled like an empty one, so the editor always gets a list back
            // and never a null.
            if (!Object.ReferenceEquals((r as IdentityContractConfiguration).differentCostCenterAccounts, null))
            {
                foreach (DifferentCostCenterAccount item in (r as IdentityContractConfiguration).differentCostCenterAccounts)
                {
                    // Each account is added one at a time, so a member with three accounts gives a
                    // three-element list in the same order.
                    differentCostCenterAccounts.Add(item);
                }
            }
            // Returned to whatever calls the GetChildValues delegate for the cost-center list
            // field set up further down.
            return differentCostCenterAccounts;
        };

        /// <summary>
        /// delegate determining which object that are children to the object
        /// </summary>
        private static GetChildValues childValueMatchingAccounts = (r) =>
        {
            // Follows the same pattern as the cost-center delegate, but for the accountList
            // member, whose elements are read as ProjectAccount. It is wired to the accountList
            // field in the project account matching group. Again r must be an
            // IdentityContractConfiguration, and the result is a fresh List<object>.
            List<object> accounts = new List<object>();
            // When accountList is null, the loop is skipped and an empty list is returned.
            if (!Object.ReferenceEquals((r as IdentityContractConfiguration).accountList, null) && !Object.ReferenceEquals((r as IdentityContractConfiguration).accountList, null))
            {
                foreach (ProjectAccount item in (r as IdentityContractConfiguration).accountList)
                {
                    // The references are copied into the new list, so the caller can change the
                    // list without touching the configuration.
                    accounts.Add(item);
                }
            }
            // Used as the GetChildValues delegate of the accountList field description.
            return accounts;
        };
        
        /// <summary>
        /// create a clientEditorDescription of an IdentityContractConfiguration
        /// </summary>
        /// <param name="uriEditor">the uri to the editor</param>
        /// <param name="differentCostCenterAccountListEditor">the editor for the list of accounts booked on a different cost center</param>
        /// <param name="projectAccountListEditor">the editor for the list of project accounts</param>
        /// <returns>the description of the editor</returns>
        public SimpleClientEditor Create(string uriEditor, SimpleClientEditor differentCostCenterAccountListEditor, SimpleClientEditor projectAccountListEditor)
        {
            // Register types used in listEditors
            RegistrateExtraTypes.Registrate(new Type[] { typeof(IdentityContractConfiguration) });
            // Each type is registered in its own call, and these calls run again on every call of
            // Create. To add another related type, add another call of the same form.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(RegistrationOptionsXMLCoded) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(IdentityContractConfigurationWorkHours) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(IdentitiyContractRegistrationToleranceInterval) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(ToleranceRange) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(WorkDayOptionsXMLCoded) });

            // The top-level editor. Every property set below is read later by
            // CreateItemDescription, so all of them must be set before that call at the end.
            SimpleClientEditor editor = new SimpleClientEditor();
            editor.ComponentUri = uriEditor;
            // The pattern seen here repeats throughout: a literal text is paired with a text id,
            // here CaptionTextId, and the same pairing is used for labels, tooltips and group
            // names.
            editor.Caption = "Avtalsinställningar";
            editor.CaptionTextId = "Text_Editor_Caption";
            // The description name uses a plain string value description, which matches the
            // TSString that the ItemName delegate returns.
            editor.DescriptionName = new PRITANEX.Shared.Items.StringValueDescription();
            // toName ignores its argument and always returns the same fixed TSString, so every
            // configuration is shown under one name.
            editor.ItemName = toName;
            // create returns IdentityContractConfiguration.Default passed through an as-cast to
            // IItem; if Default were not an IItem, the factory would return null.
            editor.NewDefaultValues = create;
            // This string is the full name of IdentityContractConfiguration. The same string is
            // repeated in every field description below. The compiler does not check strings, so
            // renaming the class means changing each copy by hand.
            editor.ResourceTypeName = "LanvoTo.Contract.Identity.IdentityContractConfiguration";

            // Six groups are built, each inside its own brace block. The blocks let the local
            // names fieldGroup and simpleClientEditorFieldList be reused without clashing. Groups
            // are appended in the order the blocks appear.
            List<SimpleClientEditorFieldGroup> fieldGroupList = new List<SimpleClientEditorFieldGroup>();
            {
                // The first group collects the options for matching registrations to work
                // intervals, plus the weekly work hours field and a related calculation flag.
                SimpleClientEditorFieldGroup fieldGroup = new SimpleClientEditorFieldGroup();
                fieldGroup.GroupName = "Inställningar för matchning av registreringar till arbetspass";
                fieldGroup.GroupNameTextId = "Text_Editor_RegistrationSettings";
                fieldGroup.ToolTip = "";
                fieldGroup.ToolTipTextId = "Text_Editor_ToolTipRegistrationSettings";
                // Collapsed is false for all six groups in this method.
                fieldGroup.Collapsed = false;

                List<SimpleClientEditorFieldDescription> simpleClientEditorFieldList = new List<SimpleClientEditorFieldDescription>();
                SimpleClientEditorFieldDescription descrId = new SimpleClientEditorFieldDescription();
                descrId.ResourceTypeName = "LanvoTo.Contract.Identity.IdentityContractConfiguration";
                // The dummyId field carries the identity of the item. It is hidden and flagged
                // IsIdentity, so it holds a key and is not shown as a visible input.
                descrId.FieldName = "dummyId";
                // The value type is given as a fully qualified name string. It must name the TS
                // type that matches the value description below, here an Int32 description.
                descrId.TSValueTypeName = "M3.Shared.Items.TSInt32";
                PRITANEX.Shared.Items.Int32ValueDescription id1 = new PRITANEX.Shared.Items.Int32ValueDescription();
                id1.Hidden = true;
                id1.IsIdentity = true;
                descrId.ValueDescription = id1;
                simpleClientEditorFieldList.Add(descrId);

                SimpleClientEditorFieldDescription descr1 = new SimpleClientEditorFieldDescription();
                descr1.ResourceTypeName = "LanvoTo.Contract.Identity.IdentityContractConfiguration";
                // The dotted field name reaches the MinimumTimeBetweenRegistrations member through
                // RegistrationOptions. The other RegistrationOptions fields in this group follow
                // the same form.
                descr1.FieldName = "RegistrationOptions.MinimumTimeBetweenRegistrations";
                descr1.TSValueTypeName = "M3.Shared.Items.TSTimeSpan";
                PRITANEX.Shared.Items.TimeSpanValueDescription span1 = new PRITANEX.Shared.Items.TimeSpanValueDescription();
                span1.Label = "Min. tid mellan registreringar";
                span1.LabelTextId = "Text_Editor_MinimumTimeBetweenRegistrations";
                span1.ToolTip = "Parametern anger hur lång tid det måste vara mellan två registreringar för att dom skall betraktas som två olika registreringar.\nRegistreringar som ligger närmare varandra i tiden kommer att betraktas som en registrering.";
                span1.ToolTipTextId = "Text_Editor_ToolTipMinimumTimeBetweenRegistrations";
                // The allowed range is 0 to 900 seconds, that is 0 to 15 minutes. A value of 20
                // minutes falls above Max.
                span1.Min = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromSeconds(0));
                span1.Max = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromSeconds(900));
                descr1.ValueDescription = span1;
                simpleClientEditorFieldList.Add(descr1);

                SimpleClientEditorFieldDescription descr2 = new SimpleClientEditorFieldDescription();
                descr2.ResourceTypeName = "LanvoTo.Contract.Identity.IdentityContractConfiguration";
                // The RangeBeforeInterval field has a time span description with no default set.
                descr2.FieldName = "RegistrationOptions.RangeBeforeInterval";
                descr2.TSValueTypeName = "M3.Shared.Items.TSTimeSpan";
                PRITANEX.Shared.Items.TimeSpanValueDescription span2 = new PRITANEX.Shared.Items.TimeSpanValueDescription();
                span2.Label = "Intervall före planerat intervall";
                span2.LabelTextId = "Text_Editor_RangeBeforeInterval";
                span2.ToolTip = "Parametern anger hur lång tid före ett planerat intervall som registreringar kan komma. Dvs. om registreringarna kommer tidigare så kommer de ej betraktas som att de tillhör det planerade intervallet.";
                span2.ToolTipTextId = "Text_Editor_ToolTipRangeBeforeInterval";
                // The allowed range is 1 to 12 hours. A value of 30 minutes is below Min, and 13
                // hours is above Max.
                span2.Min = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(1));
                span2.Max = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(12));
                descr2.ValueDescription = span2;
                simpleClientEditorFieldList.Add(descr2);

                SimpleClientEditorFieldDescription descr3 = new SimpleClientEditorFieldDescription();
                descr3.ResourceTypeName = "LanvoTo.Contract.Identity.IdentityContractConfiguration";
                // The RangeAfterInterval field uses the same 1 to 12 hour range as
                // RangeBeforeInterval.
                descr3.FieldName = "RegistrationOptions.RangeAfterInterval";
                descr3.TSValueTypeName = "M3.Shared.Items.TSTimeSpan";
                PRITANEX.Shared.Items.TimeSpanValueDescription span3 = new PRITANEX.Shared.Items.TimeSpanValueDescription();
                span3.Label = "Intervall efter planerat intervall";
                span3.LabelTextId = "Text_Editor_RangeAfterInterval";
                // This tooltip breaks its lines with \r\n, while the first tooltip in the group
                // uses \n alone.
                span3.ToolTip = "Parametern anger hur lång tid efter ett \r\nplanerat intervall som registreringar kan \r\nkomma.\r\nDvs. om registreringarna kommer senare \r\nså kommer de ej betraktas som att de tillhör\r\ndet planerade intervallet.";
                span3.ToolTipTextId = "Text_Editor_ToolTipRangeAfterInterval";
                span3.Min = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(1));
                span3.Max = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(12));
                descr3.ValueDescription = span3;
                simpleClientEditorFieldList.Add(descr3);

                SimpleClientEditorFieldDescription descrRangeAfterRegistration = new SimpleClientEditorFieldDescription();
                descrRangeAfterRegistration.ResourceTypeName = "LanvoTo.Contract.Identity.IdentityContractConfiguration";
                // The RangeAfterRegistration field, still under RegistrationOptions.
                descrRangeAfterRegistration.FieldName = "RegistrationOptions.RangeAfterRegistration";
                descrRangeAfterRegistration.TSValueTypeName = "M3.Shared.Items.TSTimeSpan";
                PRITANEX.Shared.Items.TimeSpanValueDescription spanRangeAfterRegistration = new PRITANEX.Shared.Items.TimeSpanValueDescription();
                spanRangeAfterRegistration.Label = "Tid efter registrering";
                spanRangeAfterRegistration.LabelTextId = "Text_Editor_RangeAfterRegistration";
                spanRangeAfterRegistration.ToolTip = "Parametern anger hur lång tid efter en registrering - som inte hör till ett planerat intervall - \r\nen ny registrering kan komma för att betraktas som att dom hör ihop, dvs. att det är den första \r\nregistreringens utstämpling.";
                spanRangeAfterRegistration.ToolTipTextId = "Text_Editor_ToolTipRangeAfterRegistration";
                // The allowed range is 1 to 20 hours, wider than the 12 hour upper bound of the
                // two interval ranges above. For example, 15 hours is accepted here but would be
                // rejected for RangeAfterInterval.
                spanRangeAfterRegistration.Min = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(1));
                spanRangeAfterRegistration.Max = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(20));
                descrRangeAfterRegistration.ValueDescription = spanRangeAfterRegistration;
                simpleClientEditorFieldList.Add(descrRangeAfterRegistration);

                SimpleClientEditorFieldDescription descr6 = new SimpleClientEditorFieldDescription();
                descr6.ResourceTypeName = "LanvoTo.Contract.Identity.IdentityContractConfiguration";
                // This field reaches WorkHoursPerWeek through the
                // IdentityContractConfigurationWorkHours member and uses a decimal value type
                // instead of a time span.
                descr6.FieldName = "IdentityContractConfigurationWorkHours.WorkHoursPerWeek";
                descr6.TSValueTypeName = "M3.Shared.Items.TSDecimal";
                DecimalValueDescription dwd = new DecimalValueDescription();
                dwd.Label = "Arbetstid per vecka";
                dwd.LabelTextId = "Text_Editor_WorkHoursPerWeek";
                dwd.ToolTip = "";
                dwd.ToolTipTextId = "Text_Editor_ToolTipWorkHoursPerWeek";
                // The value must lie between 0 and 80 and defaults to 40. The default 40 sits
                // inside the range, and a value such as 37.5 is allowed because the type is
                // decimal.
                dwd.Min = new PRITANEX.Shared.Items.TSDecimal(0);
                dwd.Max = new PRITANEX.Shared.Items.TSDecimal(80);
                dwd.Default = new PRITANEX.Shared.Items.TSDecimal(40);
                descr6.ValueDescription = dwd;
                simpleClientEditorFieldList.Add(descr6);
                // A bool field under RegistrationOptions. It is placed in this first group, not in
                // the tolerance groups, and defaults to false.
                SimpleClientEditorFieldDescription tolAct2 = new SimpleClientEditorFieldDescription();
                tolAct2.ResourceTypeName = "LanvoTo.Contract.Identity.IdentityContractConfiguration";
                tolAct2.FieldName = "RegistrationOptions.ActivateCalcFromFirstWP";
                tolAct2.TSValueTypeName = "M3.Shared.Items.TSBool";
                PRITANEX.Shared.Items.BoolValueDescription tolActDescr2 = new BoolValueDescription();
                tolActDescr2.Default = new TSBool(false);
                tolActDescr2.Hidden = false;
                tolActDescr2.IsIdentity = false;
                // The label text names the after-registration time and the after-interval time,
                // tying this flag to the RangeAfterRegistration and RangeAfterInterval fields
                // above. The tooltip repeats the label.
                tolActDescr2.Label = "Beräkna från start av första arbetspass på aktuellt dygn (skriver över tid efter reg & tid efter interval)";
                tolActDescr2.LabelTextId = "Text_Editor_ActivateCalcFromFirstWP";
                tolActDescr2.ToolTip = "Beräkna från start av första arbetspass på aktuellt dygn (skriver över tid efter reg & tid efter interval)";
                tolActDescr2.ToolTipTextId = "Text_Editor_ToolTipActivateCalcFromFirstWP";
                tolAct2.ValueDescription = tolActDescr2;
                simpleClientEditorFieldList.Add(tolAct2);


                // The group receives its field list only after all fields have been added, and is
                // then appended to the group list.
                fieldGroup.FieldList = simpleClientEditorFieldList;
                fieldGroupList.Add(fieldGroup);
            }
            {
                // The second group holds the tolerance settings for the start of a work interval.
                // These are the fields under RegistrationToleranceInterval.T0.
                SimpleClientEditorFieldGroup fieldGroup = new SimpleClientEditorFieldGroup();
                fieldGroup.GroupName = "Tolerans vid registrering arbetspassets början";
                fieldGroup.GroupNameTextId = "Text_Editor_ToleranceIntervalT0GroupName";
                fieldGroup.ToolTip = "Anger hur mycket en stämpling får avvika från schemalagd tid.";
                fieldGroup.ToolTipTextId = "Text_Editor_ToolTipToleranceIntervalT0GroupName";
                fieldGroup.Collapsed = false;

                List<SimpleClientEditorFieldDescription> simpleClientEditorFieldList = new List<SimpleClientEditorFieldDescription>();

                // The IsActive flag of RegistrationToleranceInterval defaults to false. It is the
                // only bool in this group and sits before the two T0 spans.
                SimpleClientEditorFieldDescription tolAct = new SimpleClientEditorFieldDescription();
                tolAct.ResourceTypeName = "LanvoTo.Contract.Identity.IdentityContractConfiguration";
                tolAct.FieldName = "RegistrationToleranceInterval.IsActive";
                tolAct.TSValueTypeName = "M3.Shared.Items.TSBool";
                PRITANEX.Shared.Items.BoolValueDescription tolActDescr = new BoolValueDescription();
                tolActDescr.Default = new TSBool(false);
                tolActDescr.Hidden = false;
                tolActDescr.IsIdentity = false;
                tolActDescr.Label = "Aktivera tolerans";
                tolActDescr.LabelTextId = "Text_Editor_ToleranceIntervalIsActive";
                tolActDescr.ToolTip = "Anger om tolerans används eller ej";
                tolActDescr.ToolTipTextId = "Text_Editor_ToolTipToleranceIntervalIsActive";
                tolAct.ValueDescription = tolActDescr;
                simpleClientEditorFieldList.Add(tolAct);

                SimpleClientEditorFieldDescription descr6 = new SimpleClientEditorFieldDescription();
                descr6.ResourceTypeName = "LanvoTo.Contract.Identity.IdentityContractConfiguration";
                // The T0.minus span is entered as a time span.
                descr6.FieldName = "RegistrationToleranceInterval.T0.minus";
                descr6.TSValueTypeName = "M3.Shared.Items.TSTimeSpan";
                PRITANEX.Shared.Items.TimeSpanValueDescription span3 = new PRITANEX.Shared.Items.TimeSpanValueDescription();
                span3.Label = "Tid före schema";
                span3.LabelTextId = "Text_Editor_ToleranceIntervalT0Minus";
                span3.ToolTip = "Parametern anger längden på intervallet före schemalagd start, inom vilket stämplingar tolkas som om dom hade gjorts exakt på tid.";
                span3.ToolTipTextId = "Text_Editor_ToolTipToleranceIntervalT0Minus";
                // The range is 0 to 60 minutes. The minimum is written as FromHours(0) while the
                // next field writes FromMinutes(0); both are a zero TimeSpan, so the two ranges
                // are the same.
                span3.Min = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(0));
                span3.Max = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromMinutes(60));
                descr6.ValueDescription = span3;
                simpleClientEditorFieldList.Add(descr6);

                SimpleClientEditorFieldDescription descr7 = new SimpleClientEditorFieldDescription();
                descr7.ResourceTypeName = "LanvoTo.Contract.Identity.IdentityContractConfiguration";
                // The T0.plus span uses the same 0 to 60 minute range as T0.minus, for example 10
                // minutes.
                descr7.FieldName = "RegistrationToleranceInterval.T0.plus";
                descr7.TSValueTypeName = "M3.Shared.Items.TSTimeSpan";
                PRITANEX.Shared.Items.TimeSpanValueDescription span4 = new PRITANEX.Shared.Items.TimeSpanValueDescription();
                span4.Label = "Tid efter schema";
                span4.LabelTextId = "Text_Editor_ToleranceIntervalT0Plus";
                span4.ToolTip = "Parametern anger längden på intervallet efter schemalagd start, inom vilket stämplingar tolkas som om dom hade gjorts exakt på tid.";
                span4.ToolTipTextId = "Text_Editor_ToolTipToleranceIntervalT0Plus";
                span4.Min = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromMinutes(0));
                span4.Max = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromMinutes(60));
                descr7.ValueDescription = span4;
                simpleClientEditorFieldList.Add(descr7);

                fieldGroup.FieldList = simpleClientEditorFieldList;
                fieldGroupList.Add(fieldGroup);
            }
            {
                // The third group covers the end of a work interval, under
                // RegistrationToleranceInterval.T1. It has no IsActive field of its own; the
                // IsActive flag in the T0 group belongs to the same RegistrationToleranceInterval
                // member.
                SimpleClientEditorFieldGroup fieldGroup = new SimpleClientEditorFieldGroup();
                fieldGroup.GroupName = "Tolerans vid registrering arbetspassets slut";
                fieldGroup.GroupNameTextId = "Text_Editor_ToleranceIntervalT1GroupName";
                fieldGroup.ToolTip = "Anger hur mycket en stämpling får avvika från schemalagd tid.";
                fieldGroup.ToolTipTextId = "Text_Editor_ToolTipToleranceIntervalT1GroupName";
                fieldGroup.Collapsed = false;
                
                List<SimpleClientEditorFieldDescription> simpleClientEditorFieldList = new List<SimpleClientEditorFieldDescription>();

                // In this group T1.plus is added before T1.minus, the reverse of the T0 group's
                // order.
                SimpleClientEditorFieldDescription descr8 = new SimpleClientEditorFieldDescription();
                descr8.ResourceTypeName = "LanvoTo.Contract.Identity.IdentityContractConfiguration";
                descr8.FieldName = "RegistrationToleranceInterval.T1.plus";
                descr8.TSValueTypeName = "M3.Shared.Items.TSTimeSpan";
                PRITANEX.Shared.Items.TimeSpanValueDescription span5 = new PRITANEX.Shared.Items.TimeSpanValueDescription();
                span5.Label = "Tid före schema";
                span5.LabelTextId = "Text_Editor_ToleranceIntervalT1Plus";
                span5.ToolTip = "Parametern anger längden på intervallet före schemalagd slut, inom vilket stämplingar tolkas som om dom hade gjorts exakt på tid.";
                span5.ToolTipTextId = "Text_Editor_ToolTipToleranceIntervalT1Plus";
                // The range is 0 to 60 minutes, with the same zero written as FromHours(0), as in
                // the T0 group.
                span5.Min = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(0));
                span5.Max = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromMinutes(60));
                descr8.ValueDescription = span5;
                simpleClientEditorFieldList.Add(descr8);

                SimpleClientEditorFieldDescription descr9 = new SimpleClientEditorFieldDescription();
                descr9.ResourceTypeName = "LanvoTo.Contract.Identity.IdentityContractConfiguration";
                // The T1.minus span uses the same 0 to 60 minute range.
                descr9.FieldName = "RegistrationToleranceInterval.T1.minus";
                descr9.TSValueTypeName = "M3.Shared.Items.TSTimeSpan";
                PRITANEX.Shared.Items.TimeSpanValueDescription span6 = new PRITANEX.Shared.Items.TimeSpanValueDescription();
                span6.Label = "Tid efter schema";
                span6.LabelTextId = "Text_Editor_ToleranceIntervalT1Minus";
                span6.ToolTip = "Parametern anger längden på intervallet efter schemalagt slut, inom vilket stämplingar tolkas som om dom hade gjorts exakt på tid.";
                span6.ToolTipTextId = "Text_Editor_ToolTipToleranceIntervalT1Minus";
                span6.Min = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromMinutes(0));
                span6.Max = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromMinutes(60));
                descr9.ValueDescription = span6;
                simpleClientEditorFieldList.Add(descr9);

                fieldGroup.FieldList = simpleClientEditorFieldList;
                fieldGroupList.Add(fieldGroup);
            }
            {
                // The fourth group holds only the list of cost-center accounts. It sets literal
                // texts but no GroupNameTextId or ToolTipTextId.
                SimpleClientEditorFieldGroup fieldGroup = new SimpleClientEditorFieldGroup();
                fieldGroup.GroupName = "Konton som bokas på avvikande kostnadsställe";
                fieldGroup.ToolTip = "";
                fieldGroup.Collapsed = false;

                List<SimpleClientEditorFieldDescription> simpleClientEditorFieldList = new List<SimpleClientEditorFieldDescription>();
                SimpleClientEditorFieldDescription descrDifferentCostCenterAccount = new SimpleClientEditorFieldDescription();
                descrDifferentCostCenterAccount.ResourceTypeName = "LanvoTo.Contract.Identity.IdentityContractConfiguration";
                // The field is typed TSItemList, so its value is a list of child items rather than
                // a single value.
                descrDifferentCostCenterAccount.FieldName = "differentCostCenterAccounts";
                descrDifferentCostCenterAccount.TSValueTypeName = "M3.Shared.Items.TSItemList";
                // The reference value description is hidden and carries an empty
                // PredicateCollection. The list is reached through the child editor, not through
                // an input of its own.
                ReferenceValueDescription refDescr = new ReferenceValueDescription();
                refDescr.Hidden = true;
                refDescr.Predicate = new PredicateCollection();
                descrDifferentCostCenterAccount.ValueDescription = refDescr;
                // Here the key equals the field name. The same key string is used by the first
                // DetailedChildEditors entry below, so a change to one should be made to the other
                // as well.
                descrDifferentCostCenterAccount.KeyValueList = "differentCostCenterAccounts";
                // The child values come from childValueDifferentCostCenter, which returns an empty
                // list when the configuration's list is null.
                descrDifferentCostCenterAccount.GetChildValues = childValueDifferentCostCenter;
                // The caller's editor is stored as given. Its ComponentUri is read later, when
                // DetailedChildEditors is built.
                descrDifferentCostCenterAccount.ChildEditor = differentCostCenterAccountListEditor;
                simpleClientEditorFieldList.Add(descrDifferentCostCenterAccount);

                fieldGroup.FieldList = simpleClientEditorFieldList;
                fieldGroupList.Add(fieldGroup);
            }
            {
                SimpleClientEditorFieldGroup fieldGroup = new SimpleClientEditorFieldGroup();
                // The fifth group matches result accounts to project accounts. It holds three
                // storage flags and the accountList field, and sets no text ids.
                fieldGroup.GroupName = "Matchning av resultatkonton till projektkonton";
                fieldGroup.ToolTip = "";
                fieldGroup.Collapsed = false;

                List<SimpleClientEditorFieldDescription> simpleClientEditorFieldList = new List<SimpleClientEditorFieldDescription>();

                SimpleClientEditorFieldDescription descrisST1 = new SimpleClientEditorFieldDescription();
                descrisST1.ResourceTypeName = "LanvoTo.Contract.Identity.IdentityContractConfiguration";
                // This is the first of three bool flags, each defaulting to false. Each is its own
                // independent field here; this description sets no rule between them.
                descrisST1.FieldName = "StoreIntervalWithAllAccounts";
                descrisST1.TSValueTypeName = "M3.Shared.Items.TSBool";
                PRITANEX.Shared.Items.BoolValueDescription isST1 = new BoolValueDescription();
                isST1.Label = "Spara alla konton med projektinformation";
                isST1.ToolTip = "";
                isST1.Default = new TSBool(false);
                descrisST1.ValueDescription = isST1;
                simpleClientEditorFieldList.Add(descrisST1);
                SimpleClientEditorFieldDescription descrisST2 = new SimpleClientEditorFieldDescription();
                descrisST2.ResourceTypeName = "LanvoTo.Contract.Identity.IdentityContractConfiguration";
                // The second flag's label refers to the accounts in the list below, meaning the
                // accountList field in this group.
                descrisST2.FieldName = "StoreIntervalWithAllAccountsInAccountList";
                descrisST2.TSValueTypeName = "M3.Shared.Items.TSBool";
                PRITANEX.Shared.Items.BoolValueDescription isST2 = new BoolValueDescription();
                isST2.Label = "Spara kontona i listan nedan med projektinformation";
                isST2.ToolTip = "";
                isST2.Default = new TSBool(false);
                descrisST2.ValueDescription = isST2;
                simpleClientEditorFieldList.Add(descrisST2);
                SimpleClientEditorFieldDescription descrisST3 = new SimpleClientEditorFieldDescription();
                descrisST3.ResourceTypeName = "LanvoTo.Contract.Identity.IdentityContractConfiguration";
                // The third flag's label also refers to that list, but for all accounts except the
                // listed ones.
                descrisST3.FieldName = "StoreIntervalWithAllAccountsButAccountsInAccountList";
                descrisST3.TSValueTypeName = "M3.Shared.Items.TSBool";
                PRITANEX.Shared.Items.BoolValueDescription isST3 = new BoolValueDescription();
                isST3.Label = "Spara alla konton med projektinformation utom kontona i listan nedan";
                isST3.ToolTip = "";
                isST3.Default = new TSBool(false);
                descrisST3.ValueDescription = isST3;
                simpleClientEditorFieldList.Add(descrisST3);
                
                SimpleClientEditorFieldDescription descr11 = new SimpleClientEditorFieldDescription();
                descr11.ResourceTypeName = "LanvoTo.Contract.Identity.IdentityContractConfiguration";
                // The field name is accountList, but its key is projectAccountList. The key, not
                // the field name, is what the second DetailedChildEditors entry repeats.
                descr11.FieldName = "accountList";
                descr11.TSValueTypeName = "M3.Shared.Items.TSItemList";
                ReferenceValueDescription refDescr2 = new ReferenceValueDescription();
                refDescr2.Hidden = true;
                refDescr2.Predicate = new PredicateCollection();
                descr11.ValueDescription = refDescr2;
                // Keep this key equal to the KeyValueList of the second DetailedChildEditors entry
                // when either is renamed.
                descr11.KeyValueList = "projectAccountList";
                // The child values come from childValueMatchingAccounts, and the caller's project
                // account editor edits them.
                descr11.GetChildValues = childValueMatchingAccounts;
                descr11.ChildEditor = projectAccountListEditor; 
                simpleClientEditorFieldList.Add(descr11);

                fieldGroup.FieldList = simpleClientEditorFieldList;
                fieldGroupList.Add(fieldGroup);
            }
            {
                SimpleClientEditorFieldGroup fieldGroup = new SimpleClientEditorFieldGroup();
                // The last group holds the WorkDayOptions limits. Each of its four spans has a
                // default inside its range.
                fieldGroup.GroupName = "Håltimme, Dygns- och veckovila";
                fieldGroup.GroupNameTextId = "Text_Editor_MaxAndMinLengthsGroupName";
                fieldGroup.ToolTip = "";
                fieldGroup.ToolTipTextId = "Text_Editor_ToolTipMaxAndMinLengthsGroupName";
                fieldGroup.Collapsed = false;

                List<SimpleClientEditorFieldDescription> simpleClientEditorFieldList = new List<SimpleClientEditorFieldDescription>();

                SimpleClientEditorFieldDescription descr14 = new SimpleClientEditorFieldDescription();
                descr14.ResourceTypeName = "LanvoTo.Contract.Identity.IdentityContractConfiguration";
                descr14.FieldName = "WorkDayOptions.MaxFreePeriodDuringWorkDay";
                descr14.TSValueTypeName = "M3.Shared.Items.TSTimeSpan";
                PRITANEX.Shared.Items.TimeSpanValueDescription span9 = new PRITANEX.Shared.Items.TimeSpanValueDescription();
                span9.Label = "Max längd håltimme";
                span9.LabelTextId = "Text_Editor_MaxAndMinLengthsMaxFreePeriodDuringWorkDay";
                span9.ToolTip = "";
                span9.ToolTipTextId = "Text_Editor_ToolTipMaxAndMinLengthsMaxFreePeriodDuringWorkDay";
                span9.Min = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(0));
                // The range is 0 to 4 hours with a default of 2 hours.
                span9.Max = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(4));
                span9.Default = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(2));
                descr14.ValueDescription = span9;
                simpleClientEditorFieldList.Add(descr14);

                SimpleClientEditorFieldDescription descr15 = new SimpleClientEditorFieldDescription();
                descr15.ResourceTypeName = "LanvoTo.Contract.Identity.IdentityContractConfiguration";
                descr15.FieldName = "WorkDayOptions.MaxWorkDayLength";
                descr15.TSValueTypeName = "M3.Shared.Items.TSTimeSpan";
                PRITANEX.Shared.Items.TimeSpanValueDescription span10 = new PRITANEX.Shared.Items.TimeSpanValueDescription();
                span10.Label = "Max längd arbetspass";
                span10.LabelTextId = "Text_Editor_MaxAndMinLengthsMaxWorkDayLength";
                span10.ToolTip = "";
                span10.ToolTipTextId = "Text_Editor_ToolTipMaxAndMinLengthsMaxWorkDayLength";
                span10.Min = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(0));
                // The range is 0 to 40 hours with a default of 13 hours. Because the upper limit
                // goes past 24 hours, this value is not confined to one day.
                span10.Max = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(40));
                span10.Default = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(13));
                descr15.ValueDescription = span10;
                simpleClientEditorFieldList.Add(descr15);

                SimpleClientEditorFieldDescription descr16 = new SimpleClientEditorFieldDescription();
                descr16.ResourceTypeName = "LanvoTo.Contract.Identity.IdentityContractConfiguration";
                descr16.FieldName = "WorkDayOptions.MinDailyRestingPeriod";
                descr16.TSValueTypeName = "M3.Shared.Items.TSTimeSpan";
                PRITANEX.Shared.Items.TimeSpanValueDescription span11 = new PRITANEX.Shared.Items.TimeSpanValueDescription();
                span11.Label = "Min längd dygnsvila";
                span11.LabelTextId = "Text_Editor_MaxAndMinLengthsMinDailyRestingPeriod";
                span11.ToolTip = "";
                span11.ToolTipTextId = "Text_Editor_ToolTipMaxAndMinLengthsMinDailyRestingPeriod";
                span11.Min = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(0));
                // The range is 0 to 24 hours with a default of 11 hours.
                span11.Max = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(24));
                span11.Default = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(11));
                descr16.ValueDescription = span11;
                simpleClientEditorFieldList.Add(descr16);

                SimpleClientEditorFieldDescription descr17 = new SimpleClientEditorFieldDescription();
                descr17.ResourceTypeName = "LanvoTo.Contract.Identity.IdentityContractConfiguration";
                descr17.FieldName = "WorkDayOptions.MinWeeklyRestPeriod";
                descr17.TSValueTypeName = "M3.Shared.Items.TSTimeSpan";
                PRITANEX.Shared.Items.TimeSpanValueDescription span12 = new PRITANEX.Shared.Items.TimeSpanValueDescription();
                span12.Label = "Min längd veckovila";
                span12.LabelTextId = "Text_Editor_MaxAndMinLengthsMinWeeklyRestPeriod";
                span12.ToolTip = "";
                span12.ToolTipTextId = "Text_Editor_ToolTipMaxAndMinLengthsMinWeeklyRestPeriod";
                span12.Min = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(0));
                // The range is 0 to 100 hours with a default of 36 hours, so a 48 hour weekly rest
                // is allowed and 120 is not.
                span12.Max = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(100));
                span12.Default = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(36));
                descr17.ValueDescription = span12;
                simpleClientEditorFieldList.Add(descr17);


                fieldGroup.FieldList = simpleClientEditorFieldList;
                fieldGroupList.Add(fieldGroup);
            }

            // All six groups are attached together, in the order they were built.
            editor.FieldGroupList = fieldGroupList;

            // There are two child editor references, in the same order as the two list groups.
            // Each is One2Many with an empty PredicateCollection, and each is linked to its list
            // field by its KeyValueList string.
            editor.DetailedChildEditors = new List<ReferenceValueDescription>()
            {
                new ReferenceValueDescription()
                {
                    // Reading ComponentUri means both child editor arguments must be non-null. A
                    // null argument throws NullReferenceException here, even though the earlier
                    // ChildEditor assignments accepted it without error.
                    Uri = differentCostCenterAccountListEditor.ComponentUri,
                    KeyValueList = "differentCostCenterAccounts",
                    One2Many = true,
                    Predicate = new PredicateCollection()
                },
                new ReferenceValueDescription()
                {
                    Uri = projectAccountListEditor.ComponentUri,
                    KeyValueList = "projectAccountList",
                    One2Many = true,
                    Predicate = new PredicateCollection()
                }
            };

            
            // Create action descriptions
            #region Create Actiondescriptions
            editor.ActionList = new List<ActionDescription>()
            {
                // Save
                new ActionDescription()
                {
                    // Save is the only action. It is in the Primary group, and ActOnPreloaded is
                    // set to true.
                    Label = "Spara", 
                    LabelTextId = "Text_Editor_Save",
                    ActOnPreloaded = true,
                    Group = ActionDescription.ActionGroup.Primary
                }
            };
            #endregion

            // The result of CreateItemDescription passes through an as-cast. If it is not a
            // SimpleClientEditor, Create returns null instead of throwing.
            SimpleClientEditor editorDescription = editor.CreateItemDescription() as SimpleClientEditor;

            // The caller receives the converted description, not the editor object built above.
            return editorDescription;
        }
    }
}
