/*
 * Builds the description of a client-side editor for an overtime rule configuration and hands it
 * back to the caller. Create first registers the configuration's types, then assembles one
 * SimpleClientEditor with three field groups: references to schedule interval types in the header,
 * rounding and threshold settings, and a last group holding a flag plus four hidden child lists.
 * Each child list is edited by an editor that the caller passes in. Two static delegates give
 * every item its display name and give a new item its default values. The detailed child editor
 * links are filled in only when all four child editors are supplied.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;
using LanvoTo.Rule.Overtime.Base ;
using System.Xml;

namespace LanvoTo.Rule.Overtime
{
    /// <summary>
    /// Has no instance state of its own. Each Create call builds a new editor description, while
    /// both static delegates below are shared by every description this class produces.
    /// </summary>
    public class OvertimeRuleEditor 
    {
        /// <summary>
        /// The lambda ignores its argument and always returns a new TSString with the same fixed
        /// text. Every overtime rule configuration therefore shows the same display name, whatever
        /// its header or intervals hold.
        /// </summary>
        private static ToItemName OvertimeRuleConfigurationToName = new ToItemName(r => new TSString("Regelinställning")) ;

        /// <summary>
        /// Produces the item the editor starts from when a new configuration is created. It is
        /// wired in as NewDefaultValues in Create. It is static, so one delegate instance serves
        /// every editor description built here.
        /// </summary>
        private static NewDefaultValues NewOvertimeRuleConfigurationWithInit = new NewDefaultValues(r =>
        {
            // Only a null argument is handled. Any non-null argument reaches the else branch and
            // throws NotImplementedException, so this delegate can only create a fresh item and
            // cannot derive defaults from an existing one.
            if (r == null)
            {
                // dummyId starts at 1, which matches the hidden identity field described in the
                // first group. The interval references start as null, and the three rounding flags
                // start as false. xmlCodedMinutes is stored as an XML duration string:
                // XmlConvert.ToString(TimeSpan.FromMinutes(30)) gives "PT30M", which lies inside
                // the 0 to 24 hour range set for that field further down. Intervals starts as an
                // empty array rather than null. ExcludeIntervalSubtypes, IntervalsRelative and
                // ReasonCodeAttributes are not assigned here, so they keep whatever the
                // constructor gives them.
                OvertimeRuleConfiguration ret = new OvertimeRuleConfiguration()
                {
                    dummyId = 1,
                    Header = new OvertimeRuleConfigurationHeader()
                    {
                        Description = "<Beskrivning>",
                        IntervalSubTypeIdPlannedAttendance = null,
                        IntervalSubTypeIdAttendance = null,
                        IntervalSubTypeIdFullTime = null,
                        IntervalSubTypeIdStaggeredWorkingHours = null,
                        IntervalSubTypeIdTransfer=null,
                        IsRoundByPartActive=false,
                        IsRoundingActive=false,
                        IsRoundUp=false,
                        xmlCodedMinutes=XmlConvert.ToString(TimeSpan.FromMinutes(30))
                    },
                    Intervals = new OvertimeRuleInterval[] {}
                } ;
                // A new object is built on every call. Two new items therefore never share a
                // header or an interval array, and editing one leaves the other unchanged.
                return ret ;
            }
            else throw new NotImplementedException();
        }) ;

        /// <summary>
        /// uriEditor becomes the ComponentUri of the returned description. Each of the four editor
        /// arguments becomes the ChildEditor of one hidden list field in the third group. A null
        /// editor is still placed in its field description, but it empties DetailedChildEditors
        /// entirely, because that list is only built when all four editors are non-null.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor, SimpleClientEditor intervalEditor, SimpleClientEditor excludeListEditor, SimpleClientEditor relativeIntervalEditor,SimpleClientEditor isolatedReasonEditor)
        {
            // These registrations run on every Create call, before any description object is
            // built. They cover the configuration, its header, both interval kinds and
            // IsolatedReason, so those types are known to RegistrateExtraTypes by the time the
            // description is assembled and returned.
            RegistrateExtraTypes.Registrate(typeof(OvertimeRuleConfiguration)) ;
            RegistrateExtraTypes.Registrate(typeof(OvertimeRuleConfigurationHeader)) ;
            RegistrateExtraTypes.Registrate(typeof(OvertimeRuleInterval)) ;
            // OvertimeRelativeRuleInterval is the element type read by the IntervalsRelative child
            // list further down. It is registered here together with the other types.
            RegistrateExtraTypes.Registrate(typeof(OvertimeRelativeRuleInterval));
            RegistrateExtraTypes.Registrate(typeof(IsolatedReason));

            // A single nested object initializer builds the whole description. Every field
            // description repeats the configuration's ResourceTypeName. Dotted FieldName values
            // such as Header.Description address members of the nested Header object.
            // TSValueTypeName pairs each field with the TS wrapper type that its ValueDescription
            // expects: TSString, TSRef, TSBool, TSTimeSpan or TSItemList.
            SimpleClientEditor ret = new SimpleClientEditor()
            {
                ComponentUri = uriEditor,
                Caption = "Övertidsregel",
                CaptionTextId = "Text_Editor_Caption",
                DescriptionName = new StringValueDescription(),
                ItemName = OvertimeRuleConfigurationToName,
                NewDefaultValues = NewOvertimeRuleConfigurationWithInit,
                ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                FieldGroupList = new List<SimpleClientEditorFieldGroup>()
                { 
                    new SimpleClientEditorFieldGroup() { 
                        // The first group holds the hidden identity, the description text (0 to
                        // 1024 characters, nullable), and four references to schedule interval
                        // types. Each reference uses ScheduleIntervalTypeMap and a Predicate whose
                        // Relation pairs the field's own Header path with Id. The planned
                        // attendance and attendance references leave Nullable unset. The full time
                        // and staggered working hours references set Nullable to true.
                        GroupName = "Intervall som styr övertiden",
                        GroupNameTextId = "Text_Editor_GroupName",
                        ToolTip="Kontraktstyper",
                        ToolTipTextId = "Text_Editor_ToolTipGroupName",
                        Collapsed=false,
                        FieldList = new List<SimpleClientEditorFieldDescription>(){
                                        new SimpleClientEditorFieldDescription()
                                        {
                                            // dummyId is hidden and marked as the identity, so it
                                            // is never shown for editing. A new item gets the
                                            // value 1 from the default values delegate above.
                                            ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                            FieldName = "dummyId",
                                            TSValueTypeName = typeof(TSInt32).ToString(),
                                            ValueDescription = new Int32ValueDescription() { Hidden = true, IsIdentity = true}
                                        },
                                        new SimpleClientEditorFieldDescription()
                                        {
                                            ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                            FieldName="Header.Description",
                                            TSValueTypeName = typeof(TSString).ToString(),
                                            ValueDescription = new StringValueDescription() { 
                                                                    Label="Beskrivning", 
                                                                    LabelTextId = "Text_Editor_Description",
                                                                    MaxLen=1024,
                                                                    MinLen=0, 
                                                                    Nullable=true, 
                                                                    ToolTip="Skriv en text som ger bra stöd för minnet!",
                                                                    ToolTipTextId = "Text_Editor_ToolTipDescription",
                                                                    }
                                        },
                                        new SimpleClientEditorFieldDescription()
                                        {
                                            ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                            FieldName="Header.IntervalSubTypeIdPlannedAttendance",
                                            FieldName_ReferenceMap=ReferenceMapCollection.ScheduleIntervalTypeMap,
                                            TSValueTypeName = typeof(TSRef).ToString(),
                                            ValueDescription = new ReferenceValueDescription() { 
                                                                    Label="Intervall planerad närvaro", 
                                                                    LabelTextId = "Text_Editor_PlannedAttendance",
                                                                    One2Many=true, 
                                                                    Predicate = new PredicateCollection( new Relation("Header.IntervalSubTypeIdPlannedAttendance", "Id")), 
                                                                    ToolTip = "Anger vilket intervall som används för planerad närvaro.", 
                                                                    ToolTipTextId = "Text_Editor_ToolTipPlannedAttendance",
                                                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType"
                                                                    },
                                        },
                                        new SimpleClientEditorFieldDescription()
                                        {
                                            ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                            FieldName="Header.IntervalSubTypeIdAttendance",
                                            FieldName_ReferenceMap=ReferenceMapCollection.ScheduleIntervalTypeMap,
                                            TSValueTypeName = typeof(TSRef).ToString(),
                                            ValueDescription = new ReferenceValueDescription() { 
                                                                    Label="Intervall för upparbetad närvaro", 
                                                                    LabelTextId = "Text_Editor_Attendance",
                                                                    One2Many=true, 
                                                                    Predicate = new PredicateCollection( new Relation("Header.IntervalSubTypeIdAttendance", "Id")), 
                                                                    ToolTip = "Anger vilket intervall som används för total närvaro", 
                                                                    ToolTipTextId = "Text_Editor_ToolTipAttendance",
                                                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType"
                                                                    },
                                        },
                                        new SimpleClientEditorFieldDescription()
                                        {
                                            ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                            FieldName="Header.IntervalSubTypeIdFullTime",
                                            FieldName_ReferenceMap=ReferenceMapCollection.ScheduleIntervalTypeMap,
                                            TSValueTypeName = typeof(TSRef).ToString(),
                                            ValueDescription = new ReferenceValueDescription() { 
                                                                    Label="Schemaintervall som definierar heltidsmåttet", 
                                                                    LabelTextId = "Text_Editor_FullTimeIntervalSchedule",
                                                                    Nullable=true, 
                                                                    One2Many=true, 
                                                                    Predicate = new PredicateCollection( new Relation("Header.IntervalSubTypeIdFullTime", "Id")), 
                                                                    ToolTip = "Anger vilket schemaintervall som innehåller all tid som hör till heltidsmåttet.", 
                                                                    ToolTipTextId = "Text_Editor_ToolTipFullTimeIntervalSchedule",
                                                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType"
                                                                    },
                                        },
                                        new SimpleClientEditorFieldDescription()
                                        {
                                            ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                            FieldName="Header.IntervalSubTypeIdStaggeredWorkingHours",
                                            FieldName_ReferenceMap=ReferenceMapCollection.ScheduleIntervalTypeMap,
                                            TSValueTypeName = typeof(TSRef).ToString(),
                                            ValueDescription = new ReferenceValueDescription() { 
                                                                    Label="Schemaintervall för förskjuten arbetstid", 
                                                                    LabelTextId = "Text_Editor_StaggeredWorkingHoursIntervalSchedule",
                                                                    Nullable=true, 
                                                                    One2Many=true, 
                                                                    Predicate = new PredicateCollection( new Relation("Header.IntervalSubTypeIdStaggeredWorkingHours", "Id")), 
                                                                    ToolTip = "Anger vilket schemaintervall som används för förskjuten arbetstid.", 
                                                                    ToolTipTextId = "Text_Editor_ToolTipStaggeredWorkingHoursIntervalSchedule",
                                                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType"
                                                                    },
                                        },
                        }
                    },
                    new SimpleClientEditorFieldGroup() { 
                        GroupName = "Avrundning och tröskelvärde",
                        GroupNameTextId = "Text_Editor_GroupName_Rounding",
                        ToolTip="Kontraktstyper",
                        ToolTipTextId = "Text_Editor_ToolTipGroupName_Rounding",
                        Collapsed=false,
                        FieldList= new List<SimpleClientEditorFieldDescription>(){
                                new SimpleClientEditorFieldDescription()
                                {
                                    // The second group opens with a boolean defaulting to false,
                                    // then lists the rounding settings. IsRoundingActive,
                                    // IsRoundByPartActive, IsRoundUp and IsRoundClosest are
                                    // separate booleans, each defaulting to false, and nothing in
                                    // this description ties them together. The rounding step
                                    // xmlCodedMinutes may not be null and is limited to 0 to 24
                                    // hours. The threshold xmlCodedThresholdValue is nullable and
                                    // limited to 0 to 360 minutes, which is 0 to 6 hours. Both are
                                    // typed as TSTimeSpan although their member names point to
                                    // XML-coded strings, like the "PT30M" default. The group
                                    // closes with three interval references, which follow the same
                                    // reference pattern as the first group, and one more boolean.
                                    ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                    FieldName="Header.StaggeredWorkingHoursOnlyWithReasonCode",
                                    TSValueTypeName = typeof(TSBool).ToString(),
                                    ValueDescription = new BoolValueDescription() { 
                                                            Label="Förskjutentid läggs endast ut om övertidsval är gjort",
                                                            ToolTip = "Om den här parametern ej är satt läggs \r\nförskjutentid ut så länge det inte finns \r\nett val som anger att förskjutentid EJ skall utgå.\r\n\r\nOm den här parametern är satt innebär det att det \r\nmåste finnas ett aktivt övertidsval (en orsakskod),\r\noch att orsakskoden ej har attribuet 'Ej förkjutentid', \r\nför att förskjutentid skall utgå.",
                                                            Default=new TSBool(false)
                                                            },
                                },
                                new SimpleClientEditorFieldDescription()
                                {
                                    ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                    FieldName="Header.IsRoundingActive",
                                    TSValueTypeName = typeof(TSBool).ToString(),
                                    ValueDescription = new BoolValueDescription() { 
                                                            Label="Aktivera avrundning", 
                                                            LabelTextId = "Text_Editor_IsRoundingActive",
                                                            ToolTip="",
                                                            ToolTipTextId = "Text_Editor_ToolTipIsRoundingActive",
                                                            Default=new TSBool(false) 
                                                            },
                                },
                                new SimpleClientEditorFieldDescription()
                                {
                                    ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                    FieldName="Header.IntervalIdOvertimeRounding",
                                    FieldName_ReferenceMap=ReferenceMapCollection.ScheduleIntervalTypeMap,
                                    TSValueTypeName = typeof(TSRef).ToString(),
                                    ValueDescription = new ReferenceValueDescription() { 
                                                            Label="Schemaintervall som definierar delområde för avrundning", 
                                                            LabelTextId = "Text_Editor_OvertimePartRoundingIntervalSchedule",
                                                            Nullable=true, 
                                                            One2Many=true, 
                                                            Predicate = new PredicateCollection( new Relation("Header.IntervalIdOvertimeRounding", "Id")), 
                                                            ToolTip = "Genom att peka ut ett schemaintervall som till exempel\r\ninnehåller planerad flextid, kan avrundning av övertid \r\nsom faller inom flexramen, behanldas skilt från övrig\r\növertid. På så sätt att om alla övertid hamnar inom det\r\nanvigvna schemaintervallet hamnar det avrundade värdet i \r\nett eget schemaintervall som går att koppla till ett annat konto.\r\n\r\nOm man inte väljer något schemaintervall hamnar all avrundad tid i\r\nsamma schemaintervall.", 
                                                            ToolTipTextId = "Text_Editor_ToolTipOvertimePartRoundingIntervalSchedule",
                                                            Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType"
                                                            },
                                },
                                new SimpleClientEditorFieldDescription()
                                {
                                    ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                    FieldName="Header.IsRoundByPartActive",
                                    TSValueTypeName = typeof(TSBool).ToString(),
                                    ValueDescription = new BoolValueDescription() { 
                                                            Label="Behandla övertidsintervallen separat", 
                                                            LabelTextId = "Text_Editor_IsRoundByBartActive",
                                                            ToolTip="",
                                                            ToolTipTextId = "Text_Editor_ToolTipIsRoundByBartActive",
                                                            Default=new TSBool(false) 
                                                            },
                                },
                                new SimpleClientEditorFieldDescription()
                                {
                                    ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                    FieldName="Header.IsRoundUp",
                                    TSValueTypeName = typeof(TSBool).ToString(),
                                    ValueDescription = new BoolValueDescription() { 
                                                            Label="Avrunda upp", 
                                                            LabelTextId = "Text_Editor_IsRoundUp",
                                                            ToolTip="Om parameter 'Avrunda upp' är vald avrundas övertiden till närmaste högre multipel.\r\nOm parametern inte är vald avrundas övertiden till närmaste lägre multipel.\r\n\r\nOBS: Om parametern 'Avrunda till närmaste' är vald, så avrundas övertiden till närmaste multipel, \r\noavsett vad den här parametern är satt till.",
                                                            ToolTipTextId = "Text_Editor_ToolTipIsRoundUp",
                                                            Default=new TSBool(false) 
                                                            },
                                },
                                new SimpleClientEditorFieldDescription()
                                {
                                    ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                    FieldName="Header.IsRoundClosest",
                                    TSValueTypeName = typeof(TSBool).ToString(),
                                    ValueDescription = new BoolValueDescription() { 
                                                            Label="Avrunda till närmaste", 
                                                            LabelTextId = "Text_Editor_IsRoundClosest",
                                                            ToolTip="Anger att avrundning sker till närmaste jämna multipel.",
                                                            ToolTipTextId = "Text_Editor_ToolTipIsRoundClosest",
                                                            Default=new TSBool(false) 
                                                            },
                                },
                                new SimpleClientEditorFieldDescription()
                                {
                                    ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                    FieldName="Header.xmlCodedMinutes",
                                    TSValueTypeName = typeof(TSTimeSpan).ToString(),
                                    ValueDescription = new TimeSpanValueDescription() { 
                                                            Label="Antal minuter att avrunda till", 
                                                            LabelTextId = "Text_Editor_RoundingMinutes",
                                                            ToolTip="",
                                                            ToolTipTextId = "Text_Editor_ToolTipRoundingMinutes",
                                                            Nullable = false ,
                                                            Min = new TSTimeSpan(TimeSpan.FromHours(0)),
                                                            Max = new TSTimeSpan(TimeSpan.FromHours(24))
                                                            },
                                },
                                new SimpleClientEditorFieldDescription()
                                {
                                    ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                    FieldName="Header.xmlCodedThresholdValue",
                                    TSValueTypeName = typeof(TSTimeSpan).ToString(),
                                    ValueDescription = new TimeSpanValueDescription() { 
                                                            Label="Tröskelvärde i minuter för att övertid skall utgå", 
                                                            LabelTextId = "Text_Editor_ThresholdMinutes",
                                                            Nullable = true ,
                                                            Min = new TSTimeSpan(TimeSpan.FromMinutes(0)),
                                                            Max = new TSTimeSpan(TimeSpan.FromMinutes(360)),
                                                            ToolTip = "Den här parametern anger hur många minuter övertid som måste uppnås för\r\n  att övertid skall utgå.\r\n  Om värdet är satt till 15 kommer 14 minuters övertid ej ge någon ersättning men\r\n  16 minuter kommer ge 16 minuters ersättning.",
                                                            ToolTipTextId = "Text_Editor_ToolTipThresholdMinutes"
                                                            },
                                },
                                new SimpleClientEditorFieldDescription()
                                {
                                    ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                    FieldName="Header.IntervalSubTypeIdThresholdTransfer",
                                    FieldName_ReferenceMap=ReferenceMapCollection.ScheduleIntervalTypeMap,
                                    TSValueTypeName = typeof(TSRef).ToString(),
                                    ValueDescription = new ReferenceValueDescription() { 
                                                            Label="Schemaintervall för övertid som ej överstiger tröskelvärdet", 
                                                            LabelTextId = "Text_Editor_ThresholdTransferIntervalSchedule",
                                                            Nullable=true, 
                                                            One2Many=true, 
                                                            Predicate = new PredicateCollection( new Relation("Header.IntervalSubTypeIdThresholdTransfer", "Id")), 
                                                            ToolTip = "Om övertiden ej uppgår till angivet tröskelvärde \r\nflyttas all övertid till det här angivna schemaintervallet.\r\n\r\nOm parametern sätts till 'Ej vald', kastas tiden bort.", 
                                                            ToolTipTextId = "Text_Editor_ToolTipThresholdTransferIntervalSchedule",
                                                            Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType"
                                                            },
                                },
                                new SimpleClientEditorFieldDescription()
                                {
                                    ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                    FieldName="Header.IntervalSubTypeIdTransfer",
                                    FieldName_ReferenceMap=ReferenceMapCollection.ScheduleIntervalTypeMap,
                                    TSValueTypeName = typeof(TSRef).ToString(),
                                    ValueDescription = new ReferenceValueDescription() { 
                                                            Label="Schemaintervall för avrundad tid", 
                                                            LabelTextId = "Text_Editor_RoundedOvertimeIntervalScheduleTransfer",
                                                            Nullable=true, 
                                                            One2Many=true, 
                                                            Predicate = new PredicateCollection( new Relation("Header.IntervalSubTypeIdTransfer", "Id")), 
                                                            ToolTip = "Här hamnar den avrundade tiden vid avrundning \r\n(utom avrundning som sker inom ett angivet \r\ndelområde).\r\nOm man sätter fältet till 'Ej vald' kastas den avrundade tiden bort.", 
                                                            ToolTipTextId = "Text_Editor_ToolTipRoundedOvertimeIntervalScheduleTransfer",
                                                            Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType"
                                                            },
                                },
                                new SimpleClientEditorFieldDescription()
                                {
                                    ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                    FieldName="Header.IntervalSubTypeIdTransfer2",
                                    FieldName_ReferenceMap=ReferenceMapCollection.ScheduleIntervalTypeMap,
                                    TSValueTypeName = typeof(TSRef).ToString(),
                                    ValueDescription = new ReferenceValueDescription() { 
                                                            Label="Schemaintervall för kapad tid (för övertid som helt hamnar i delområde om angivet ovan)", 
                                                            LabelTextId = "Text_Editor_RoundedSubPartOvertimeIntervalScheduleTransfer",
                                                            Nullable=true, 
                                                            One2Many=true, 
                                                            Predicate = new PredicateCollection( new Relation("Header.IntervalSubTypeIdTransfer2", "Id")), 
                                                            ToolTip = "Om parametern 'Schemaintervall som definierar delområde för avrundning'\r\novan är angiven och all övertid för ett arbetspass\r\nhamnar inom det angivna schemaintervallet, hamnar \r\nden avrundade tiden i det schemaintervall som anges här.\r\n\r\nOm man sätter fältet till 'Ej vald' kastas den avrundade tiden bort.", 
                                                            ToolTipTextId = "Text_Editor_ToolTipRoundedSubPartOvertimeIntervalScheduleTransfer",
                                                            Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType"
                                                            },
                                },
                                        new SimpleClientEditorFieldDescription()
                                        {
                                            ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                            FieldName="Header.checkReasonCodeForRounding",
                                            TSValueTypeName = typeof(TSBool).ToString(),
                                            ValueDescription = new BoolValueDescription() { 
                                                                    Label="Orsakskod krävs för utläggning av avrundade intervall", 
                                                                    LabelTextId = "Text_Editor_CheckReasonCodeForRounding",
                                                                    ToolTip="",
                                                                    ToolTipTextId = "Text_Editor_ToolTipCheckReasonCodeForRounding",
                                                                    Default=new TSBool(false) 
                                                                    },
                                        },
                        }
                    },
                    new SimpleClientEditorFieldGroup() { 
                        GroupName = "Orsakskod",
                        GroupNameTextId = "Text_Editor_GroupName_ReasonCode",
                        ToolTip="Kontraktstyper",
                        ToolTipTextId = "Text_Editor_ToolTipGroupName_ReasonCode",
                        Collapsed=false,
                        FieldList = new List<SimpleClientEditorFieldDescription>(){
                            new SimpleClientEditorFieldDescription()
                            {
                                // The third group starts with a boolean defaulting to false whose
                                // label and tooltip text ids are empty strings. The four hidden
                                // TSItemList fields that follow carry the configuration's child
                                // collections. Each one names its collection in KeyValueList and
                                // gets its rows from a GetChildValues lambda.
                                ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                FieldName="Header.emitOvertimeIntervalsIfReasonMatched",
                                TSValueTypeName = typeof(TSBool).ToString(),
                                ValueDescription = new BoolValueDescription() { 
                                                        Label="Skapa endast övertidsintervall som är valda med orsakskod", 
                                                        LabelTextId = "",
                                                        ToolTip="",
                                                        ToolTipTextId = "",
                                                        Default=new TSBool(false) 
                                                        },
                            },
                          new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                FieldName="Intervals",
                                TSValueTypeName = typeof(TSItemList).ToString(),
                                KeyValueList = "Intervals",
                                GetChildValues = new GetChildValues(r => 
                                {
                                    // The lambda builds a new List<object>. The editor therefore
                                    // receives a list separate from the configuration's Intervals
                                    // array, and adding or removing entries in that list does not
                                    // resize the array.
                                    List<object> ret = new List<object>() ;
                                    // r must be an OvertimeRuleConfiguration. Any other type fails
                                    // the cast, and a null r fails on the member access. A null
                                    // Intervals is not an error here: it skips the loop and yields
                                    // an empty list.
                                    if (!object.ReferenceEquals(((OvertimeRuleConfiguration)r).Intervals, null)) 
                                    { 
                                        // The foreach names OvertimeRuleInterval as its element
                                        // type, so each element is cast to that type as it is
                                        // read. Elements keep their array order, which means an
                                        // array of three intervals yields a three-entry list in
                                        // the same order.
                                        foreach (OvertimeRuleInterval one in ((OvertimeRuleConfiguration)r).Intervals) 
                                        { 
                                            // Elements are added one by one as objects. Their
                                            // position in the returned list follows their position
                                            // in Intervals.
                                            ret.Add(one) ; 
                                        }
                                    } 
                                // The result is empty when Intervals is null or has no elements,
                                // and otherwise holds one entry per interval. These rows are shown
                                // through intervalEditor as the ChildEditor.
                                return ret ; }),
                                ChildEditor = intervalEditor, 
                                ValueDescription = new ReferenceValueDescription()
                                { 
                                    Hidden = true ,
                                    Predicate = new PredicateCollection(), 
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                FieldName="ExcludeIntervalSubtypes",
                                TSValueTypeName = typeof(TSItemList).ToString(),
                                KeyValueList = "ExcludeIntervalSubtypes",
                                GetChildValues = new GetChildValues(r => 
                                {
                                    // Works the same way for ExcludeIntervalSubtypes, and again
                                    // builds a new list that is separate from the configuration's
                                    // collection.
                                    List<object> ret = new List<object>() ;
                                    // The default values delegate never assigns
                                    // ExcludeIntervalSubtypes. If the constructor leaves it null,
                                    // this check turns a new item's list into an empty one instead
                                    // of failing.
                                    if (!object.ReferenceEquals(((OvertimeRuleConfiguration)r).ExcludeIntervalSubtypes, null)) 
                                    { 
                                        // Each element is cast to
                                        // OvertimeRuleIntervalSubtypeToExclude during the loop.
                                        // Collection order is kept.
                                        foreach (OvertimeRuleIntervalSubtypeToExclude one in ((OvertimeRuleConfiguration)r).ExcludeIntervalSubtypes) 
                                        { 
                                            // One entry is added per excluded subtype, in the same
                                            // order as the source collection.
                                            ret.Add(one) ; 
                                        }
                                    } 
                                // This list feeds excludeListEditor, whose ComponentUri also
                                // appears under the same KeyValueList in DetailedChildEditors.
                                return ret ; }),
                                ChildEditor = excludeListEditor, 
                                ValueDescription = new ReferenceValueDescription()
                                { 
                                    Hidden = true ,
                                    Predicate = new PredicateCollection(), 
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                FieldName="IntervalsRelative",
                                TSValueTypeName = typeof(TSItemList).ToString(),
                                KeyValueList = "IntervalsRelative",
                                GetChildValues = new GetChildValues(r => 
                                {
                                    // Same pattern for IntervalsRelative, whose element type
                                    // OvertimeRelativeRuleInterval is registered at the start of
                                    // Create.
                                    List<object> ret = new List<object>() ;
                                    // IntervalsRelative is also left unassigned by the default
                                    // values delegate, so a null collection is expected here and
                                    // produces an empty list.
                                    if (!object.ReferenceEquals(((OvertimeRuleConfiguration)r).IntervalsRelative, null)) 
                                    { 
                                        // Each element is cast to OvertimeRelativeRuleInterval
                                        // while iterating, and the order of the rows follows the
                                        // collection.
                                        foreach (OvertimeRelativeRuleInterval one in ((OvertimeRuleConfiguration)r).IntervalsRelative) 
                                        { 
                                            // Entries are appended in collection order. The
                                            // element objects are not copied, only collected into
                                            // the new list.
                                            ret.Add(one) ; 
                                        }
                                    } 
                                // These rows are edited through relativeIntervalEditor. Its
                                // ComponentUri is the first entry placed in DetailedChildEditors.
                                return ret ; }),
                                ChildEditor = relativeIntervalEditor, 
                                ValueDescription = new ReferenceValueDescription()
                                { 
                                    Hidden = true ,
                                    Predicate = new PredicateCollection(), 
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(OvertimeRuleConfiguration).ToString(),
                                FieldName="ReasonCodeAttributes",
                                TSValueTypeName = typeof(TSItemList).ToString(),
                                KeyValueList = "ReasonCodeAttributes",
                                GetChildValues = new GetChildValues(r => 
                                {
                                    // Same pattern for ReasonCodeAttributes. Its elements are read
                                    // as ReasonCode2Attribute, a type that is not among the ones
                                    // registered at the start of Create.
                                    List<object> ret = new List<object>() ;
                                    // A null ReasonCodeAttributes yields an empty list, which is
                                    // what a new item gets unless the constructor fills the
                                    // collection.
                                    if (!object.ReferenceEquals(((OvertimeRuleConfiguration)r).ReasonCodeAttributes, null)) 
                                    { 
                                        // Each element is cast to ReasonCode2Attribute as it is
                                        // read, keeping the collection's order.
                                        foreach (ReasonCode2Attribute one in ((OvertimeRuleConfiguration)r).ReasonCodeAttributes) 
                                        { 
                                            // One list entry is added per reason code attribute.
                                            ret.Add(one) ; 
                                        }
                                    } 
                                // These rows go to isolatedReasonEditor, which is the last of the
                                // four child editors passed to Create.
                                return ret ; }),
                                ChildEditor = isolatedReasonEditor, 
                                ValueDescription = new ReferenceValueDescription()
                                { 
                                    Hidden = true ,
                                    Predicate = new PredicateCollection(), 
                                }
                            },
                        }
                    }
                },
                DetailedChildEditors = intervalEditor != null && excludeListEditor != null && relativeIntervalEditor != null && isolatedReasonEditor!=null ? 
                new List<ReferenceValueDescription>
                {
                    new ReferenceValueDescription()
                    {
                        // Reading ComponentUri from each child editor is only reached when the
                        // condition above has found all four editors non-null. Each entry's
                        // KeyValueList matches the KeyValueList of one hidden list field in the
                        // third group. All four entries are One2Many and use an empty
                        // PredicateCollection. When any editor is null, an empty list is used
                        // instead of these four entries.
                        Uri = relativeIntervalEditor.ComponentUri,
                        KeyValueList = "IntervalsRelative",
                        One2Many = true,
                        Predicate = new PredicateCollection()
                    },
                    new ReferenceValueDescription()
                    {
                        Uri = intervalEditor.ComponentUri,
                        KeyValueList = "Intervals",
                        One2Many = true,
                        Predicate = new PredicateCollection()
                    },
                    new ReferenceValueDescription()
                    {
                        Uri = excludeListEditor.ComponentUri,
                        KeyValueList = "ExcludeIntervalSubtypes",
                        One2Many = true,
                        Predicate = new PredicateCollection()
                    },
                    new ReferenceValueDescription()
                    {
                        Uri = isolatedReasonEditor.ComponentUri,
                        KeyValueList = "ReasonCodeAttributes",
                        One2Many = true,
                        Predicate = new PredicateCollection()
                    }
                } : new List<ReferenceValueDescription>(),
                ActionList = new List<ActionDescription> ()
                    {
                        new ActionDescription()
                        {
                            // The only action in the list is a save action in the SaveAndHistory
                            // group, with ActOnPreloaded set to true. No other action is declared
                            // for this editor.
                            Label = "Spara",
                            LabelTextId="Text_Editor_Save",
                            ActOnPreloaded=true,
                            Group=ActionDescription.ActionGroup.SaveAndHistory
                        }
                    }
            } ;
            // The assembled description is not returned directly. It goes through
            // CreateItemDescription, and that call's result is what the caller receives from
            // Create.
            return ret.CreateItemDescription() ;
        }
    }
}
