/*
 * Describes a hierarchical editor for organizational units. Static delegates turn a unit into
 * service-call argument arrays, a display name, an identity, default values, and parent and child
 * values for the tree. Create wires these delegates, field groups, child editors and actions into
 * one editor description. When units are fetched, ServiceGetParametersM builds the arguments, and
 * the returned array passes through Iterator, which links every nested sub-unit to its parent
 * before yielding the top-level units. The delegate fields are static, so every editor built by
 * Create shares the same delegate instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using PRITANEX.Shared.Remoting;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Transformations;


namespace LanvoTo.Component.Organization.Items.RubberBand
{
  /// <summary>
  /// Has only static members. Each delegate field is set once by its initializer, and Create is the
  /// single public entry point that assembles them, while Iterator and FillParentIterator are
  /// public so the fetch path can post-process results.
  /// </summary>
  public class EditorOrganizationalUnit
  {

    /// <summary>
    /// Supplies the display name of a unit by casting the object straight to OrganizationalUnit, so
    /// any other type throws InvalidCastException rather than yielding a fallback name.
    /// </summary>
    private   static ToItemName ToItemNameM = (delegate(object r)
    {
#pragma warning disable 618
        // The warning suppression spans only the Name read and is restored immediately, so other
        // obsolete-member uses in the file still warn.
        return new TSString(((OrganizationalUnit) r).Name);
#pragma warning restore 618
    });

    /// <summary>
    /// Reads the identity from the item's value list under the key "Id". This key must match the
    /// Key of the hidden identity field that Create declares, or the lookup finds no entry.
    /// </summary>
    private   static GetIdentity GetIdentityM = (delegate( Item i )
    {
        // Uses the ValueList indexer directly, so the behaviour for a missing "Id" entry is
        // whatever that indexer does, with no fallback here.
        return i.ValueList["Id"];
    });

    /// <summary>
    /// Builds the argument array for the fetch-descendants call. The middle slot is an Identifier
    /// for the predicate unit's parent, or null when that parent can't be resolved.
    /// </summary>
    private static ServiceParametersGet  ServiceGetParametersM =(delegate( object resourcePredicate )
    {
        // Starts as null, so every failed check below leaves the parent slot empty instead of
        // throwing.
        Identifier parent = null;
        // Uses a safe cast, so a predicate that is not an OrganizationalUnit, including null,
        // simply yields no parent.
        OrganizationalUnit ou = resourcePredicate as OrganizationalUnit;
        // Each link in the chain is checked in order (unit, wrapper, wrapped item type, Id)
        // because the casts that follow would fail on any missing link. The item must be an
        // OrganizationalUnit, or a subclass of one, since this uses "is".
        if (ou != null && ou.ParentUnit != null && ou.ParentUnit.Item is OrganizationalUnit && ((OrganizationalUnit)ou.ParentUnit.Item).Id != null)
        {
            // ToInternalId returns a nullable value. It is empty when the Id has no internal form,
            // and then the parent stays null.
            var pIid = ((OrganizationalUnit)ou.ParentUnit.Item).Id.ToInternalId();
            if(pIid.HasValue)
            {
            // Narrows the nullable to int. It is then formatted as decimal text, so an internal id
            // of 42 becomes Identifier(null, "42").
            var pIdInt = (int)pIid;
            parent = new Identifier(null, pIdInt.ToString());
            }
        }

        // Three elements: the default organization identifier, the parent Identifier (possibly
        // null) and the test view period. The same first and last values appear in every parameter
        // array in this class.
        return new object[] { OrganizationIdentifier.Default, parent, Services.MyViewPeriod.Test };
    });


    /// <summary>
    /// Builds the delete arguments from the unit's first Id element. The direct cast means a
    /// resource of another type throws here.
    /// </summary>
    private static ServiceParametersDelete ServiceDeleteParametersM = (delegate( object resource )
    {
        // Three elements: default organization, Id[0] and the test view period, in that order.
        return new object[] { OrganizationIdentifier.Default, ((OrganizationalUnit)resource).Id[0], Services.MyViewPeriod.Test };
    });

    /// <summary>
    /// Builds the create arguments. The parent slot is filled only when the unit's parent item is
    /// exactly an OrganizationalUnit.
    /// </summary>
    private   static ServiceParametersAdd ServiceAddParametersM = (delegate( object resource  )
    {

        // A safe cast is used, yet the next check reads ou.ParentUnit, so the resource is expected
        // to be an OrganizationalUnit whenever this delegate runs.
        var ou = resource as OrganizationalUnit;
        // Stays null for top-level units, so the service receives no parent identifier for them.
        Identifier parentId=null;
        // Unlike the fetch delegate, this compares exact runtime types. An item whose type derives
        // from OrganizationalUnit therefore fails the test and leaves parentId null.
        if (ou.ParentUnit != null
            && ou.ParentUnit.Item != null
            && ou.ParentUnit.Item.GetType() == typeof(OrganizationalUnit))
        {
            // Converts with ToInternalIdentifier, not the ToInternalId-then-string route used when
            // fetching. The two delegates build the parent identifier in different ways.
            parentId=(ou.ParentUnit.Item as OrganizationalUnit).Id.ToInternalIdentifier();
        }
        // Four elements, one more than get and delete: default organization, parent identifier,
        // the whole unit as the payload, and the test view period.
        return new object[] { OrganizationIdentifier.Default, parentId, resource, Services.MyViewPeriod.Test };
    }) ;

    /// <summary>
    /// Builds the update arguments. The payload is the resource itself, and the second slot is
    /// always null.
    /// </summary>
    private   static ServiceParametersUpdate ServiceUpdateParametersM = (delegate( Item item, 
                                                                                 object resource )
    {
        // Layout matches the create array (organization, second slot, resource, period), but the
        // second slot carries null instead of a parent identifier.
        return new object[] { OrganizationIdentifier.Default, null, resource,
                                         Services.MyViewPeriod.Test };
    });

    /// <summary>
    /// Prepares a freshly created unit before the editor shows it, by giving it an empty Subsidiary
    /// object.
    /// </summary>
    private   static NewDefaultValues NewDefaultValuesM = (delegate(object r)
    {
       // Safe cast: a non-OrganizationalUnit argument leaves r1 null, and the assignment on the
       // next line would then throw.
       var r1=r as OrganizationalUnit;
        // Makes sure the Subsidiary.Name field declared in Create reads from an object on a new
        // unit instead of meeting a null Subsidiary.
        r1.Subsidiary=new Subsidiary();
        // Returns the same instance it received, now changed in place, not a copy.
        return r1;
      });

    //Supporting functions

    private static GetParentValue GetParentValueOrganizationalUnitM =
                                           (delegate( object p, object  r ) // get parent value function
    {
        // Takes the parent value from p's own Id. The second argument is not read. For example, an
        // internal id of 7 produces TSRef(7).
        var parentId=((OrganizationalUnit)p).Id.ToInternalId();
        // When the Id has no internal form, a null reference value is returned instead, so the
        // field shows no parent rather than failing.
        if (parentId.HasValue)
        {
            var s = new TSRef((int?)parentId);
            return s;
        }
        else
            return    TSRef.Null();
    });

    private   static GetChildValues GetChildValueOrganizationalUnitM =
            ( delegate( object r ) // get child values function
              {
                  // Returns an empty array in place of a null SubUnits list, so tree code that
                  // walks the children can always enumerate the result. Non-null lists are
                  // returned as they are, not copied.
                  return ((OrganizationalUnit) r).SubUnits == null ? new OrganizationalUnit[0] : ((OrganizationalUnit) r).SubUnits;
              });

    private static GetParentValue GetParentValueM =
                                                (delegate(object p , object  r) // get parent value function
    {
        // Computes the same value from the same Id as GetParentValueOrganizationalUnitM. It is
        // attached to the hidden tree-filler field, while the other delegate backs the visible
        // read-only parent field.
        var parentId = ((OrganizationalUnit) p).Id.ToInternalId();
        if (parentId.HasValue)
        {
            // Wraps the internal id in a TSRef. For internal id 12 the field value is TSRef(12).
            var s=new TSRef((int?)parentId);
            return s;
        }
        else
            return TSRef.Null(); 
    });

    public static IEnumerable<object> Iterator( object result )
    {
        // Expects the fetch result to be an OrganizationalUnit array. Any other type becomes null
        // through the safe cast.
        var list = result as OrganizationalUnit[];
        // Because this method uses yield, this call runs only when enumeration starts, not when
        // Iterator is called. Enumerating the sequence a second time runs it again, but units that
        // already have a parent keep it.
        FillParentIterator(null, list);

        // Yields only the top-level units of the result. Descendants remain reachable through each
        // unit's SubUnits, now linked back to their parents.
        foreach (var item in list)
        {
            yield return item;
        }
    }

    /// <summary>
    /// Walks the unit tree depth-first and gives every descendant a ParentUnit that wraps its
    /// containing unit. For example, if A holds B and B holds C, then B.ParentUnit wraps A and
    /// C.ParentUnit wraps B. The recursion depth equals the tree depth.
    /// </summary>
    public static void FillParentIterator( OrganizationalUnit parent, OrganizationalUnit[] subUnits )
    {
        // Each element is dereferenced without a check, so the array must not contain null
        // entries.
        foreach (var subUnit in subUnits)
        {
            // ReferenceEquals tests for null without any overloaded equality operator. A null
            // parent means the top-level call, whose units are left untouched. Only a missing
            // ParentUnit is filled, so a parent set by the service is never replaced.
            if (!ReferenceEquals(parent,null) && subUnit.ParentUnit == null)
            {
                // The unit is wrapped in OrganizationalUnitOrRoot because that is the type
                // ParentUnit holds. Fetching and adding later read the unit back from Item.
                subUnit.ParentUnit = new OrganizationalUnitOrRoot(parent);
            }
            // A null SubUnits list marks a leaf. The recursion stops there, which is also why no
            // empty-array substitute is needed in this method.
            if (subUnit.SubUnits != null)
            {
                // Passes the current unit as the parent for the next level, so linking runs from
                // the top of the tree downwards.
                FillParentIterator(subUnit, subUnit.SubUnits);
            }

        }
    }

    /// <summary>
    /// Builds a new editor configuration on each call. It holds the service bindings, the fields in
    /// two groups, the child editors and the actions, and is finished by CreateItemDescription.
    /// </summary>
    public static SimpleClientEditor Create()
    {
      // Every service description binds the same service interface and takes its argument array
      // from one of the static parameter delegates. The ItemName and GetIdentity delegates,
      // together with the DescriptionName key "Name", tie the editor's display and identity to the
      // unit's Name and Id.
      var x=new SimpleClientEditor
                          {
                              ComponentUri ="LanvoTo.zalnebex.se/RubberBand/OrganisationalUnitRegister",
                              Caption = "Organisationsregister",
                              ToolTip = "ToolTip",
                              CaptionTextId = "Text_Editor_OrganizationalUnit_Caption", 
                              ToolTipTextId = "Text_Editor_OrganizationalUnit_Caption_ToolTip", 
                              DescriptionName = new StringValueDescription { Key = "Name" },
                              ItemName = ToItemNameM,
                              GetIdentity =GetIdentityM,
                              ServiceGets = new[] { new ServiceDescriptionGet
                              {
                                  // This is the only fetch binding. The descendants call gets its
                                  // arguments from ServiceGetParametersM, and its result goes
                                  // through Iterator so that parent links exist before the tree
                                  // fields read them.
                                  Interface = typeof(IOrganizationalUnitService),
                                  Parameters = ServiceGetParametersM,
                                  MethodName = "GetOrganizationalUnitDescendants",
                                  GetIterator = Iterator
                              }
                              },
                              ServiceDescriptionDelete = new ServiceDescriptionDelete
                              {
                                  Interface = typeof(IOrganizationalUnitService),
                                  MethodName = "DeleteOrganizationalUnit",
                                  Parameters = ServiceDeleteParametersM
                              },
                              ServiceDescriptionAdd = new ServiceDescriptionAdd
                              {
                                  Interface = typeof(IOrganizationalUnitService),
                                  MethodName = "CreateOrganizationalUnit",
                                  Parameters = ServiceAddParametersM
                              },
                              ServiceDescriptionUpdate = new ServiceDescriptionUpdate
                              {
                                  Interface = typeof(IOrganizationalUnitService),
                                  MethodName = "UpdateOrganizationalUnit",
                                  Parameters = ServiceUpdateParametersM
                              },
                              NewDefaultValues = NewDefaultValuesM,
                              ResourceTypeName = "LanvoTo.WebTime.Bocif.OrganizationalUnit",


                              FieldGroupList = new List<SimpleClientEditorFieldGroup>() {
                                  new SimpleClientEditorFieldGroup
                                                                    {GroupName = "Organisations enhet",
                                                                     ToolTip = "Fyll i och var glad",
                                                                     GroupNameTextId = "Text_Editor_OrganizationalUnit_GroupName",
                                                                     ToolTipTextId = "Text_Editor_OrganizationalUnit_GroupName_ToolTip", FieldList = new List<SimpleClientEditorFieldDescription>() 
                                                    {
                         new SimpleClientEditorFieldDescription // Hidden field identity
                        {
                            // Declares the hidden identity field first. Its value key "Id" is the
                            // key GetIdentityM reads, and IsIdentity marks it as the unit's
                            // identity. After it come two fields on ParentUnit.Item.Id: a visible
                            // read-only reference whose predicate maps ParentUnit.Item.Id to Id,
                            // and a hidden tree filler whose predicate maps the other way. Between
                            // them sits the hidden SubUnits list, fed by
                            // GetChildValueOrganizationalUnitM, whose predicate also maps Id to
                            // ParentUnit.Item.Id.
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.OrganizationalUnit",
                            FieldName = "Id",
                            TSValueTypeName = "M3.Shared.Items.TSIdent",
                            ValueDescription = new IdentValueDescription
                                                   {
                                                       Key = "Id",
                                                       Hidden = true,
                                                       Label = "Hidden",
                                                       ToolTip = "Hidden",
                                                       IsIdentity = true
                                                   }
                        },
                            new SimpleClientEditorFieldDescription // Parent unit
                        {
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.OrganizationalUnit",
                            FieldName = "ParentUnit.Item.Id",
                            TSValueTypeName = "M3.Shared.Items.TSRef",
                            parentValue = GetParentValueOrganizationalUnitM, 
                            IsReadonly = true,
                            ValueDescription = new ReferenceValueDescription
                                                   {
                                                       Label = "Överordnad enhet",
                                                       Nullable = true,
                                                       Predicate = new PredicateCollection(
                                                           new Relation("ParentUnit.Item.Id", "Id")),
                                                       ToolTip = "Förälder enhet",
                                                       Uri ="LanvoTo.zalnebex.se/RubberBand/OrganisationalUnitList",
                                                       LabelTextId = "Text_Editor_OrganizationalUnit_ParentUnit",
                                                       ToolTipTextId = "Text_Editor_OrganizationalUnit_ParentUnit_ToolTip"
                                                   }

                        },
                            new SimpleClientEditorFieldDescription // Sub units
                        {
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.OrganizationalUnit",
                            FieldName = "SubUnits",
                            TSValueTypeName = "M3.Shared.Items.TSItemList",
                            KeyValueList = "SubUnits",
                            GetChildValues = GetChildValueOrganizationalUnitM,
                            ValueDescription = new TreeReferenceValueDescription // Used in tree to get the source for the child values
                                                   {
                                                       Key = "SubUnits",
                                                       KeyValueList = "SubUnits",
                                                       Hidden = true,
                                                       Predicate = new PredicateCollection(
                                                           new Relation("Id", "ParentUnit.Item.Id") )
                                                   }
                        },
                            new SimpleClientEditorFieldDescription // Filler item for tree structure
                        {
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.OrganizationalUnit",
                            FieldName = "ParentUnit.Item.Id",
                            TSValueTypeName = "M3.Shared.Items.TSRef",
                            parentValue = GetParentValueM, 
                            IsReadonly = true,
                            ValueDescription = new TreeReferenceValueDescription
                                                   {
                                                       Hidden = true,
                                                       Predicate = new PredicateCollection(
                                                           new Relation("Id", "ParentUnit.Item.Id"))
                                                   }
                        },
                        new SimpleClientEditorFieldDescription // Name
                        {
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.OrganizationalUnit",
                            FieldName = "Name",
                            TSValueTypeName = "M3.Shared.Items.TSString",
                            IsReadonly=true,
                            ValueDescription = new StringValueDescription
                                                   {
                                                       Key = "Name",
                                                       Label = "Namn",
                                                       ToolTip = "Ange enhetens/avdelningens namn",
                                                       DefaultValue = new TSString(""),
                                                       MaxLen = 4000,
                                                       MinLen = 0,
                                                       LabelTextId = "Text_Editor_OrganizationalUnit_Name",
                                                       ToolTipTextId = "Text_Editor_OrganizationalUnit_Name_ToolTip"
                                                   }
                        },

                        new SimpleClientEditorFieldDescription // Subsidiary
                        {
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.OrganizationalUnit",
                            FieldName = "Subsidiary.Name",
                            TSValueTypeName = "M3.Shared.Items.TSRef",
                            IsReadonly = true,
                            ValueDescription = new ReferenceValueDescription
                                                   {
                                                       Label = "Företag",
                                                       Predicate = new PredicateCollection(
                                                           new Relation("Subsidiary.Name", "Name")),
                                                       ToolTip = "Enhetens juridiska person",
                                                       Uri =  "LanvoTo.zalnebex.se/RubberBand/Subsidiary",
                                                       LabelTextId = "Text_Editor_OrganizationalUnit_Subsidiary_Name",
                                                       ToolTipTextId= "Text_Editor_OrganizationalUnit_Subsidiary_Name_ToolTip"

                                                   }
                        }



                                                }
                                                },
                                  new SimpleClientEditorFieldGroup
                                                  {
                                                      GroupName = "Antal underenheter",                                                      
                                                      GroupNameTextId = "Text_Editor_OrganizationalUnit_SubUnitCount_GroupName",
                                                      Collapsed = true,
                                                      FieldList = new List<SimpleClientEditorFieldDescription>()
                                                      {
                                                          new SimpleClientEditorFieldDescription
                                                              {
                                                                  // Starts the second group, which is collapsed and
                                                                  // holds four read-only statistics counts. Only
                                                                  // SubUnitCount has a lower bound of int.MinValue;
                                                                  // the other three start at 0. The ResourceCount,
                                                                  // TerminalCount and EmployeeGroupCount field names
                                                                  // are the KeyCount values of the child editors
                                                                  // below, so renaming one of them requires changing
                                                                  // the other as well.
                                                                  ResourceTypeName =
                                                                      "LanvoTo.WebTime.Bocif.OrganizationalUnit",
                                                                  FieldName = "Statistics.SubUnitCount",
                                                                  TSValueTypeName = "M3.Shared.Items.TSInt32",
                                                                  IsReadonly = true,
                                                                  ValueDescription = new Int32ValueDescription
                                                                                         {
                                                                                             Label = "Antal underenheter",
                                                                                             ToolTip =
                                                                                                 "Antal undernoder",
                                                                                             Max =
                                                                                                 new TSInt32(
                                                                                                 int.MaxValue),
                                                                                             Min =
                                                                                                 new TSInt32(
                                                                                                 int.MinValue),
                                                                                             LabelTextId = "Text_Editor_OrganizationalUnit_Statistics_SubUnitCount",
                                                                                             ToolTipTextId = "Text_Editor_OrganizationalUnit_Statistics_SubUnitCount_ToolTip"
                                                                                         }
                                                              },new SimpleClientEditorFieldDescription
                                                              {
                                                                  ResourceTypeName =
                                                                      "LanvoTo.WebTime.Bocif.OrganizationalUnit",
                                                                  FieldName = "Statistics.ResourceCount",
                                                                  TSValueTypeName = "M3.Shared.Items.TSInt32",
                                                                  IsReadonly = true,
                                                                  ValueDescription = new Int32ValueDescription
                                                                                               {
                                                                                                   Label = "Antal anställda",
                                                                                                   ToolTip =
                                                                                                       "Antal undernoder",
                                                                                                   Max =
                                                                                                       new TSInt32(
                                                                                                       int.MaxValue),
                                                                                                   Min = new TSInt32(0),
                                                                                                   LabelTextId = "Text_Editor_OrganizationalUnit_Statistics_ResourceCount",
                                                                                                   ToolTipTextId = "Text_Editor_OrganizationalUnit_Statistics_ResourceCount_ToolTip"

                                                                                               }
                                                              },new SimpleClientEditorFieldDescription
                                                              {
                                                                  ResourceTypeName =
                                                                      "LanvoTo.WebTime.Bocif.OrganizationalUnit",
                                                                  FieldName = "Statistics.TerminalCount",
                                                                  TSValueTypeName = "M3.Shared.Items.TSInt32",
                                                                  IsReadonly = true,
                                                                  ValueDescription = new Int32ValueDescription
                                                                                               {
                                                                                                   Label = "Antal terminaler",
                                                                                                   ToolTip =
                                                                                                       "Antal terminaler",
                                                                                                   Max =
                                                                                                       new TSInt32(
                                                                                                       int.MaxValue),
                                                                                                   Min = new TSInt32(0),
                                                                                                   LabelTextId = "Text_Editor_OrganizationalUnit_Statistics_TerminalCount",
                                                                                                   ToolTipTextId = "Text_Editor_OrganizationalUnit_Statistics_TerminalCount_ToolTip"
                                                                                               }
                                                              },new SimpleClientEditorFieldDescription
                                                              {
                                                                  ResourceTypeName =
                                                                      "LanvoTo.WebTime.Bocif.OrganizationalUnit",
                                                                  FieldName = "Statistics.EmployeeGroupCount",
                                                                  TSValueTypeName = "M3.Shared.Items.TSInt32",
                                                                  IsReadonly = true,
                                                                  ValueDescription = new Int32ValueDescription
                                                                                               {
                                                                                                   Label = "Antal Persongrupper",
                                                                                                   ToolTip =
                                                                                                       "Antal persongrupper",
                                                                                                   Max =
                                                                                                       new TSInt32(
                                                                                                       int.MaxValue),
                                                                                                   Min = new TSInt32(0),
                                                                                                   LabelTextId = "Text_Editor_OrganizationalUnit_Statistics_EmployeeGroupCount",
                                                                                                   ToolTipTextId = "Text_Editor_OrganizationalUnit_Statistics_EmployeeGroupCount_ToolTip"
                                                                                               }
                                                              }
                                                      }
                                                  }
                                      },

                             ChildEditors = new List<ReferenceValueDescription> {
                                 new ReferenceValueDescription
                                                 {
                                                  // Three one-to-many child editors, each linked by
                                                  // Relation("Id", "Id") and each paired through
                                                  // KeyCount with a statistics field. SubUnitCount has
                                                  // no child editor here; sub-units are reached
                                                  // through the SubUnits tree field instead.
                                                  Uri = "LanvoTo.zalnebex.se/RubberBand/EmployeeRegister",
                                                  KeyCount = "Statistics.ResourceCount",
                                                  Key="Id",
                                                  One2Many = true,
                                                  Predicate = new PredicateCollection(new Relation("Id", "Id"))
                                                    
                                                    }

                                                                        ,
                                 
                                                        new ReferenceValueDescription
                                                                {
                                                                    Uri =  "LanvoTo.zalnebex.se/RubberBand/TerminalRegister",
                                                                    Key="Id",
                                                                    KeyCount = "Statistics.TerminalCount",
                                                                   One2Many = true,
                                                                   Predicate = new PredicateCollection(
                                                                       new Relation( "Id", "Id"))


                                                                  }
                                                        ,

                                 new ReferenceValueDescription
                                                                {
                                                                    Uri =  "LanvoTo.zalnebex.se/RubberBand/EmployeeGroup",
                                                                    Key="Id",
                                                                    KeyCount = "Statistics.EmployeeGroupCount",

                                                                   One2Many = true,
                                                                   Predicate = new PredicateCollection(
                                                                       new Relation( "Id", "Id"))


                                                                  }

                             },
                             DetailedChildEditors = new List<ReferenceValueDescription>{
                                 new ReferenceValueDescription
                                                 {
                                                  // The detailed child editors are two one-to-many
                                                  // lists linked by Id like the ordinary child
                                                  // editors, but with no KeyCount, so no statistics
                                                  // field is tied to them.
                                                  Uri = "LanvoTo.zalnebex.se/RubberBand/EmployeePermissionList",
                                                  Key="Id",
                                                  One2Many = true,
                                                  Predicate = new PredicateCollection(new Relation("Id", "Id"))
                                                    
                                                    }

                                                        ,
                                 
                                                        new ReferenceValueDescription
                                                                {
                                                                    Uri =  "LanvoTo.zalnebex.se/RubberBand/EmployeeGroupPermissionList",
                                                                    Key="Id",
                                                                   One2Many = true,
                                                                   Predicate = new PredicateCollection(
                                                                       new Relation( "Id", "Id"))


                                                                  }
                             },
                             ActionList = new List<ActionDescription>
                                               {
                                                   new ActionDescription
                                                       {
                                                           // Six actions in display order: save, three "new"
                                                           // actions, delete and clear. Each new action carries
                                                           // one ConstructionRelation. The organizational-unit
                                                           // one has an empty predicate, the employee-group one
                                                           // maps Id to Id, and the terminal one maps Id to
                                                           // OrganizationalUnit.Id. Every literal label is
                                                           // paired with a text id.
                                                           Label = "Spara",
                                                           LabelTextId = "Text_Editor_OrganizationalUnit_Save",
                                                           Group = ActionDescription.ActionGroup.Save
                                                       },
                                                   new ActionDescription
                                                       {
                                                           Label = "Ny organisationsenhet",
                                                           LabelTextId = "Text_Editor_OrganizationalUnit_OrganisationalUnit_New",
                                                           Group = ActionDescription.ActionGroup.New,
                                                           ConstructionRelations =new List<ConstructionRelation>
                                                                                      {new ConstructionRelation(
                                                                                           "LanvoTo.zalnebex.se/RubberBand/OrganisationalUnitRegister",
                                                                                           new PredicateCollection())}
                                                       },
                                                   new ActionDescription
                                                   {
                                                       Label = "Ny personalgrupp",
                                                       LabelTextId = "Text_Editor_OrganizationalUnit_EmployeeGroup_New",
                                                       Group = ActionDescription.ActionGroup.New,
                                                       ConstructionRelations =new List<ConstructionRelation>
                                                                                  {new ConstructionRelation(
                                                                                       "LanvoTo.zalnebex.se/RubberBand/EmployeeGroup",
                                                                                       new PredicateCollection(new Relation("Id","Id")))}
                                                   },
                                                   new ActionDescription
                                                   {
                                                       Label = "Ny terminal",
                                                       LabelTextId = "Text_Editor_OrganizationalUnit_TerminalRegister_New",
                                                       Group = ActionDescription.ActionGroup.New,
                                                       ConstructionRelations=new List<ConstructionRelation>
                                                                                 {new ConstructionRelation(
                                                                                      "LanvoTo.zalnebex.se/RubberBand/TerminalRegister",
                                                                                      new PredicateCollection(new Relation("Id","OrganizationalUnit.Id")))}
                                                   },
                                                   new ActionDescription
                                                       {
                                                           Label = "Ta bort",
                                                           LabelTextId = "Text_Editor_OrganizationalUnit_Delete",
                                                           Group = ActionDescription.ActionGroup.Delete
                                                       },
                                                   new ActionDescription
                                                       {
                                                           Label = "Ångra",
                                                           LabelTextId = "Text_Editor_OrganizationalUnit_Reload",
                                                           Group = ActionDescription.ActionGroup.Clear
                                                       }
                                               }
                          }.CreateItemDescription();
      // Callers receive whatever CreateItemDescription returned from the configured editor. The
      // delegates inside it are the shared static instances, not per-call copies.
      return x;
    }
}
}
