using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.Flex.Base
{
    /// <summary>
    /// Builds the client-side editor for the flexCancelationReasons rows of FlexRuleConfiguration.
    /// Each row is a FlexRuleIntervalReason whose reasonId names a registration reason that blocks
    /// flex, with flags for plus-flex and whole day.
    /// </summary>
    public class FlexBaseRuleCancelationReasonsEditor
    {
        /// <summary>
        /// Metoden skapar upp editorn för klienten(editorn renderas lokalt hos klienten).
        /// </summary>
        /// <param name="uriEditor"></param>
        /// <returns></returns>
        public SimpleClientEditor Create(string uriEditor)
        {
            // Registers the configuration types before the editor is described.
            // FlexRuleIntervalReason must be in this list or the row type named by
            // ResourceTypeName would not be among the registered types.
            RegistrateExtraTypes.Registrate(
                new Type[]
                {
                    typeof(FlexRuleConfiguration),
                    typeof(FlexRuleConfigurationHeader),
                    typeof(FlexRuleIntervalReason)
                });

            // x is the mutable editor definition and item is the description produced from it;
            // only item is returned.
            SimpleClientEditor item, x;
            // ItemName ignores its argument and always returns the same fixed caption for the
            // pop-up, whatever row is shown.
            x = new SimpleClientEditor
                {
                    ComponentUri = uriEditor,
                    Caption = "Orsakskoder som förhindrar flex",
                    DescriptionName = (ValueDescription)new StringValueDescription(),
                    ItemName = (r) => new TSString("Orsakskod som förhindar flex"), // Anges med en pil som returnerar namn för pop-upen.
                    NewDefaultValues = r =>
                        {
                            // The "as" cast yields null for any other row type, and the next
                            // assignment would then throw NullReferenceException. The editor is
                            // only ever bound to FlexRuleIntervalReason, so the cast is expected
                            // to succeed.
                            var reason = r as FlexRuleIntervalReason;
                            // Both ids start as null so that a new row carries no identity and no
                            // reason until the user picks one. The bool flags keep their CLR
                            // default of false, which matches the Default shown in the editor.
                            reason.dummyId = null;
                            reason.reasonId = null;
                            return reason;
                        } // Default values för nyregistreringar.
                };

            // This must be the full name of FlexRuleIntervalReason in exactly this form. Renaming
            // or moving the class without updating every such string breaks the binding between
            // editor and data.
            x.ResourceTypeName = "LanvoTo.Rule.Flex.Base.FlexRuleIntervalReason";
            x.FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    new SimpleClientEditorFieldGroup
                    {
                        // FieldList order sets the column order in the editor. Each FieldName must
                        // match a public field name on FlexRuleIntervalReason, including case.
                        GroupName = "Orsakskoder som förhindrar flex",
                        // Gruppnamnet visas som rubrik i editorn.
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                            {
                                new SimpleClientEditorFieldDescription
                                    {
                                        // dummyId is hidden and marked as the identity, so it keys
                                        // each row without ever being shown or edited.
                                        ResourceTypeName = "LanvoTo.Rule.Flex.Base.FlexRuleIntervalReason",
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
                                        ResourceTypeName = "LanvoTo.Rule.Flex.Base.FlexRuleIntervalReason",
                                        FieldName = "reasonId",
                                        FieldName_ReferenceMap =
                                            ReferenceMapCollection.RegistrationReasonMap,
                                        TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                        ValueDescription =
                                            new ReferenceValueDescription
                                                {
                                                    // Ange labeln med etiketten som ska visas framför fältet i användargränsnittet.
                                                    Label = "Orsakskod som förhindrar flex",
                                                    // OBS! Referenser MÅSTE ha One2many = true.
                                                    One2Many = true,
                                                    Predicate =
                                                        new PredicateCollection(new Relation("reasonId", "Id")),
                                                    ToolTip = "Om följande orakskod har använts vid instämpling eller utstämpling blir det ej flex.",
                                                    // Ange URI för host där RefApp ligger.
                                                    Uri =
                                                        "LanvoTo.refhost.example/RubberBand/RegistrationReasonList"
                                                }
                                    },
                                new SimpleClientEditorFieldDescription
                                    {
                                        ResourceTypeName = "LanvoTo.Rule.Flex.Base.FlexRuleIntervalReason",
                                        FieldName = "isPlusFlex",
                                        TSValueTypeName = "PRITANEX.Shared.Items.TSBool", // Se avsnitt TSValueTypeName.
                                        /* En ValueDescription anger fältets typ och inställningar samt vilka meta-klasser
                                         * som ska användas. Varje fältbeskrivning måste åtföljas med en ValueDescription. */
                                        ValueDescription =
                                            new BoolValueDescription
                                                {
                                                    // Ange labeln med etiketten som ska visas framför fältet i användargränsnittet.
                                                    Label = "Gäller plus-flex",
                                                    // ToolTip med texten som ska visas som tooltip i användargränsnittet.
                                                    ToolTip = "Gäller plus-flex",
                                                    // Default med värdet som ska visas som förslag i användargränsnittet.
                                                    Default = new TSBool(false)
                                                }
                                    },
                                new SimpleClientEditorFieldDescription
                                    {
                                        ResourceTypeName = "LanvoTo.Rule.Flex.Base.FlexRuleIntervalReason",
                                        FieldName = "isWholeDay",
                                        TSValueTypeName = "PRITANEX.Shared.Items.TSBool", // Se avsnitt TSValueTypeName.
                                        /* En ValueDescription anger fältets typ och inställningar samt vilka meta-klasser
                                         * som ska användas. Varje fältbeskrivning måste åtföljas med en ValueDescription. */
                                        ValueDescription =
                                            new BoolValueDescription
                                                {
                                                    // Ange labeln med etiketten som ska visas framför fältet i användargränsnittet.
                                                    Label = "Gäller hela dagen",
                                                    // ToolTip med texten som ska visas som tooltip i användargränsnittet.
                                                    ToolTip = "Gäller hela dagen",
                                                    // Default med värdet som ska visas som förslag i användargränsnittet.
                                                    Default = new TSBool(false)
                                                }
                                    }
                            }
                    }
                };

            // All three actions act on preloaded rows, so new, save and delete work against the
            // list already loaded from the configuration.
            x.ActionList = new List<ActionDescription>
                {
                    new ActionDescription {Label = "Ny orsakskod", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.New },
                    new ActionDescription {Label = "Spara", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.UpdateStore},
                    new ActionDescription {Label = "Ta bort", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.Delete}
                };

            item = x.CreateItemDescription();
            return item;
        }
    }
}
