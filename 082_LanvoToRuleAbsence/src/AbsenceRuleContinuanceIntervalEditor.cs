/*
 * Builds the SimpleClientEditor description for editing ContinuanceIntervals items. Each item has
 * a hidden identity field, a required schedule-interval reference and an optional continuing
 * schedule-interval reference. Create first registers four item types through
 * RegistrateExtraTypes. It then fills one object initializer with captions, default-value logic, a
 * single field group and three actions, and returns the result of CreateItemDescription. The
 * component URI comes from the caller and the class has no fields, so one instance can produce
 * editors for any number of URIs.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;

namespace LanvoTo.Rule.Absence
{
    /// <summary>
    /// Holds no state; everything it produces comes from the return value of Create.
    /// </summary>
    public class AbsenceRuleContinuanceIntervalEditor
    {
        /// <summary>
        /// uriEditor becomes the ComponentUri of the returned editor; AbsenceRuleControl passes its
        /// own editor URI plus "/Configuration/ContinuanceInterval".
        /// </summary>
        public SimpleClientEditor Create(string uriEditor)
        {
            // Each type is registered in its own call with a one-element array, and all four
            // registrations run on every call to Create, before the editor object is built.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(AbsenceRuleConfiguration) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(AbsenceRuleConfigurationHeader) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(ContinuanceIntervals) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(ParttimeAbsence) });

            SimpleClientEditor res;
            // Each literal caption, label and tooltip sits next to a TextId, so changing a shown
            // text means checking its matching TextId entry as well.
            res = new SimpleClientEditor
            {
                ComponentUri = uriEditor,
                Caption = "Schemaintervall för frånvaro som fortsätter",
                CaptionTextId = "Text_Editor_ContinuanceIntervals_Caption",
                DescriptionName = new StringValueDescription(),
                ItemName = r => new TSString("Schemaintervall för frånvaro som fortsätter"),
                NewDefaultValues = r =>
                {
                    // The as-cast expects r to be a ContinuanceIntervals instance; the passed
                    // object is reset in place and returned rather than replaced.
                    ContinuanceIntervals item = r as ContinuanceIntervals;
                    // A new item starts with identity 0; the field is described below as hidden,
                    // so users never edit it.
                    item.dummyId = 0;
                    // A new item has no schedule interval chosen until the user picks one.
                    // IntervalSubTypeIdContinuanceInterval is not reset here and keeps whatever
                    // value the passed object already had.
                    item.IntervalSubTypeId = null;
                    return item;
                },
                ResourceTypeName = "LanvoTo.Rule.Absence.ContinuanceIntervals",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    new SimpleClientEditorFieldGroup
                    {
                        // This single expanded group holds all three fields. The two reference
                        // fields use the same reference map and lookup URI, and differ only in
                        // field name and Nullable: the first must be set, the second may stay
                        // empty. Each Relation links the item's field to the Id of the referenced
                        // interval type.
                        GroupName = "Schemaintervall för frånvaro som fortsätter",
                        GroupNameTextId= "Text_Editor_ContinuanceIntervals_GroupName",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                        {
                             new SimpleClientEditorFieldDescription
                             {
                                 // Each field description repeats the item's type name as a plain
                                 // string. If ContinuanceIntervals is renamed or moved, this
                                 // string, its two siblings and the editor's own ResourceTypeName
                                 // must change with it, because nothing ties them to the type at
                                 // compile time.
                                 ResourceTypeName = "LanvoTo.Rule.Absence.ContinuanceIntervals",
                                 FieldName = "dummyId",
                                 TSValueTypeName = typeof(TSInt32).FullName,
                                 ValueDescription = new Int32ValueDescription
                                 {
                                     Hidden =true,
                                     IsIdentity= true,
                                 }      
                             },
                             new SimpleClientEditorFieldDescription
                             {
                                 ResourceTypeName = "LanvoTo.Rule.Absence.ContinuanceIntervals",
                                 FieldName = "IntervalSubTypeId",                                 
                                 FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                 TSValueTypeName = typeof(TSRef).FullName,
                                 ValueDescription =  new ReferenceValueDescription
                                {
                                    Label ="Schemaintervall", 
                                    Nullable = false,
                                    One2Many = true,
                                    Predicate = new PredicateCollection
                                    (
                                        new Relation
                                        (
                                            "IntervalSubTypeId", //  IScheduleIntervalType
                                            "Id"   // SchemaIntervallTyp
                                        )
                                    ),
                                    ToolTip = "Intervall",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_ContinuanceIntervals_IntervalSubTypeId",
                                    ToolTipTextId = "Text_Editor_ContinuanceIntervals_IntervalSubTypeId_ToolTip",                                    
                                }    
                             },                                                          
                             new SimpleClientEditorFieldDescription
                             {
                                 ResourceTypeName = "LanvoTo.Rule.Absence.ContinuanceIntervals",
                                 FieldName = "IntervalSubTypeIdContinuanceInterval",                                 
                                 FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                 TSValueTypeName = typeof(TSRef).FullName,
                                 ValueDescription =  new ReferenceValueDescription
                                {
                                    Label ="Fortsättande schemaintervall", 
                                    Nullable = true,
                                    One2Many = true,
                                    Predicate = new PredicateCollection
                                    (
                                        new Relation
                                        (
                                            "IntervalSubTypeIdContinuanceInterval", //  IScheduleIntervalType
                                            "Id"   // SchemaIntervallTyp
                                        )
                                    ),
                                    ToolTip = "Intervall",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_ContinuanceIntervals_IntervalSubTypeIdContinuanceInterval",
                                    ToolTipTextId = "Text_Editor_ContinuanceIntervals_IntervalSubTypeIdContinuanceInterval_ToolTip",                                    
                                }    
                             },  

                        }
                        
                    },              
                },
                ActionList = new List<ActionDescription>
                    {
                        new ActionDescription 
                        {
                            // There are three actions, Save, New and Delete, each with its own
                            // ActionGroup and TextId, and each with ActOnPreloaded set to true.
                            Label   = "Spara",
                            ActOnPreloaded= true,
                            Group = ActionDescription.ActionGroup.Save,
                            LabelTextId = "Text_Editor_ContinuanceIntervals_Save"
                        },
                        new ActionDescription 
                        {
                            Label   = "Nytt frånvarointervall som 'rullar'",
                            ActOnPreloaded= true,
                            Group = ActionDescription.ActionGroup.New,
                            LabelTextId = "Text_Editor_ContinuanceIntervals_New"
                        },   
                        new ActionDescription 
                        {
                            Label   = "Ta bort",
                            ActOnPreloaded= true,
                            Group = ActionDescription.ActionGroup.Delete,
                                LabelTextId = "Text_Editor_ContinuanceIntervals_Delete"
                        },                        
                    }
            };
            // res is reassigned to the value CreateItemDescription returns, so the caller receives
            // that returned editor rather than the initializer object itself.
            res = res.CreateItemDescription();
            return res;
        }
    }
}
