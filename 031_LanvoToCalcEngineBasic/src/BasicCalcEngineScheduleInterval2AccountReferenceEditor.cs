/*
 * Builds the client editor descriptor for BasicCalcEngineScheduelInterval2AccountReference items,
 * each linking a schedule interval type to an account reference string with a multiplying factor.
 * Create first registers the configuration type and the item type with RegistrateExtraTypes. It
 * then fills a SimpleClientEditor with a caption, a defaults delegate, one field group and save,
 * new and delete actions. It returns what CreateItemDescription makes of that editor. The defaults
 * delegate sets the same four members that the field descriptions name.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.CalcEngine.Basic
{
    /// <summary>
    /// Holds no state; its only member is the static factory Create.
    /// </summary>
    public class BasicCalcEngineScheduleInterval2AccountReferenceEditor
    {
        /// <summary>
        /// Takes the component URI the editor is published under and builds a new descriptor on
        /// every call, caching nothing between calls.
        /// </summary>
        public static SimpleClientEditor Create(string uriEditor)
        {
            // Both types are registered before the descriptor is assembled, so they are already
            // registered when CreateItemDescription runs.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(BasicCalcEngineConfiguration) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(BasicCalcEngineScheduelInterval2AccountReference) });

            // ItemName always yields an empty TSString, so no item gets a display name of its own.
            SimpleClientEditor editor = new SimpleClientEditor()
            {
                ComponentUri = uriEditor,
                Caption = "Koppling från schemintervall till referens till projekt-konto",
                DescriptionName = new StringValueDescription(),

                ItemName = delegate(object aob) { return new TSString(""); },

                NewDefaultValues = delegate(object aob)
                {
                    // The delegate receives the new instance as object; the as-cast yields null
                    // for any other type, and the first assignment then throws.
                    BasicCalcEngineScheduelInterval2AccountReference item = aob as BasicCalcEngineScheduelInterval2AccountReference;
                    // dummyId starts at zero; its field description marks it hidden and as the
                    // identity, so the form never shows it for editing.
                    item.dummyId = 0;
                    // factor starts at 1, the same as the Default in its field description, and
                    // the editor bounds it to -1000 through 1000. By its tooltip it multiplies the
                    // interval length, so 0.5 on an 8-unit interval gives 4.
                    item.factor = 1;
                    // No interval type is chosen yet; the user picks one through the reference
                    // field, which resolves via ScheduleIntervalTypeMap by relating
                    // IntervalSubTypeId to the target's Id.
                    item.IntervalSubTypeId = null;
                    // Starts as an empty string, which the field's MinLen of 0 permits; the field
                    // is not nullable and holds at most 4000 characters.
                    item.accountReference = string.Empty;

                    return item;
                },
                // end of returnvalue med värden som används nya instanser

                ResourceTypeName = typeof(BasicCalcEngineScheduelInterval2AccountReference).FullName,

                FieldGroupList = new List<SimpleClientEditorFieldGroup>() 
            {
                // --- Group 0---
                new SimpleClientEditorFieldGroup() 
                { 
                    // A single expanded group carries all four fields in the order dummyId,
                    // IntervalSubTypeId, factor, accountReference.
                    GroupName = "Schemaintervall som skall används för att räkna upp projekt-konton",
                    Collapsed = false,
                    FieldList = new List<SimpleClientEditorFieldDescription>() 
                    { 
                        // field description: dummyId------------------------
                        new SimpleClientEditorFieldDescription() 
                        { 
                            ResourceTypeName = typeof(BasicCalcEngineScheduelInterval2AccountReference).FullName,
                            FieldName = "dummyId", 
                            TSValueTypeName = typeof(TSInt32).FullName,
                            ValueDescription = new Int32ValueDescription()
                                                   {
                                                       Hidden = true,
                                                       IsIdentity = true,
                                                   }
                        },
                        // field description: IntervalSubTypeId------------------------
                        new SimpleClientEditorFieldDescription() 
                        { 
                            ResourceTypeName = typeof(BasicCalcEngineScheduelInterval2AccountReference).FullName, 
                            FieldName = "IntervalSubTypeId", 
                            FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                            TSValueTypeName = typeof(TSRef).FullName,
                            ValueDescription = new ReferenceValueDescription()
                                                   {
                                                       Label = "Schemaintervall",
                                                       One2Many = true,
                                                       Predicate = new PredicateCollection(new Relation[] {
                                                           new Relation("IntervalSubTypeId", "Id")}),
                                                           ToolTip = "Intervall",
                                                           Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                                   }
                        },
                        new SimpleClientEditorFieldDescription() 
                        { 
                            ResourceTypeName = typeof(BasicCalcEngineScheduelInterval2AccountReference).FullName, 
                            FieldName = "factor", 
                            TSValueTypeName = typeof(TSDecimal).FullName,
                            ValueDescription = new DecimalValueDescription()
                                                   {
                                                       Label = "Faktor",
                                                       Default = new TSDecimal(1.0M), 
                                                       ToolTip = "Parametern Faktor anger det värde som lägden av schemaintervallet skall multipliceras med.",
                                                       Min = new TSDecimal(-1000.0M),
                                                       Max = new TSDecimal(1000.0M), 

                                                   }
                        },
                        new SimpleClientEditorFieldDescription() 
                        { 
                            ResourceTypeName = typeof(BasicCalcEngineScheduelInterval2AccountReference).FullName, 
                            FieldName = "accountReference", 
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
                new ActionDescription() { Label = "Ny term", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.New },
                new ActionDescription() { Label = "Ta bort", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.Delete }
            }
            };
            // Callers receive what CreateItemDescription derives from the configured editor,
            // including its three ActOnPreloaded actions.
            SimpleClientEditor retVal = editor.CreateItemDescription();
            return retVal;
        }
    }
}
