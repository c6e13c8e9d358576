/*
 * Builds the description of a generic client editor for NamedPeriod records and returns the result
 * of SimpleClientEditor.CreateItemDescription. The editor's list, get-by-id, get-by-name, create,
 * update and delete operations are wired to INamedPeriodService methods. Static delegates assemble
 * the argument array for each service call, and every array starts with
 * OrganizationIdentifier.Default and ends with MyViewPeriod.Test. The one-argument Create picks a
 * menu path and component URI from the excludeDeleted flag, then calls the five-argument Create
 * with a filter that accepts everything. When deleted rows are excluded, list results pass through
 * the instance method FilterDateSet, which reads the filter stored by the last Create call on the
 * same instance.
 */
namespace LanvoTo.Component.Organization.Items.RubberBand
{
    using System;
    using System.Collections.Generic;
    using LanvoTo.Transformations;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.Items.Rubberband;
    using PRITANEX.Shared.Items;
    using LanvoTo.Component.Organization.Items.Services;

    /// <summary>
    /// Each Create call overwrites the stored filter, and FilterDateSet reads whichever filter was
    /// stored last on this instance.
    /// </summary>
    public class EditorNamedPeriod
    {
        /// <summary>
        /// Predicate applied to each listed period in FilterDateSet; returning false drops the row.
        /// </summary>
        public delegate bool Filter( NamedPeriod namedPeriod );
        /// <summary>
        /// Assigned only by the five-argument Create, so FilterDateSet needs that call to have run
        /// first.
        /// </summary>
        Filter filter;
        /// <summary>
        /// Display name of a row: an empty TSString for a null reference, otherwise the Name of the
        /// object cast to NamedPeriod, so an object of any other type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        static ToItemName itemNameOf = delegate( object r ) { 
            return new PRITANEX.Shared.Items.TSString(ReferenceEquals(r, null) ? "" : ((NamedPeriod)r).Name);
        };
        /// <summary>
        /// The identity of an editor item is the value stored under the "Id" key of its ValueList.
        /// </summary>
        static GetIdentity identityOf = delegate( Item i ) {
            return i.ValueList[ "Id" ];
        };
        /// <summary>
        /// Arguments for GetNamedPeriods; the predicate is ignored, so the same two values are sent
        /// on every call.
        /// </summary>
        static ServiceParametersGet getAllParameters = delegate( object resourcePredicate ) {
            return new object[ 2 ] { OrganizationIdentifier.Default ,MyViewPeriod.Test};
        };
        /// <summary>
        /// Arguments for GetNamedPeriod: the period's Id is converted with
        /// IdentifierTransformations.ToInternalIdentifier and placed between the organization value
        /// and the view value.
        /// </summary>
        static ServiceParametersGet getByIdParameters = delegate( object resourcePredicate ) {
            NamedPeriod f = resourcePredicate as NamedPeriod;
            return new object[ 3 ] {
				OrganizationIdentifier.Default ,
				IdentifierTransformations.ToInternalIdentifier( f.Id ),
			MyViewPeriod.Test};
        };
        /// <summary>
        /// Arguments for GetNamedPeriodByName: same three-element shape as the Id lookup, but the
        /// Name is passed unchanged.
        /// </summary>
        static ServiceParametersGet getByNameParameters = delegate( object resourcePredicate ) {
            NamedPeriod f = resourcePredicate as NamedPeriod;
            return new object[ 3 ] {
				OrganizationIdentifier.Default ,
				f.Name,
			MyViewPeriod.Test};
        };
        /// <summary>
        /// Arguments for DeleteNamedPeriod mirror the Id lookup, identifying the record by its
        /// converted Id.
        /// </summary>
        static ServiceParametersDelete deleteParameters = delegate( object resource ) {
                NamedPeriod f = resource as NamedPeriod;
                return new object[ 3 ] {
				OrganizationIdentifier.Default ,
				IdentifierTransformations.ToInternalIdentifier( f.Id ),
			MyViewPeriod.Test};
        };
        /// <summary>
        /// Arguments for CreateNamedPeriod pass the resource object itself as the middle element.
        /// </summary>
        static ServiceParametersAdd addParameters = delegate( object resource ) {
            return new object[ 3 ] {
				OrganizationIdentifier.Default ,
				resource,
			MyViewPeriod.Test};
        };
        /// <summary>
        /// Arguments for UpdateNamedPeriod; the editor item is ignored and only the resource is
        /// sent.
        /// </summary>
        static ServiceParametersUpdate updateParameters = delegate( Item item, object resource ) {
            return new object[ 3 ] {
				OrganizationIdentifier.Default ,
				resource,
			MyViewPeriod.Test};
        };
        /// <summary>
        /// Prepares a new record in place and returns the same instance. Setting IsDeleted to false
        /// with IsDeletedSpecified true is exactly the state FilterDateSet keeps, so a new record
        /// passes the deletion check in the excluding editor. The Name gets a placeholder prompt
        /// text.
        /// </summary>
        static NewDefaultValues newDefaultValues = delegate( object r ) {
            NamedPeriod f = r as NamedPeriod;
            f.IsDeleted = false;
            f.IsDeletedSpecified = true;
            f.Name = "<Ange namnet på datum-villkorte>";
            return f;
        };

        /// <summary>
        /// Wraps a single service result in a one-element sequence; the Id and Name lookups use it
        /// so their single record is enumerated like a list.
        /// </summary>
        public static IEnumerable<Object> iterator( Object result )
        {
            yield return result;
        }

        /// <summary>
        /// Filters bad rows
        /// </summary>
        public IEnumerable<Object> FilterDateSet( Object result )
        {
            // The service result must be an object array; any other type makes the cast throw
            // InvalidCastException.
            foreach (Object resource in ( Object[] )result)
            {
                NamedPeriod f = resource as NamedPeriod;
                // A row survives only if the stored filter accepts it and IsDeleted is both
                // specified and false. For example, IsDeleted=false with IsDeletedSpecified=false
                // is dropped, and so is IsDeleted=true.
                if (filter(f) && f.IsDeletedSpecified == true &&  f.IsDeleted == false)
                    yield return f;
            }
        }

        /// <summary>
        /// Both branches pass a filter that accepts every period and menu position 0, which matches
        /// no case in the switch, so their menu and caption text ids stay empty.
        /// </summary>
        public SimpleClientEditor Create( bool excludeDeleted )
        {
            if ( excludeDeleted )
            {
                // Excluding variant: list results go through FilterDateSet.
                return Create( excludeDeleted, @"Redovisning/Datumregler/Datumregler", "LanvoTo.zalnebex.se/RubberBand/NamedPeriodNoDeleted", delegate( NamedPeriod f ) { return true; }, 0 );
            }
            else
            {
                // Including variant: it uses its own menu entry and component URI, and its list
                // results are not filtered.
                return Create( excludeDeleted, @"Redovisning/Datumregler/Datumregler (alla)", "LanvoTo.zalnebex.se/RubberBand/NamedPeriod", delegate( NamedPeriod f ) { return true; }, 0 );
            }
        }

        public SimpleClientEditor Create( bool excludeDeleted, String menu, String componentUri, Filter filter, int menupos )
        {

            // Stays empty unless menupos is 1 to 7.
            String menuTextId=String.Empty;
            String captionTextId=String.Empty;
            // Stored before the editor is built so that FilterDateSet, handed over below as the
            // list iterator, sees this filter.
            this.filter = filter;
            
            // Stays null unless deleted rows are excluded, which leaves GetNamedPeriods results
            // unfiltered.
            GetIterator getFilter = null;
            if ( excludeDeleted )
            {
                getFilter = FilterDateSet;
            }
                    // Positions 1 through 7 each select a matching pair of menu and caption text
                    // ids; any other value, such as the 0 passed by the one-argument Create, keeps
                    // both empty.
                    switch (menupos){
                    case 1:
                        menuTextId = "Text_Editor_NamedPeriodAllaAktiva_Menu";
                        captionTextId = "Text_Editor_NamedPeriodAllaAktiva_Caption";
                        break;
                    case 2:
                        menuTextId = "Text_Editor_NamedPeriodAlla_Menu";
                        captionTextId = "Text_Editor_NamedPeriodAlla_Caption";
                        break;
                    case 3:
                        menuTextId = "Text_Editor_NamedPeriodKalenderdagar_Menu";
                        captionTextId = "Text_Editor_NamedPeriodKalenderdagar_Caption";
                        break;
                    case 4:
                        menuTextId = "Text_Editor_NamedPeriodHelgdagar_Menu";
                        captionTextId = "Text_Editor_NamedPeriodHelgdagar_Caption";
                        break;
                    case 5:
                        menuTextId = "Text_Editor_NamedPeriodArbetsdagar_Menu";
                        captionTextId = "Text_Editor_NamedPeriodArbetsdagar_Caption";
                        break;
                    case 6:
                        menuTextId = "Text_Editor_NamedPeriodRegler_Menu";
                        captionTextId = "Text_Editor_NamedPeriodRegler_Caption";
                        break;
                    case 7:
                        menuTextId = "Text_Editor_NamedPeriodOvrigadagar_Menu";
                        captionTextId = "Text_Editor_NamedPeriodOvrigadagar_Caption";
                        break;
                    }

            // Rights, service bindings, field layout and actions are all declared in this
            // initializer; fixed Caption and ToolTip strings are set alongside the text ids chosen
            // above.
            SimpleClientEditor i = new SimpleClientEditor()
            {

                Menu = menu,

                RightsAttributes = new RightsAttribute[] { RightsAttribute.NamedPeriod_Update, RightsAttribute.View, RightsAttribute.NamedPeriod_Read }
                ,
                ComponentUri = componentUri
                ,
                Caption = "Datumregler"
                ,
                ToolTip = "ToolTip"
                ,
                MenuTextId = menuTextId
                ,
                CaptionTextId = captionTextId
                ,
                ToolTipTextId = "Text_Editor_NamedPeriod_Caption_ToolTip"
                ,
                DescriptionName = new StringValueDescription()
                {
                    Key = "Name",
                },
                ItemName =  itemNameOf
        ,
                GetIdentity = identityOf
        ,
                ServiceGets = new ServiceDescriptionGet[ 3 ] {
                    new ServiceDescriptionGet(){ Interface=typeof(INamedPeriodService), Parameters = getAllParameters, MethodName="GetNamedPeriods", GetIterator=getFilter},
					new ServiceDescriptionGet(){ 
                        Interface=typeof(INamedPeriodService),
						ArgumentFieldDescriptions = new SimpleClientEditorFieldDescription[] {

						new SimpleClientEditorFieldDescription()
                        {
                            // Argument for the Id lookup: the Id field, hidden and marked as
                            // identity, matching the Id that getByIdParameters reads from the
                            // NamedPeriod.
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.NamedPeriod",
                            FieldName = "Id",
                            TSValueTypeName = "M3.Shared.Items.TSIdent",
							ValueDescription=new IdentValueDescription() {Hidden=true,
							IsIdentity=true
							}
                        },
					} ,
                        Parameters = getByIdParameters ,
					FieldPath = new FieldDescription(){ResourceTypeName = "LanvoTo.WebTime.Bocif.NamedPeriod" },
                        MethodName="GetNamedPeriod" ,
                        GetIterator = iterator
                    },
					new ServiceDescriptionGet(){ 
                        Interface=typeof(INamedPeriodService),
						ArgumentFieldDescriptions = new SimpleClientEditorFieldDescription[] {

						new SimpleClientEditorFieldDescription()
                        {
                            // Argument for the Name lookup: the Name field, hidden and marked as
                            // identity, matching the Name that getByNameParameters passes.
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.NamedPeriod",
                            FieldName = "Name",
                            TSValueTypeName = "M3.Shared.Items.TSString",
							ValueDescription=new StringValueDescription() {Hidden=true,
							IsIdentity=true
							}
                        },
					} ,
                        Parameters = getByNameParameters ,
					FieldPath = new FieldDescription(){ResourceTypeName = "LanvoTo.WebTime.Bocif.NamedPeriod" },
                        MethodName="GetNamedPeriodByName" ,
                        GetIterator = iterator
                    },
},
                ServiceDescriptionDelete = new ServiceDescriptionDelete()
                {
                    Interface = typeof( INamedPeriodService ),
                    MethodName = "DeleteNamedPeriod",
                    Parameters = deleteParameters
                },
                ServiceDescriptionAdd =
				new ServiceDescriptionAdd()
			 {
                 Interface = typeof( INamedPeriodService ),
				 MethodName="CreateNamedPeriod",
				 Parameters = addParameters
			 }
		,
                ServiceDescriptionUpdate =
				new ServiceDescriptionUpdate()
			 {
                 Interface = typeof( INamedPeriodService ),
				 MethodName="UpdateNamedPeriod",
				 Parameters = updateParameters
			 }
		,
                ResourceTypeName = "LanvoTo.WebTime.Bocif.NamedPeriod",
                NewDefaultValues = newDefaultValues,
                FieldGroupList = new List<SimpleClientEditorFieldGroup>(new SimpleClientEditorFieldGroup[]{
new SimpleClientEditorFieldGroup()
{
// A single expanded group holds all five fields of a NamedPeriod.
GroupName="Datum beskrivningar"  ,
ToolTip="toolTip" ,
GroupNameTextId="Text_Editor_NamedPeriod_GroupName"   ,
ToolTipTextId= "Text_Editor_NamedPeriod_GroupName_ToolTip"  ,
Collapsed=false,
FieldList = new List<SimpleClientEditorFieldDescription>(new SimpleClientEditorFieldDescription[]{
new SimpleClientEditorFieldDescription()
{
// Id is a hidden identity field and Name is required with a length of 0 to 4000. PeriodSet is a
// date-set value linked to the all-periods component URI, and IsDeleted and Category are each
// paired with their Specified flag. Category choices come from two parallel lists built by
// LocalizedEnum from the names and the identifiers of NamedPeriodCategory.
ResourceTypeName = "LanvoTo.WebTime.Bocif.NamedPeriod",
FieldName="Id",
TSValueTypeName = "M3.Shared.Items.TSIdent" ,
ValueDescription = new IdentValueDescription()
{
Hidden=true,
Label="Hidden",
ToolTip="Hidden",
IsIdentity=true,
LabelTextId = "Text_Editor_NamedPeriod_Id"   ,
ToolTipTextId = "Text_Editor_NamedPeriod_Id_ToolTip"  
}
}
,
new SimpleClientEditorFieldDescription()
{
ResourceTypeName = "LanvoTo.WebTime.Bocif.NamedPeriod",
FieldName="Name",
TSValueTypeName = "M3.Shared.Items.TSString" ,
ValueDescription = new StringValueDescription()
{
ToolTip="toolTip"
,Label="Namn"
,Hidden=false
,Nullable=false
,DefaultValue=new PRITANEX.Shared.Items.TSString( "defaultValue" )
,MinLen=0
,MaxLen=4000
,LabelTextId = "Text_Editor_NamedPeriod_Name"   ,
ToolTipTextId = "Text_Editor_NamedPeriod_Name_ToolTip"  
}
}
,
new SimpleClientEditorFieldDescription()
{
ResourceTypeName = "LanvoTo.WebTime.Bocif.NamedPeriod",
FieldName="PeriodSet",
TSValueTypeName = "M3.Shared.Items.TSDateSet" ,
ValueDescription = new DateSetValueDescription()
{
Label="Tidintervall villkor",
ToolTip="Ange för vilka datum som intervalltypen gäller.",
NamedDateSetURI="LanvoTo.zalnebex.se/RubberBand/NamedPeriod",
LabelTextId = "Text_Editor_NamedPeriod_PeriodSet"   ,
ToolTipTextId = "Text_Editor_NamedPeriod_PeriodSet_ToolTip"  
}
}
,
new SimpleClientEditorFieldDescription()
{
ResourceTypeName = "LanvoTo.WebTime.Bocif.NamedPeriod",
FieldName="IsDeleted",
FieldName_IsSpecified="IsDeletedSpecified",
TSValueTypeName = "M3.Shared.Items.TSBool" ,
ValueDescription = new BoolValueDescription()
{
Label="Ta bort Period regel"
,ToolTip="Anger om Period regeln är markerad som borttagen."
,Default=new PRITANEX.Shared.Items.TSBool(false)
,LabelTextId = "Text_Editor_NamedPeriod_IsDeleted"   ,
ToolTipTextId = "Text_Editor_NamedPeriod_IsDeleted_ToolTip"  
}
}
,
new SimpleClientEditorFieldDescription()
{
ResourceTypeName = "LanvoTo.WebTime.Bocif.NamedPeriod",
FieldName="Category",
FieldName_IsSpecified="CategorySpecified",
TSValueTypeName = "M3.Shared.Items.TSEnum" ,
ValueDescription = new EnumValueDescription()
{
ToolTip="toolTip"
,Label="Datumregel klass"
,Hidden=false
,Nullable=false
, Values = new List<String>( LocalizedEnum.GetNames( typeof(NamedPeriodCategory) ) ),
ValueIdentifiers = new List<String>( LocalizedEnum.GetIdentifiers( typeof(NamedPeriodCategory) ) ),
LabelTextId = "Text_Editor_NamedPeriod_Category"   ,
ToolTipTextId = "Text_Editor_NamedPeriod_Category_ToolTip"  
}
}
}),
}
}),
                ChildEditors = new List<ReferenceValueDescription>(new ReferenceValueDescription[]{
}),
                DetailedChildEditors = new List<ReferenceValueDescription>(new ReferenceValueDescription[]{
}),
                ActionList = new List<ActionDescription>(new ActionDescription[]{
new ActionDescription()
{
                 // Four actions, each tied to an action group: save validates and commits, new
                 // begins a record, delete removes, and undo restores from the server.
                 Label="Spara",
				 LabelTextId = "Text_Editor_NamedPeriod_Save"   ,
				 Group = ActionDescription.ActionGroup.ActionGroup_ValidateCommit
},
new ActionDescription()
{
                 Label="Ny",
				 LabelTextId = "Text_Editor_NamedPeriod_New"   ,
				 Group = ActionDescription.ActionGroup.ActionGroup_Begin,
                 ConstructionRelations = new List<ConstructionRelation>(new ConstructionRelation[]{
new ConstructionRelation()
{
                         // New records are constructed against the all-periods component URI, the
                         // same URI the PeriodSet field refers to, with no list relations.
                         Uri = "LanvoTo.zalnebex.se/RubberBand/NamedPeriod",
                         ListRelations = new List<Relation>(new Relation[]{
}),
}
}),
}
,
new ActionDescription()
{
                 Label="Ta bort",
				 LabelTextId = "Text_Editor_NamedPeriod_Delete"   ,
				 Group = ActionDescription.ActionGroup.ActionGroup_Delete
}
,
new ActionDescription()
{
                 Label="Ångra",
				 LabelTextId = "Text_Editor_NamedPeriod_Reload"   ,
				 Group = ActionDescription.ActionGroup.ActionGroup_RestoreServer
}
}),
            };
            // The SimpleClientEditor itself is not returned; callers receive what
            // CreateItemDescription produces from it.
            return i.CreateItemDescription();
        }
    }
}
