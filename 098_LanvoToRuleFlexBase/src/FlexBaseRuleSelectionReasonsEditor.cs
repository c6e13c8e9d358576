using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.Flex.Base
{
    /// <summary>
    /// Builds the client-side editor for the flexSelectionReasons rows. It uses the same
    /// FlexRuleIntervalReason row type as the cancellation editor, and only its texts differ, so a
    /// field change to that class must be mirrored in both editors.
    /// </summary>
    public class FlexBaseRuleSelectionReasonsEditor
    {
        /// <summary>
        /// Metoden skapar upp editorn för klienten(editorn renderas lokalt hos klienten).
        /// </summary>
        /// <param name="uriEditor"></param>
        /// <returns></returns>
        public SimpleClientEditor Create(string uriEditor)
        {
            // FlexRuleIntervalReason must be registered for the row type named by ResourceTypeName
            // to resolve.
            RegistrateExtraTypes.Registrate(
                new Type[]
                {
                    typeof(FlexRuleConfiguration),
                    typeof(FlexRuleConfigurationHeader),
                    typeof(FlexRuleIntervalReason)
                });

            // x is filled in step by step, and item, the description created from it, is what is
            // returned.
            SimpleClientEditor item, x;
            // The caption, group name, labels and tooltip are the only differences from the
            // cancellation editor. The field set and defaults are identical.
            x = new SimpleClientEditor
                {
                    ComponentUri = uriEditor,
                    Caption = "Orsakskoder som väljer flex",
                    DescriptionName = (ValueDescription)new StringValueDescription(),
                    ItemName = (r) => new TSString("Orsakskod som väljer flex"), // Anges med en pil som returnerar namn för pop-upen.
                    NewDefaultValues = r =>
                        {
                            // A failed "as" cast gives null, and the assignment below would then
                            // throw. This relies on the editor only ever creating
                            // FlexRuleIntervalReason rows.
                            var reason = r as FlexRuleIntervalReason;
                            // Clearing both ids means a new selection row starts unkeyed and with
                            // no reason. The flags stay false, matching the editor's Default of
                            // false.
                            reason.dummyId = null;
                            reason.reasonId = null;
                            return reason;
                        } // Default values för nyregistreringar.
                };

            // This must match the full type name of FlexRuleIntervalReason exactly. It is also
            // repeated on each field description.
            x.ResourceTypeName = "LanvoTo.Rule.Flex.Base.FlexRuleIntervalReason";
            x.FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    new SimpleClientEditorFieldGroup
                    {
                        // Each FieldName below must match a public field of FlexRuleIntervalReason
                        // by exact name and case.
                        GroupName = "Orsakskoder som väljer flex",
                        // Gruppnamnet visas som rubrik i editorn.
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                            {
                                new SimpleClientEditorFieldDescription
                                    {
                                        // dummyId is hidden and is the identity column, so it is
                                        // never shown or edited.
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
                                                    Label = "Orsakskod som väljer flex",
                                                    // OBS! Referenser MÅSTE ha One2many = true.
                                                    One2Many = true,
                                                    Predicate =
                                                        new PredicateCollection(new Relation("reasonId", "Id")),
                                                    ToolTip = "Om följande orakskod har använts vid instämpling eller utstämpling blir det flex.",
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

            // New, save and delete all act on the rows already preloaded into the editor.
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
