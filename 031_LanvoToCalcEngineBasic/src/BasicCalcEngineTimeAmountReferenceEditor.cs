/*
 * Builds the client editor descriptor for BasicCalcEngineTimeAmountReference items. These hold a
 * reference string and a factor that, per its tooltip, multiplies an amount. Create registers the
 * configuration and item types, then configures a SimpleClientEditor with a defaults delegate, one
 * field group of dummyId, factor and reference, and save, new and delete actions. The returned
 * descriptor is what CreateItemDescription produces from that editor.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.CalcEngine.Basic
{
    /// <summary>
    /// Stateless holder of the static factory Create.
    /// </summary>
    public class BasicCalcEngineTimeAmountReferenceEditor
    {
        /// <summary>
        /// Builds a fresh descriptor under the given component URI on each call; nothing is kept
        /// between calls.
        /// </summary>
        public static SimpleClientEditor Create(string uriEditor)
        {
            // Registration happens before the editor is configured, so both types are registered
            // by the time CreateItemDescription is reached.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(BasicCalcEngineConfiguration) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(BasicCalcEngineTimeAmountReference) });

            SimpleClientEditor editor = new SimpleClientEditor()
            {
                ComponentUri = uriEditor,
                Caption = "Koppling till referens för manuell projektregistrering",
                DescriptionName = new StringValueDescription(),

                ItemName = delegate(object aob) { return new TSString(""); },

                NewDefaultValues = delegate(object aob)
                {
                    // The delegate expects a BasicCalcEngineTimeAmountReference; for any other
                    // object the as-cast gives null and the next line throws.
                    BasicCalcEngineTimeAmountReference item = aob as BasicCalcEngineTimeAmountReference;
                    // Zero for the hidden identity field, which the user never edits.
                    item.dummyId = 0;
                    // Only dummyId and reference are assigned here. factor is left as the instance
                    // holds it; its field description declares a Default of 1 and bounds of -1000
                    // to 1000.
                    item.reference = string.Empty;

                    // Returns the same instance it was given, now carrying the defaults.
                    return item;
                },
                // end of returnvalue med värden som används nya instanser

                ResourceTypeName = typeof(BasicCalcEngineTimeAmountReference).FullName,

                FieldGroupList = new List<SimpleClientEditorFieldGroup>() 
            {
                // --- Group 0---
                new SimpleClientEditorFieldGroup() 
                { 
                    // One expanded group holds every editable field; reference accepts 0 to 4000
                    // characters and may not be null.
                    GroupName = "Referenser som uppdaterar konton vid manuell projekt-registrering",
                    Collapsed = false,
                    FieldList = new List<SimpleClientEditorFieldDescription>() 
                    { 
                        // field description: dummyId------------------------
                        new SimpleClientEditorFieldDescription() 
                        { 
                            // Typed as TSInt32 and flagged hidden and identity, matching the zero
                            // the defaults delegate assigns.
                            ResourceTypeName = typeof(BasicCalcEngineTimeAmountReference).FullName,
                            FieldName = "dummyId", 
                            TSValueTypeName = typeof(TSInt32).FullName,
                            ValueDescription = new Int32ValueDescription()
                                                   {
                                                       Hidden = true,
                                                       IsIdentity = true,
                                                   }
                        },
                        new SimpleClientEditorFieldDescription() 
                        { 
                            ResourceTypeName = typeof(BasicCalcEngineTimeAmountReference).FullName, 
                            FieldName = "factor", 
                            TSValueTypeName = typeof(TSDecimal).FullName,
                            ValueDescription = new DecimalValueDescription()
                                                   {
                                                       Label = "Faktor",
                                                       Default = new TSDecimal(1.0M), 
                                                       ToolTip = "Parametern Faktor anger det värde som beloppet skall multipliceras med.",
                                                       Min = new TSDecimal(-1000.0M),
                                                       Max = new TSDecimal(1000.0M), 

                                                   }
                        },
                        new SimpleClientEditorFieldDescription() 
                        { 
                            ResourceTypeName = typeof(BasicCalcEngineTimeAmountReference).FullName, 
                            FieldName = "reference", 
                            TSValueTypeName = typeof(TSString).FullName,
                            ValueDescription = new StringValueDescription()
                                                   {
                                                       Label = "Referens till det konto som skall uppdateras",
                                                       ToolTip = string.Empty,
                                                       Hidden = false, 
                                                       Nullable = false,
                                                       DefaultValue = new TSString("defaultValue"),
                                                       MinLen = 0,
                                                       MaxLen = 4000,

                                                   }
                        }
                    }
                }
            }, // end of field groups

                ActionList = new List<ActionDescription>()  
            { 
                new ActionDescription() { Label = "Spara", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.Save },
                new ActionDescription() { Label = "Ny referens", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.New },
                new ActionDescription() { Label = "Ta bort", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.Delete }
            }
            };
            // The result of CreateItemDescription, not the editor built above, is what the caller
            // receives.
            SimpleClientEditor retVal = editor.CreateItemDescription();
            return retVal;
        }
    }
}
