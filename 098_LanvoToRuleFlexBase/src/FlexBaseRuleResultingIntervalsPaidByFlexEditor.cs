/*
 * Builds the client-side editor description for the list of schedule interval types whose
 * resulting interval is paid by flex. Create passes the configuration types to
 * RegistrateExtraTypes.Registrate, fills a SimpleClientEditor with caption, item name and a
 * callback that clears new rows, adds one field group and three actions, and only then calls
 * CreateItemDescription. The two fields are a hidden identity dummyId and
 * IntervalSubTypeIdResultingInterval, a reference resolved through ScheduleIntervalTypeMap against
 * a remote ScheduleIntervalType list.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.Flex.Base
{
    public class FlexBaseRuleResultingIntervalsPaidByFlexEditor
    {
        /// <summary>
        /// Metoden skapar upp editorn för klienten(editorn renderas lokalt hos klienten).
        /// </summary>
        /// <param name="uriEditor"></param>
        /// <returns></returns>
        public SimpleClientEditor Create(string uriEditor)
        {
            // The type list includes FlexRuleConfiguration and its header besides the row type, so
            // all three reach the registration before the editor is built.
            RegistrateExtraTypes.Registrate(
                new Type[]
                {
                    typeof(FlexRuleConfiguration),
                    typeof(FlexRuleConfigurationHeader),
                    typeof(FlexRuleResultingIntervalsPaidByFlex), 
                });

            SimpleClientEditor item, x;
            x = new SimpleClientEditor
                {
                    ComponentUri = uriEditor,
                    Caption = "Resulterande schemaintervall som betalas med flex",
                    DescriptionName = (ValueDescription)new StringValueDescription(),
                    ItemName = (r) => new TSString("Resulterande schemaintervall som betalas med flex"), // Anges med en pil som returnerar namn för pop-upen.
                    NewDefaultValues = r =>
                        {
                            // r must be a FlexRuleResultingIntervalsPaidByFlex; with any other
                            // type the as cast gives null and the two assignments below would
                            // dereference it.
                            var flex = r as FlexRuleResultingIntervalsPaidByFlex;
                            // Both fields are nullable ints, so a new row starts with no identity
                            // and no chosen interval type rather than zero.
                            flex.dummyId = null;
                            flex.IntervalSubTypeIdResultingInterval = null;
                            // The same instance is returned after being changed in place; no copy
                            // is made here.
                            return flex;
                        } // Default values för nyregistreringar.
                };

            // This string, and the ResourceTypeName on each field, must equal the namespace plus
            // class name of FlexRuleResultingIntervalsPaidByFlex; being plain strings, they do not
            // follow a rename of the class.
            x.ResourceTypeName = "LanvoTo.Rule.Flex.Base.FlexRuleResultingIntervalsPaidByFlex";
            x.FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    new SimpleClientEditorFieldGroup
                    {
                        GroupName = "Schemaintervall som betalas med flex",
                        // Gruppnamnet visas som rubrik i editorn.
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                            {
                                new SimpleClientEditorFieldDescription
                                    {
                                        // Each FieldName below must match a public field of
                                        // FlexRuleResultingIntervalsPaidByFlex exactly, here
                                        // dummyId and IntervalSubTypeIdResultingInterval.
                                        ResourceTypeName = "LanvoTo.Rule.Flex.Base.FlexRuleResultingIntervalsPaidByFlex",
                                        // Ange Item-typen för varje rad.
                                        FieldName = "dummyId", // Ange FieldName för varje rad.
                                        // OBS! Nedanstående kopplas med FieldName.
                                        TSValueTypeName = "PRITANEX.Shared.Items.TSInt32", // Se avsnitt TSValueTypeName.
                                        /* En ValueDescription anger fältets typ och inställningar samt vilka meta-klasser
                                         * som ska användas. Varje fältbeskrivning måste åtföljas med en ValueDescription. */
                                        ValueDescription = new Int32ValueDescription {Hidden = true, IsIdentity = true}
                                    },
                                new SimpleClientEditorFieldDescription
                                    {
                                        ResourceTypeName = "LanvoTo.Rule.Flex.Base.FlexRuleResultingIntervalsPaidByFlex",
                                        FieldName = "IntervalSubTypeIdResultingInterval",
                                        FieldName_ReferenceMap =
                                            ReferenceMapCollection.ScheduleIntervalTypeMap,
                                        TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                        ValueDescription =
                                            new ReferenceValueDescription
                                                {
                                                    // Ange labeln med etiketten som ska visas framför fältet i användargränsnittet.
                                                    Label = "Schemaintervall som betalas med flex",
                                                    // OBS! Referenser MÅSTE ha One2many = true.
                                                    One2Many = true,
                                                    Predicate =
                                                        new PredicateCollection(new Relation("IntervalSubTypeIdResultingInterval", "Id")),
                                                    ToolTip = "",
                                                    // Ange URI för host där RefApp ligger.
                                                    Uri =
                                                        "LanvoTo.refhost.example/RubberBand/ScheduleIntervalType"
                                                }
                                    },
                            }
                    }
                };

            // All three actions set ActOnPreloaded to true; they differ only in label and
            // ActionGroup (New, UpdateStore, Delete).
            x.ActionList = new List<ActionDescription>
                {
                    new ActionDescription {Label = "Nytt schemaintervall", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.New },
                    new ActionDescription {Label = "Spara", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.UpdateStore},
                    new ActionDescription {Label = "Ta bort", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.Delete}
                };

            // Called last, after ResourceTypeName, FieldGroupList and ActionList are set, so the
            // returned description is built from the finished configuration; x itself is not
            // returned.
            item = x.CreateItemDescription();
            return item;
        }
    }
}
