/*
 * Builds the description of a client-side editor for terminal records, which appear as
 * TimeRTerminal resources. The static delegates convert between service calls and editor items:
 * they build argument arrays for the get, create, update and delete calls, pull identities, fill
 * defaults for new records and make a display name. Create gathers these delegates into one
 * SimpleClientEditor, together with field groups, reference lookups and actions, and returns what
 * its CreateItemDescription produces. One of the read paths calls an organizational-unit service
 * and flattens the terminals attached to each returned unit with GetIteratorTerminal. The
 * delegates share no mutable state, and every argument array starts with
 * OrganizationIdentifier.Default.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Component.Organization.Items.RubberBand
{   
    /// <summary>
    /// Holds only static members: the delegate fields are read only when Create puts them into the
    /// editor description, so each call to Create gets the same delegate instances inside a new
    /// descriptor.
    /// </summary>
    public class EditorTerminal
{
    /// <summary>
    /// Builds the item's display text from a terminal, e.g. SerialNumber 42 and Description
    /// "Entrance" give "S/N: 42 - Entrance". The direct casts throw InvalidCastException for any
    /// object that is not a TimeRTerminal. A null Description is joined as an empty string, giving
    /// "S/N: 42 - ".
    /// </summary>
    static ToItemName toItemName = (r) => { return new TSString("S/N: " + ((LanvoTo.WebTime.Bocif.TimeRTerminal)r).SerialNumber.ToString() + " - " + ((LanvoTo.WebTime.Bocif.TimeRTerminal)r).Description); };
        
    /// <summary>
    /// Reads the identity straight from the item's value list under the key "Id", which matches the
    /// FieldName of the hidden identity field in the first field group. Renaming that field means
    /// changing this key and the one in parametersUpdate.
    /// </summary>
    static GetIdentity getIdentity = (i) => { return i.ValueList["Id"]; };

    /// <summary>
    /// Turns a GetOrganizationalUnitsWithInclude result into a flat sequence of terminals. The
    /// result must be an object[] whose elements are all OrganizationalUnit. Because the method
    /// uses yield, the casts and the walk happen only while the caller enumerates, not when the
    /// method is called.
    /// </summary>
    public static IEnumerable<Object> GetIteratorTerminal(Object result)
    {
        // A null result makes this foreach throw NullReferenceException on the first MoveNext. An
        // element that is not an OrganizationalUnit throws InvalidCastException at the point the
        // walk reaches it.
        foreach (Object item in (object[])result)
        {
            LanvoTo.WebTime.Bocif.OrganizationalUnit ou = ((LanvoTo.WebTime.Bocif.OrganizationalUnit)item);
            // Units with a null or empty Terminals array contribute nothing. For example, units
            // holding [T1, T2], null and [T3] yield T1, T2 and T3 in that order.
            if (ou.Terminals != null && ou.Terminals.Length > 0)
            {
                // Terminals are yielded in array order within each unit, and units are taken in
                // result order, so the output keeps the service's ordering.
                foreach (LanvoTo.WebTime.Bocif.TimeRTerminal t in ou.Terminals)
                {
                    yield return t;
                }
            }
        }
    }

    /// <summary>
    /// Builds the three arguments for GetTerminals: the default organization identifier, the
    /// terminal's Id, and the view period. A null predicate sends null in the Id position. A
    /// non-null predicate must be a TimeRTerminal, or the cast throws.
    /// </summary>
    static ServiceParametersGet terminalParametersGet = (resourcePredicate) =>
    {
        return new Object[] { 
                    LanvoTo.WebTime.Bocif.OrganizationIdentifier.Default, 
                    resourcePredicate == null?null:((LanvoTo.WebTime.Bocif.TimeRTerminal)resourcePredicate).Id, 
                    LanvoTo.Component.Organization.Items.Services.MyViewPeriod.Test };
    };

    /// <summary>
    /// Builds the four arguments for GetOrganizationalUnitsWithInclude. The middle arguments match
    /// terminalParametersGet except that the predicate must be an OrganizationalUnit. The extra
    /// last argument is a pipe-delimited include string naming the terminal software paths.
    /// </summary>
    static ServiceParametersGet organizationalUnitParametersGet = (resourcePredicate) =>
    {
        return new Object[]{
            LanvoTo.WebTime.Bocif.OrganizationIdentifier.Default, 
            resourcePredicate == null?null:((LanvoTo.WebTime.Bocif.OrganizationalUnit)resourcePredicate).Id, 
            LanvoTo.Component.Organization.Items.Services.MyViewPeriod.Test, 
            "|Terminal/TerminalAppSoftware|Terminal/TerminalOsSoftware"
        };
    };

    /// <summary>
    /// Passes the resource to DeleteTerminal unchanged, placed between the default organization
    /// identifier and the view period. No cast or check is done here.
    /// </summary>
    static ServiceParametersDelete parametersDelete = (resource) =>
    {
        return new Object[]{LanvoTo.WebTime.Bocif.OrganizationIdentifier.Default, resource, LanvoTo.Component.Organization.Items.Services.MyViewPeriod.Test};
    };

    /// <summary>
    /// Builds the CreateTerminal arguments. The parent unit's Id goes through ToInternalIdentifier
    /// and comes before the terminal itself. Because of the `as` cast, a non-terminal resource
    /// becomes null and the r.OrganizationalUnit.Id access throws NullReferenceException. A
    /// terminal with a null OrganizationalUnit fails the same way, so a placement must be set
    /// before a create.
    /// </summary>
    static ServiceParametersAdd parametersAdd = (resource) => 
    {
        LanvoTo.WebTime.Bocif.TimeRTerminal r = (resource as LanvoTo.WebTime.Bocif.TimeRTerminal);
        return new Object[]
        {
            LanvoTo.WebTime.Bocif.OrganizationIdentifier.Default,
            LanvoTo.Transformations.IdentifierTransformations.ToInternalIdentifier(r.OrganizationalUnit.Id),
            r,
            LanvoTo.Component.Organization.Items.Services.MyViewPeriod.Test
        };
    };

    /// <summary>
    /// Used as the GetIdentity of the add descriptor: after a create, the terminal's Id is
    /// converted with ToInternalId and its Value is wrapped in a TSIdent. This mirrors the TSIdent
    /// type declared on the hidden Id field.
    /// </summary>
    static GetIdentityFromResource getIdentityFromResource = (r) => 
    {
        // The `as` cast means a resource of another type reaches tr.Id as null and throws
        // NullReferenceException.
        LanvoTo.WebTime.Bocif.TimeRTerminal tr = (r as LanvoTo.WebTime.Bocif.TimeRTerminal);
        return new TSIdent((LanvoTo.Transformations.IdentifierTransformations.ToInternalId(tr.Id).Value));
    };

    /// <summary>
    /// Builds the UpdateTerminal arguments from two sources: the identity comes from the editor
    /// item's "Id" value, and the data comes from the resource.
    /// </summary>
    static ServiceParametersUpdate parametersUpdate = (item, resource) =>
    {
        // The "Id" entry must be a TSIdent. Otherwise `as` yields null and reading CurrentVal
        // below throws NullReferenceException.
        TSIdent id = (item.ValueList["Id"] as TSIdent);
        // The identity is rebuilt as a new Identifier from the string form of CurrentVal, with
        // null as the first constructor argument. The update path does not use
        // ToInternalIdentifier, which the add path uses.
        return new Object[]
        {
            LanvoTo.WebTime.Bocif.OrganizationIdentifier.Default,
            new LanvoTo.WebTime.Bocif.Identifier(null, id.CurrentVal.ToString()),
            resource,
            LanvoTo.Component.Organization.Items.Services.MyViewPeriod.Test
        };
    };

    /// <summary>
    /// Prepares a new terminal by changing the passed instance in place and returning that same
    /// instance. Members not assigned here, such as Id, SerialNumber, TerminalNumber and
    /// OrganizationalUnit, keep whatever the incoming object already held.
    /// </summary>
    static NewDefaultValues newDefaultValues = (r) =>
    {
        // The `as` cast makes a non-terminal argument null, and the first assignment then throws
        // NullReferenceException.
        LanvoTo.WebTime.Bocif.TimeRTerminal nd = (r as LanvoTo.WebTime.Bocif.TimeRTerminal);
        // TimeRTerminal.Default is read once, and every later assignment takes its values from
        // this one local.
        LanvoTo.WebTime.Bocif.TimeRTerminal dv = LanvoTo.WebTime.Bocif.TimeRTerminal.Default;
        // BaseParameters, TimeZone and the four software members come from the default terminal,
        // so the collapsed settings group and the software group start filled in.
        nd.BaseParameters = dv.BaseParameters;
        // Description is set to an empty string instead of the default's value, which matches the
        // empty DefaultValue declared for the Description field.
        nd.Description = String.Empty;
        nd.TimeZone = dv.TimeZone;
        nd.TerminalType = dv.TerminalType;
        nd.PrimaryApplication = dv.PrimaryApplication;
        nd.PrimaryOperatingSystem = dv.PrimaryOperatingSystem;
        nd.SecondaryApplication = dv.SecondaryApplication;
        nd.SecondaryOperatingSystem = dv.SecondaryOperatingSystem;
        return nd;
    };

    /// <summary>
    /// Creates a new SimpleClientEditor on each call and returns its CreateItemDescription result.
    /// Read, create, update and delete each use ITimeRTerminalService. Reads also have a second
    /// path through IOrganizationalUnitService, which is flattened by GetIteratorTerminal.
    /// </summary>
    public static SimpleClientEditor Create()
    {
        // Each visible text is given twice, as a literal (Menu, Caption, ToolTip, labels) and as a
        // matching TextId key. A change to one is not mirrored in the other.
        SimpleClientEditor editorOrgUnit = new SimpleClientEditor
        {
            Menu = "Terminal/Terminalregister",
            ComponentUri = "LanvoTo.zalnebex.se/RubberBand/TerminalRegister",
            Caption = "Terminalregister",
            ToolTip = "ToolTip",
            MenuTextId = "Text_Editor_Terminal_Menu",
            CaptionTextId = "Text_Editor_Terminal_Caption",
            ToolTipTextId = "Text_Editor_Terminal_Caption_ToolTip",
            DescriptionName = new StringValueDescription { Key = "Name" },
            RightsAttributes = new LanvoTo.WebTime.Bocif.RightsAttribute[] {
                LanvoTo.WebTime.Bocif.RightsAttribute.Terminal_Read,
                LanvoTo.WebTime.Bocif.RightsAttribute.Terminal_Update,
                LanvoTo.WebTime.Bocif.RightsAttribute.Terminal_Create
            },
            ItemName = EditorTerminal.toItemName,
            GetIdentity = EditorTerminal.getIdentity,
            ServiceGets = new ServiceDescriptionGet[] {
                new ServiceDescriptionGet() {Interface = typeof(LanvoTo.WebTime.Bocif.ITimeRTerminalService), 
                    Parameters = EditorTerminal.terminalParametersGet, MethodName = "GetTerminals"},
                new ServiceDescriptionGet() {Interface = typeof(LanvoTo.WebTime.Bocif.IOrganizationalUnitService), 
                    ArgumentFieldDescriptions = new SimpleClientEditorFieldDescription[]{
                        new SimpleClientEditorFieldDescription(){
                            // Declares the argument this service get takes: the Id field of an
                            // OrganizationalUnit, typed as TSIdent. That unit is what
                            // organizationalUnitParametersGet casts its predicate to.
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.OrganizationalUnit", 
                            FieldName = "Id", 
                            TSValueTypeName = "M3.Shared.Items.TSIdent", 
                            ValueDescription = new IdentValueDescription()
                        }
                    }, 
                    Parameters = EditorTerminal.organizationalUnitParametersGet, MethodName = "GetOrganizationalUnitsWithInclude", GetIterator = GetIteratorTerminal, FieldPath = new FieldDescription(){ResourceTypeName = "LanvoTo.WebTime.Bocif.OrganizationalUnit", FieldPath = "???"}}
            },
            ServiceDescriptionDelete = new ServiceDescriptionDelete()
            {
                Interface = typeof(LanvoTo.WebTime.Bocif.ITimeRTerminalService),
                MethodName = "DeleteTerminal",
                Parameters = EditorTerminal.parametersDelete
            },
            ServiceDescriptionAdd = new ServiceDescriptionAdd()
            {
                Interface = typeof(LanvoTo.WebTime.Bocif.ITimeRTerminalService),
                MethodName = "CreateTerminal",
                Parameters = EditorTerminal.parametersAdd,
                GetIdentity = EditorTerminal.getIdentityFromResource
            },
            ServiceDescriptionUpdate = new ServiceDescriptionUpdate
            {
                Interface = typeof(LanvoTo.WebTime.Bocif.ITimeRTerminalService),
                MethodName = "UpdateTerminal",
                Parameters = EditorTerminal.parametersUpdate
            },
            NewDefaultValues = EditorTerminal.newDefaultValues,
            ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminal",
            FieldGroupList = new List<SimpleClientEditorFieldGroup>
            {
                new SimpleClientEditorFieldGroup
                {
                    // The first group holds the identity and the main fields. The hidden Id is the
                    // identity. SerialNumber and TerminalNumber are Int32 in the range 1 to 10000,
                    // each paired through FieldName_IsSpecified with a companion Specified member.
                    // Description takes 0 to 4000 characters. Placement is a reference to an
                    // organizational unit. TerminalType is read-only.
                    GroupName = "Terminal Identifiering",
                    ToolTip = "Fyll i och var glad",
                    GroupNameTextId = "Text_Editor_Terminal_TerminalId_GroupName",
                    ToolTipTextId = "Text_Editor_Terminal_TerminalId_GroupName_ToolTip",
                    FieldList = new List<SimpleClientEditorFieldDescription>
                    {
                        new SimpleClientEditorFieldDescription
                        {
                            // IsIdentity marks this field as the item's key, and Hidden keeps it
                            // out of view. Its FieldName "Id" is the key read by getIdentity and
                            // parametersUpdate.
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminal",
                            FieldName = "Id",
                            TSValueTypeName = "M3.Shared.Items.TSIdent",
                            ValueDescription = new IdentValueDescription
                            {
                                Hidden = true,
                                Label = "Hidden",
                                ToolTip = "Hidden",
                                IsIdentity = true
                            }
                        },
                        new SimpleClientEditorFieldDescription 
                        {
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminal", 
                            FieldName = "SerialNumber",
                            FieldName_IsSpecified = "SerialNumberSpecified",
                            TSValueTypeName = "M3.Shared.Items.TSInt32",
                            ValueDescription = new Int32ValueDescription
                             {
                                 Label = "Serienummer", 
                                 ToolTip = "Ange serienummer", 
                                 Max = new TSInt32(10000), 
                                 Min = new TSInt32(1),
                                 LabelTextId = "Text_Editor_Terminal_SerialNumber",
                                ToolTipTextId = "Text_Editor_Terminal_SerialNumber_ToolTip"
                             }
                        },
                        new SimpleClientEditorFieldDescription 
                        {
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminal", 
                            FieldName = "TerminalNumber",
                            FieldName_IsSpecified = "TerminalNumberSpecified",
                            TSValueTypeName = "M3.Shared.Items.TSInt32",
                            ValueDescription = new Int32ValueDescription
                            {
                                Label = "Terminalnummer", 
                                ToolTip = "Ange terminalnummer", 
                                Max = new TSInt32(10000), 
                                Min = new TSInt32(1),
                                LabelTextId = "Text_Editor_Terminal_TerminalNumber",
                                ToolTipTextId = "Text_Editor_Terminal_TerminalNumber_ToolTip"
                            }
                        },
                        new SimpleClientEditorFieldDescription 
                        {
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminal", 
                            FieldName = "Description", 
                            TSValueTypeName = "M3.Shared.Items.TSString", 
                            ValueDescription = new StringValueDescription
                            {
                                Label = "Beskrivning", 
                                ToolTip = "Beskrivande text, ex.vis var terminalen är placerad.", 
                                DefaultValue = new TSString(""), 
                                MaxLen = 4000, 
                                MinLen = 0,
                                LabelTextId = "Text_Editor_Terminal_Description",
                                ToolTipTextId = "Text_Editor_Terminal_Description_ToolTip"
                           }
                        },
                        new SimpleClientEditorFieldDescription 
                        {
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminal", 
                            FieldName = "OrganizationalUnit.Id", 
                            TSValueTypeName = "M3.Shared.Items.TSRef", 
                            ValueDescription = new ReferenceValueDescription 
                            {
                                Label = "Placering", 
                                KeyCache = ":Cache:storedInRoot:OrganisationalUnitList", 
                                Predicate = new PredicateCollection(new Relation("OrganizationalUnit.Id", "Id")), 
                                ToolTip = "Ange terminalens placering.", 
                                Uri = "LanvoTo.zalnebex.se/RubberBand/OrganisationalUnitList",
                                LabelTextId = "Text_Editor_Terminal_OrganizationalUnit",
                                ToolTipTextId = "Text_Editor_Terminal_OrganizationalUnit_ToolTip"
                            }
                        },
                        new SimpleClientEditorFieldDescription 
                        {
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminal", 
                            FieldName = "TerminalType", 
                            TSValueTypeName = "M3.Shared.Items.TSString", 
                            IsReadonly = true,
                            ValueDescription = new StringValueDescription 
                            {
                                Label = "Modell", 
                                ToolTip = "Terminal modell", 
                                DefaultValue = new TSString(""), 
                                MaxLen = 4000, 
                                MinLen = 0,
                                LabelTextId = "Text_Editor_Terminal_TerminalType",
                                ToolTipTextId = "Text_Editor_Terminal_TerminalType_ToolTip"
                            }
                        }
                    }
                },
                new SimpleClientEditorFieldGroup
                {
                    GroupName = "Terminal inställningar",
                    ToolTip = "Ange inställningar för terminalen.",
                    GroupNameTextId = "Text_Editor_Terminal_TerminalSetting_GroupName",
                    ToolTipTextId = "Text_Editor_Terminal_TerminalSetting_GroupName_ToolTip",
                    Collapsed = true,
                    FieldList = new List<SimpleClientEditorFieldDescription>
                    {
                         new SimpleClientEditorFieldDescription 
                         {
                             // This group starts collapsed. ConnectionMode and TerminalMode take 0
                             // to 255, and HeartBeatTime takes 1000 to 200000. The time zone is a
                             // reference whose Relation maps the terminal's "TimeZone.Name" to the
                             // list's "Name". New records get these values from the default
                             // terminal in newDefaultValues.
                             ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminal", 
                             FieldName = "BaseParameters.ConnectionMode", 
                             TSValueTypeName = "M3.Shared.Items.TSInt32",
                             ValueDescription = new Int32ValueDescription 
                             {
                                 Label = "Anslutningsmode", 
                                 ToolTip = "Ange anslutningsmode", 
                                 Max = new TSInt32(255), 
                                 Min = new TSInt32(0),
                                 LabelTextId = "Text_Editor_Terminal_BaseParameters_ConnectionMode",
                                ToolTipTextId = "Text_Editor_Terminal_BaseParameters_ConnectionMode_ToolTip"
                             }
                         },
                         new SimpleClientEditorFieldDescription 
                         {
                             ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminal", 
                             FieldName = "BaseParameters.TerminalMode",
                             TSValueTypeName = "M3.Shared.Items.TSInt32", 
                             ValueDescription = new Int32ValueDescription 
                             {
                                 Label = "Terminalmode", 
                                 ToolTip = "Ange terminalmode", 
                                 Max = new TSInt32(255), 
                                 Min = new TSInt32(0),
                                 LabelTextId = "Text_Editor_Terminal_BaseParameters_TerminalMode",
                                 ToolTipTextId = "Text_Editor_Terminal_BaseParameters_TerminalMode_ToolTip"
                             }
                         },
                         new SimpleClientEditorFieldDescription 
                         {
                             ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminal", 
                             FieldName = "BaseParameters.HeartBeatTime", 
                             TSValueTypeName = "M3.Shared.Items.TSInt32",
                             ValueDescription = new Int32ValueDescription 
                             {
                                 Label = "Heartbeat", 
                                 ToolTip = "Ange hearbeat", 
                                 Max = new TSInt32(200000), 
                                 Min = new TSInt32(1000),
                                 LabelTextId = "Text_Editor_Terminal_BaseParameters_HeartBeatTime",
                                 ToolTipTextId = "Text_Editor_Terminal_BaseParameters_HeartBeatTime_ToolTip"
                             }
                         },
                         new SimpleClientEditorFieldDescription 
                         {
                             ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminal", 
                             FieldName = "TimeZone.Name", 
                             TSValueTypeName = "M3.Shared.Items.TSRef", 
                             ValueDescription = new ReferenceValueDescription 
                             {
                                 Label = "Tidzon", 
                                 KeyCache = ":Cache:storedInRoot:TimeRTimeZone", 
                                 Predicate = new PredicateCollection(new Relation("TimeZone.Name", "Name")), 
                                 ToolTip = "Anger terminalens tidzon", 
                                 Uri = "LanvoTo.zalnebex.se/RubberBand/TimeRTimeZone", 
                                 LabelTextId = "Text_Editor_Terminal_TimeZone_Name",
                                 ToolTipTextId = "Text_Editor_Terminal_TimeZone_Name_ToolTip"
                             }
                         }
                    }
                },
                new SimpleClientEditorFieldGroup
                {
                    GroupName = "Terminal mjukvara",
                    ToolTip = "Fyll i och var glad",
                    GroupNameTextId = "Text_Editor_Terminal_TerminalSoftware_GroupName",
                    ToolTipTextId = "Text_Editor_Terminal_GroupName_TerminalSoftware_ToolTip",
                    FieldList = new List<SimpleClientEditorFieldDescription>
                    {
                        new SimpleClientEditorFieldDescription 
                        {
                            // Four nullable references, so each may be left empty. Both
                            // operating-system fields share one cache key and list URI, and both
                            // application fields share another. Each Relation maps the terminal's
                            // "<member>.Name" to the list's "Name".
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminal", 
                            FieldName = "PrimaryOperatingSystem.Name", 
                            TSValueTypeName = "M3.Shared.Items.TSRef", 
                            ValueDescription = new ReferenceValueDescription 
                            {
                                Label = "OS-Version uppstart", 
                                Nullable = true, 
                                KeyCache = ":Cache:storedInRoot:TimeROsSoftwareRegister", 
                                Predicate = new PredicateCollection(new Relation("PrimaryOperatingSystem.Name", "Name")), 
                                ToolTip = "Anger os-versionen som terminalen startar med.", 
                                Uri = "LanvoTo.zalnebex.se/RubberBand/TimeROsSoftwareRegisterList", 
                                LabelTextId = "Text_Editor_Terminal_PrimaryOperatingSystem_Name",
                                ToolTipTextId = "Text_Editor_Terminal_PrimaryOperatingSystem_Name_ToolTip"
                            }
                        },
                        new SimpleClientEditorFieldDescription 
                        {
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminal", 
                            FieldName = "SecondaryOperatingSystem.Name", 
                            TSValueTypeName = "M3.Shared.Items.TSRef", 
                            ValueDescription = new ReferenceValueDescription 
                            {
                                Label = "Alternativ Os-version", 
                                Nullable = true, 
                                KeyCache = ":Cache:storedInRoot:TimeROsSoftwareRegister", 
                                Predicate = new PredicateCollection(new Relation("SecondaryOperatingSystem.Name", "Name")), 
                                ToolTip = "Anger terminalens alternativa os-version", 
                                Uri = "LanvoTo.zalnebex.se/RubberBand/TimeROsSoftwareRegisterList", 
                                LabelTextId = "Text_Editor_Terminal_SecondaryOperatingSystem_Name",
                                ToolTipTextId = "Text_Editor_Terminal_SecondaryOperatingSystem_Name_ToolTip"
                            }
                        },
                        new SimpleClientEditorFieldDescription 
                        {
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminal", 
                            FieldName = "PrimaryApplication.Name", 
                            TSValueTypeName = "M3.Shared.Items.TSRef",
                            ValueDescription = new ReferenceValueDescription 
                            {
                                Label = "App-version uppstart", 
                                Nullable = true, 
                                KeyCache = ":Cache:storedInRoot:TimeRAppSoftwareRegister", 
                                Predicate = new PredicateCollection(new Relation("PrimaryApplication.Name", "Name")), 
                                ToolTip = "Anger applikationsversionen som terminalen startar med", 
                                Uri = "LanvoTo.zalnebex.se/RubberBand/TimeRAppSoftwareRegister", 
                                LabelTextId = "Text_Editor_Terminal_PrimaryApplication_Name",
                                ToolTipTextId = "Text_Editor_Terminal_PrimaryApplication_Name_ToolTip"
                            }
                        },
                        new SimpleClientEditorFieldDescription 
                        {
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminal", 
                            FieldName = "SecondaryApplication.Name", 
                            TSValueTypeName = "M3.Shared.Items.TSRef", 
                            ValueDescription = new ReferenceValueDescription 
                            {
                                Label = "Alternativ App-version", 
                                Nullable = true, 
                                KeyCache = ":Cache:storedInRoot:TimeRAppSoftwareRegister", 
                                Predicate = new PredicateCollection(new Relation("SecondaryApplication.Name", "Name")), 
                                ToolTip = "Anger terminalens alternativa applikationsversion.", 
                                Uri = "LanvoTo.zalnebex.se/RubberBand/TimeRAppSoftwareRegister", 
                                LabelTextId = "Text_Editor_Terminal_SecondaryApplication_Name",
                                ToolTipTextId = "Text_Editor_Terminal_SecondaryApplication_Name_ToolTip"
                            }
                        }
                    }
                }
            },
            ChildEditors = new List<ReferenceValueDescription>(), 
            DetailedChildEditors = new List<ReferenceValueDescription>(),
            ActionList = new List<ActionDescription> 
            {
                new ActionDescription { Label="Spara", LabelTextId = "Text_Editor_Terminal_Save", Group=ActionDescription.ActionGroup.Save }, 
                new ActionDescription
                {  
                    Label="Ny", 
                    LabelTextId = "Text_Editor_Terminal_New", 
                    Group = ActionDescription.ActionGroup.New, 
                    ConstructionRelations = new List<ConstructionRelation>
                    {
                        new ConstructionRelation("LanvoTo.zalnebex.se/RubberBand/TerminalRegister", new PredicateCollection())
                    }
                },
                new ActionDescription { Label="Ta bort", LabelTextId = "Text_Editor_Terminal_Delete", Group=ActionDescription.ActionGroup.Delete },
                new ActionDescription{ Label="Ångra", LabelTextId = "Text_Editor_Terminal_Reload", Group=ActionDescription.ActionGroup.Reload }
            }
        };
        // The Save, New, Delete and Reload actions above are passed along in this result. New
        // carries a construction relation back to this editor's own URI with an empty predicate.
        // ChildEditors and DetailedChildEditors are empty lists, not null.
        return editorOrgUnit.CreateItemDescription();
    }
}
}
