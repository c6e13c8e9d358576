/*
 * Builds the client editor description for one seasonal schedule interval, which pairs a date rule
 * saying when it applies with a single reference to a schedule interval type. Create fills a
 * SimpleClientEditor with captions, one field group of two fields and four actions, wires in the
 * two static delegates below, and returns what CreateItemDescription makes of it. ServiceGets is
 * an empty array and ItemName is null, so the description itself carries no fetch call or naming
 * delegate. NewDefaultValues makes sure a freshly created interval already holds a
 * ScheduleIntervalType, which is the type the second field's cast path expects.
 */
namespace LanvoTo.Component.Organization.Items.RubberBand
{
    using System;
    using PRITANEX.Shared.Items;
    using LanvoTo.Items.Rubberband;
    using LanvoTo.Transformations;
    using LanvoTo.WebTime.Bocif;

    public class EditorSeasonalScheduleInterval
    {
        /// <summary>
        /// Reads an item's identity from the value stored under the "Id" key of its ValueList;
        /// Create hands this delegate to the description as its GetIdentity.
        /// </summary>
        private static GetIdentity GetIdentity = delegate(Item i)
        {
            return i.ValueList["Id"];
        };

        /// <summary>
        /// Ignores its argument and always builds a fresh interval. Item is set to a new
        /// ScheduleIntervalType so that the cast in the field path
        /// ((ScheduleIntervalType)item.Item).Id used below finds that type on a new record.
        /// </summary>
        private static NewDefaultValues NewDefaultValues = delegate(object r)
        {
            // The nullable id stays null, so the new record starts without a chosen interval type,
            // and ToIdentifierArray receives null rather than a number.
            int? id = null;
            return new SeasonalScheduleInterval
            {
                Item = new ScheduleIntervalType { Id = IdentifierTransformations.ToIdentifierArray(id) }
            };
        };

        public static SimpleClientEditor Create(SimpleClientEditor editorScheduleSeason)
        {
            SimpleClientEditor ret = new SimpleClientEditor
            {
                ComponentUri = "LanvoTo.zalnebex.se/RubberBand/EditorSeasonalScheduleInterval",
                Caption = "Schemaintervall",
                ToolTip = "ToolTip",
                CaptionTextId = "Text_Editor_SeasonalScheduleInterval_Caption",
                ToolTipTextId = "Text_Editor_SeasonalScheduleInterval_Caption_ToolTip",
                DescriptionName = new StringValueDescription
                {
                    Key = "Name"
                },
                ItemName = null,
                GetIdentity = GetIdentity,
                ServiceGets = new ServiceDescriptionGet[]
                    {
                    },
                NewDefaultValues = NewDefaultValues,
                ResourceTypeName = typeof(SeasonalScheduleInterval).FullName,
                FieldGroupList = new System.Collections.Generic.List<SimpleClientEditorFieldGroup>(new SimpleClientEditorFieldGroup[]
                    {
                        new SimpleClientEditorFieldGroup
                        {
                            // A single group holds both fields in the order listed: the date rule
                            // first, then the interval reference. The reference is single-valued
                            // (One2Many false), and its predicate relates this interval's Item.Id
                            // to ScheduleIntervalType.Id, with candidates taken from the
                            // ScheduleIntervalType component URI.
                            GroupName = "Säsongsschema",
                            ToolTip = "ToolTip",
                            GroupNameTextId = "Text_Editor_SeasonalScheduleInterval_GroupName",
                            ToolTipTextId = "Text_Editor_SeasonalScheduleInterval_GroupName_ToolTip",
                            FieldList = new System.Collections.Generic.List<SimpleClientEditorFieldDescription>(
                                new SimpleClientEditorFieldDescription[]
                                {
                                    new SimpleClientEditorFieldDescription
                                    {
                                        // The date-set field edits PeriodSet as a TSDateSet.
                                        // Operands is DateSetOperands.All, and NamedDateSetURI
                                        // points the field at the NamedPeriod component for named
                                        // date sets.
                                        ResourceTypeName = typeof(SeasonalScheduleInterval).FullName,
                                        FieldName = AnnotationDescription.Path<SeasonalScheduleInterval>(item => item.PeriodSet),
                                        TSValueTypeName = typeof(TSDateSet).ToString(),
                                        ValueDescription = new DateSetValueDescription
                                        {
                                            Label = "Tidregel",
                                            ToolTip = "Tidregel anger när arbetspasset infaller.",
                                            NamedDateSetURI = "LanvoTo.zalnebex.se/RubberBand/NamedPeriod",
                                            Operands = DateSetOperands.All,
                                            LabelTextId = "Text_Editor_SeasonalScheduleInterval_PeriodSet",
                                            ToolTipTextId = "Text_Editor_SeasonalScheduleInterval_PeriodSet_ToolTip"
                                        }
                                    },
                                    new SimpleClientEditorFieldDescription
                                    {
                                        ResourceTypeName = typeof(SeasonalScheduleInterval).FullName,
                                        FieldName = AnnotationDescription.Path<SeasonalScheduleInterval>(item => ((ScheduleIntervalType)item.Item).Id),
                                        TSValueTypeName = typeof(TSRef).ToString(),
                                        ValueDescription = new ReferenceValueDescription
                                        {
                                            Label = "Intervall",
                                            One2Many = false,
                                            Predicate = new PredicateCollection(
                                                new[]
                                                {
                                                    new Relation(
                                                        AnnotationDescription.Path<SeasonalScheduleInterval>(item => ((ScheduleIntervalType)item.Item).Id),
                                                        AnnotationDescription.Path<ScheduleIntervalType>(item => item.Id))
                                                }),
                                            ToolTip = "Intervall",
                                            Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                            LabelTextId = "Text_Editor_SeasonalScheduleInterval_Item",
                                            ToolTipTextId = "Text_Editor_SeasonalScheduleInterval_Item_ToolTip"
                                        }
                                    }
                                })
                        }
                    }),
                ActionList = new System.Collections.Generic.List<ActionDescription>(new ActionDescription[] 
                    {
                        new ActionDescription
                        {
                            // All four actions set ActOnPreloaded, and there is one action in each
                            // of the Edit, Construction, Delete and DataHandling groups.
                            Label = "Spara",
                            LabelTextId = "Text_Editor_SeasonalScheduleInterval_Save",                            
                            ActOnPreloaded = true,
                            Group = ActionDescription.ActionGroup.Edit
                        },
                        new ActionDescription
                        {
                            Label = "Nytt schema entry",
                            LabelTextId = "Text_Editor_SeasonalScheduleInterval_New",
                            ActOnPreloaded = true,
                            Group = ActionDescription.ActionGroup.Construction,
                            ConstructionRelations = new System.Collections.Generic.List<ConstructionRelation>(
                                new ConstructionRelation[]
                                {
                                    new ConstructionRelation
                                    {
                                        // The construction action targets this editor's own
                                        // ComponentUri, so a new entry is another seasonal
                                        // schedule interval. Its ListRelations list is empty, so
                                        // no relation values are declared for it.
                                        Uri = "LanvoTo.zalnebex.se/RubberBand/EditorSeasonalScheduleInterval",
                                        ListRelations = new System.Collections.Generic.List<Relation>()
                                    }
                                })
                        },
                        new ActionDescription
                        {
                            Label = "Ta bort",
                            LabelTextId = "Text_Editor_SeasonalScheduleInterval_Delete",
                            ActOnPreloaded = true,
                            Group = ActionDescription.ActionGroup.Delete
                        },
                        new ActionDescription
                        {
                            Label = "Ångra",
                            LabelTextId = "Text_Editor_SeasonalScheduleInterval_Reload",
                            ActOnPreloaded = true,
                            Group = ActionDescription.ActionGroup.DataHandling
                        }
                    })
            };

            // The initializer object is not returned directly; the caller receives the result of
            // CreateItemDescription on it, typed as SimpleClientEditor.
            return ret.CreateItemDescription();
        }
    }
}
