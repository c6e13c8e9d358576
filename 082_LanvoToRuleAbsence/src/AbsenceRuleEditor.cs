/*
 * Builds the client-side editor description for an absence rule configuration and returns it as an
 * item description. Static delegates supply three things: a fixed item name, a template for new
 * items, and five extractors that each copy one child collection of an AbsenceRuleConfiguration
 * into a List<Object>. Create registers the configuration and header types, then assembles one
 * SimpleClientEditor. Its single field group holds the identity, description, reference and
 * boolean header fields, followed by five hidden item-list fields; each of those pairs a key, an
 * extractor and a caller-supplied child editor. The same five child editors also fill the detailed
 * child editor list, but only when all five are non-null.
 */
using PRITANEX.Shared.Items;
using System;
using System.Collections.Generic;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.Absence
{
	/// <summary>
	/// Has no instance state: every delegate it wires in is a static field, so all editors produced
	/// by any instance share the same naming, default-value and child-extraction logic.
	/// </summary>
	public class AbsenceRuleEditor
	{

		/// <summary>
		/// Ignores its argument and always returns a new TSString with the same fixed text, so
		/// every absence rule item shows the same name whatever its content, including when the
		/// argument is null.
		/// </summary>
		static ToItemName toAbsenceRuleName = r => { return new TSString("Frånvaroregel"); };
		/// <summary>
		/// Gives a template only when called with null: the new AbsenceRuleConfiguration gets
		/// dummyId 1 and a Header whose Description is a placeholder text, and every other member
		/// keeps whatever the AbsenceRuleConfiguration constructor gives it. Any non-null argument
		/// ends in NotImplementedException, so a caller cannot seed the defaults from an existing
		/// item. The dummyId of 1 pairs with the hidden identity field described under the field
		/// group below.
		/// </summary>
		static NewDefaultValues newAbsenceRuleValues = r => {if(r==null){return new AbsenceRuleConfiguration() { dummyId = 1,
                                                                                                              Header=new AbsenceRuleConfigurationHeader(){
                                                                                                                                       Description="<Beskrivning>", }                                                      
																									     };}  throw new NotImplementedException();};
        /// <summary>
        /// Supplies the children of the excludingIntervals item-list field. The argument is cast
        /// straight to AbsenceRuleConfiguration, so another type throws InvalidCastException and a
        /// null argument throws NullReferenceException when the member is read. A null collection
        /// yields an empty list, and a collection of two intervals yields a list of the same two
        /// objects in enumeration order.
        /// </summary>
        static GetChildValues getChildValues1 = r =>
        {
            // A fresh list on every call, so callers can add to or remove from it without touching
            // the configuration's own collection; the elements are the same object references, not
            // copies.
            List<Object> l1 = new List<Object>();
            // Object.ReferenceEquals tests for null without going through any == operator the
            // collection type might overload.
            if (!Object.ReferenceEquals(((AbsenceRuleConfiguration)r).excludingIntervals,null))
            {
                // The configuration is cast again here rather than kept in a local, so the cast
                // runs once for the check and once for the loop; both casts must change together
                // if the type changes.
                foreach (var child in ((AbsenceRuleConfiguration)r).excludingIntervals)
                {
                    l1.Add(child);
                }
            }
            // Returned as List<Object> so that all five extractors share the GetChildValues
            // delegate type, whatever the element type of each collection.
            return l1;
        };



        /// <summary>
        /// Same copy-to-object-list pattern as the extractor above, applied to
        /// continuanceIntervals; a null collection gives an empty list and element order follows
        /// enumeration. It is wired to the continuanceIntervals field, whose child editor is the
        /// continuanceIntervalEditor argument of Create.
        /// </summary>
        static GetChildValues getChildValues2 = r =>
        {
            // New list per call, holding the original element references.
            List<Object> l1 = new List<Object>();
            // Null check by reference, so no overloaded equality operator is involved.
            if (!Object.ReferenceEquals(((AbsenceRuleConfiguration)r).continuanceIntervals, null))
            {
                foreach (var child in ((AbsenceRuleConfiguration)r).continuanceIntervals)
                {
                    l1.Add(child);
                }
            }
            return l1;
        };

        /// <summary>
        /// Copies parttimeAbsenc into a new object list, returning an empty list when the
        /// collection is null. The member name is spelled exactly as in the field description's
        /// FieldName and KeyValueList further down; a rename has to change all of them together.
        /// </summary>
        static GetChildValues getChildValues3 = r =>
        {
            // New list per call; the elements are the configuration's own objects.
            List<Object> l1 = new List<Object>();
            // Reference-based null test, as in the other extractors.
            if (!Object.ReferenceEquals(((AbsenceRuleConfiguration)r).parttimeAbsenc, null))
            {
                foreach (var child in ((AbsenceRuleConfiguration)r).parttimeAbsenc)
                {
                    l1.Add(child);
                }
            }
            return l1;
        };

        /// <summary>
        /// Copies plannedAbsenceCalendarDays into a new object list, or returns an empty list when
        /// that collection is null. It feeds the field whose child editor is
        /// plannedAbsenceCalendarDayEditor.
        /// </summary>
        static GetChildValues getChildValues4 = r =>
        {
            // New list per call, holding the original element references.
            List<Object> l1 = new List<Object>();
            // Null check by reference, so no overloaded equality operator is involved.
            if (!Object.ReferenceEquals(((AbsenceRuleConfiguration)r).plannedAbsenceCalendarDays, null))
            {
                foreach (var child in ((AbsenceRuleConfiguration)r).plannedAbsenceCalendarDays)
                {
                    l1.Add(child);
                }
            }
            return l1;
        };


        /// <summary>
        /// Copies partdayAbsenceIntervalRule into a new object list, or returns an empty list when
        /// that collection is null. It is paired with the Create parameter of the same name, which
        /// is an editor, not a rule.
        /// </summary>
        static GetChildValues getChildValues5 = r =>
        {
            // New list per call; the elements are the configuration's own objects.
            List<Object> l1 = new List<Object>();
            // Reference-based null test, as in the other extractors.
            if (!Object.ReferenceEquals(((AbsenceRuleConfiguration)r).partdayAbsenceIntervalRule, null))
            {
                foreach (var child in ((AbsenceRuleConfiguration)r).partdayAbsenceIntervalRule)
                {
                    l1.Add(child);
                }
            }
            return l1;
        };






		/// <summary>
		/// Builds and returns the item description for the absence rule editor. uriEditor becomes
		/// the editor's own ComponentUri, and each of the five editor arguments becomes the
		/// ChildEditor of one hidden list field. The argument order does not match the field order:
		/// resultingIntervalExcludingAbsence comes last in the signature but serves
		/// excludingIntervals, the first list field. Null editors are accepted. They are stored as
		/// null ChildEditor values and also cause the detailed child editor list to be left empty.
		/// </summary>
		public LanvoTo.Items.Rubberband.SimpleClientEditor Create(string uriEditor,
            SimpleClientEditor continuanceIntervalEditor,
            SimpleClientEditor parttimeAbsenceEditor,
            SimpleClientEditor plannedAbsenceCalendarDayEditor,
            SimpleClientEditor partdayAbsenceIntervalRule,
			SimpleClientEditor resultingIntervalExcludingAbsence
        )
		{
			// Runs on every call to Create, before the editor is built. It passes the root
			// configuration type and the header type, which is the type reached by every Header.*
			// field path in the field list below.
			RegistrateExtraTypes.Registrate(
				new Type[]
				{
                    typeof(AbsenceRuleConfiguration),
					typeof(AbsenceRuleConfigurationHeader)
				}
			);
			 
			// ItemName and NewDefaultValues receive the static delegates above, and
			// DescriptionName is a fresh StringValueDescription. ResourceTypeName is taken from
			// typeof(...).FullName, while each field description repeats the same type name as a
			// string literal. Renaming or moving AbsenceRuleConfiguration therefore also requires
			// editing those literals, because the compiler will not catch the mismatch.
			SimpleClientEditor clientBase = 
				new SimpleClientEditor()
					{ 
					 	ComponentUri     = uriEditor, 
						Caption          = "Frånvaroregel",
						CaptionTextId    = "Text_Editor_AbsenceRuleConfiguration_Caption",
					    DescriptionName  = new StringValueDescription(), 
						ItemName         = toAbsenceRuleName,
						NewDefaultValues = newAbsenceRuleValues, 
						ResourceTypeName = typeof(LanvoTo.Rule.Absence.AbsenceRuleConfiguration).FullName,
						FieldGroupList =
							new List<SimpleClientEditorFieldGroup>()
							{
								new SimpleClientEditorFieldGroup()
                                          {
                                              // The only field group, shown expanded (Collapsed is
                                              // false). Its field order is the hidden identity,
                                              // the header description, four ScheduleIntervalType
                                              // references, two boolean header flags defaulting to
                                              // false, and five hidden item lists. Each reference
                                              // field uses ScheduleIntervalTypeMap, is One2Many,
                                              // and relates its own Header.* path to the
                                              // referenced type's Id, so changing a FieldName
                                              // means changing the Relation's first argument too.
                                              // The description field allows 0 to 1024 characters
                                              // and may be null.
                                              GroupName             ="Frånvaroinställningar",
                                              GroupNameTextId       ="Text_Editor_AbsenceRuleConfiguration_GroupName",
											  ToolTip               ="",
											  Collapsed = false,
											  FieldList             =new List<SimpleClientEditorFieldDescription>()
											                        {
                                                                        
                                                                        new SimpleClientEditorFieldDescription()
                                                                        {
                                                                            // Hidden identity field for dummyId, the member the
                                                                            // new-item template sets to 1. Because it is marked
                                                                            // IsIdentity, the Int32 value here is what
                                                                            // distinguishes configuration items, so it must stay
                                                                            // in the field list even though it is never shown.
                                                                            ResourceTypeName="LanvoTo.Rule.Absence.AbsenceRuleConfiguration", 
                                                                            FieldName       ="dummyId", 
                                                                            TSValueTypeName ="PRITANEX.Shared.Items.TSInt32",
                                                                            ValueDescription=new Int32ValueDescription(){
                                                                                Hidden=true,
                                                                                IsIdentity=true
                                                                            }
                                                                        },
                                                                        
                                                                        new SimpleClientEditorFieldDescription()
                                                                        {
                                                                            ResourceTypeName="LanvoTo.Rule.Absence.AbsenceRuleConfiguration", 
                                                                            FieldName       ="Header.Description", 
                                                                            TSValueTypeName ="PRITANEX.Shared.Items.TSString",
                                                                            ValueDescription=new StringValueDescription(){
                                                                                Label           = "Beskrivning",
                                                                                MaxLen          = 1024,
                                                                                MinLen          = 0,
                                                                                Nullable        = true,
                                                                                ToolTip         =  "Skriv en text som ger bra stöd för minnet!",
                                                                                LabelTextId     = "Text_Editor_AbsenceRuleConfiguration_Header_Descripption",
                                                                                ToolTipTextId   = "Text_Editor_AbsenceRuleConfiguration_Header_Description_ToolTip"
                                                                            }
                                                                        },

                                                                        new SimpleClientEditorFieldDescription()
                                                                        {
                                                                            ResourceTypeName="LanvoTo.Rule.Absence.AbsenceRuleConfiguration", 
                                                                            FieldName       ="Header.IntervalSubTypeIdPlannedAttendance", 
                                                                            FieldName_ReferenceMap =ReferenceMapCollection.ScheduleIntervalTypeMap,
                                                                            TSValueTypeName ="PRITANEX.Shared.Items.TSRef",
                                                                            ValueDescription=new ReferenceValueDescription(){
                                                                                Label         = "Planerad närvaro",
                                                                                One2Many      = true,
                                                                                Predicate=new PredicateCollection( new Relation("Header.IntervalSubTypeIdPlannedAttendance",   "Id")),
                                                                                ToolTip       = "Intervalltyp som används vid planering av närvaro.",
                                                                                Uri           = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                                                                LabelTextId   = "Text_Editor_AbsenceRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance",
                                                                                ToolTipTextId = "Text_Editor_AbsenceRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance_ToolTip"
                                                                            }
                                                                        },

                                                                        new SimpleClientEditorFieldDescription()
                                                                        {
                                                                            ResourceTypeName="LanvoTo.Rule.Absence.AbsenceRuleConfiguration", 
                                                                            FieldName       ="Header.IntervalSubTypeIdAttendanceAccordingToPlan", 
                                                                            FieldName_ReferenceMap =ReferenceMapCollection.ScheduleIntervalTypeMap,
                                                                            TSValueTypeName ="PRITANEX.Shared.Items.TSRef",
                                                                            ValueDescription=new ReferenceValueDescription(){
                                                                                Label         = "Närvaro enligt plan",
                                                                                One2Many      = true,
                                                                                Predicate=new PredicateCollection( new Relation("Header.IntervalSubTypeIdAttendanceAccordingToPlan",   "Id")),
                                                                                ToolTip       = "Intervalltyp som används för utfallen närvaro enligt plan",
                                                                                Uri           = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                                                                LabelTextId   = "Text_Editor_AbsenceRuleConfiguration_Header_IntervalSubTypeIdAttendanceAccordingToPlan",
                                                                                ToolTipTextId = "Text_Editor_AbsenceRuleConfiguration_Header_IntervalSubTypeIdAttendanceAccordingToPlan_ToolTip"
                                                                            }
                                                                        },
                                                                        new SimpleClientEditorFieldDescription()
                                                                        {
                                                                            ResourceTypeName="LanvoTo.Rule.Absence.AbsenceRuleConfiguration", 
                                                                            FieldName       ="Header.IntervalSubTypeIdAttendance", 
                                                                            FieldName_ReferenceMap =ReferenceMapCollection.ScheduleIntervalTypeMap,
                                                                            TSValueTypeName ="PRITANEX.Shared.Items.TSRef",
                                                                            ValueDescription=new ReferenceValueDescription(){
                                                                                Label         = "Total närvaro",
                                                                                One2Many      = true,
                                                                                Predicate=new PredicateCollection( new Relation("Header.IntervalSubTypeIdAttendance",   "Id")),
                                                                                ToolTip       = "Intervalltyp som används för den totala närvarotiden.",
                                                                                Uri           = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                                                                LabelTextId   = "Text_Editor_AbsenceRuleConfiguration_Header_IntervalSubTypeIdAttendance",
                                                                                ToolTipTextId = "Text_Editor_AbsenceRuleConfiguration_Header_IntervalSubTypeIdAttendance_ToolTip"
                                                                            }
                                                                        },
                                                                        new SimpleClientEditorFieldDescription()
                                                                        {
                                                                            ResourceTypeName="LanvoTo.Rule.Absence.AbsenceRuleConfiguration", 
                                                                            FieldName       ="Header.IntervalSubTypeIdImproperAbsence", 
                                                                            FieldName_ReferenceMap =ReferenceMapCollection.ScheduleIntervalTypeMap,
                                                                            TSValueTypeName ="PRITANEX.Shared.Items.TSRef",
                                                                            ValueDescription=new ReferenceValueDescription(){
                                                                                Label         = "Otillåten frånvaro",
                                                                                One2Many      = true,
                                                                                Predicate=new PredicateCollection( new Relation("Header.IntervalSubTypeIdImproperAbsence",   "Id")),
                                                                                ToolTip       = "Intervalltyp som används för otillåten frånvaro.",
                                                                                Uri           = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                                                                LabelTextId   = "Text_Editor_AbsenceRuleConfiguration_Header_IntervalSubTypeIdImproperAbsence",
                                                                                ToolTipTextId = "Text_Editor_AbsenceRuleConfiguration_Header_IntervalSubTypeIdImproperAbsence_ToolTip"
                                                                            }
                                                                        },

                                                                        new SimpleClientEditorFieldDescription()
                                                                        {
                                                                            ResourceTypeName="LanvoTo.Rule.Absence.AbsenceRuleConfiguration", 
                                                                            FieldName       ="Header.attendanceOverridesPlannedAbsence", 
                                                                            TSValueTypeName ="PRITANEX.Shared.Items.TSBool",
                                                                            ValueDescription=new BoolValueDescription(){
                                                                                Label         = "Planerad heldagsfrånvaro gäller ej för dag med närvaro",
                                                                                ToolTip       = "\r\n"
																							   +"Välj det här alternativet för att bryta planerad heldagsfrånvaro för dagar med någon närvaro. \r\n"
																							   +"Vilket innebär att en frånvaroorsak måste anges för de frånvarointervall som finns för dagen\r\n"+
																							    "trots att heldagsfrånvaro är planerad.\r\n"+
																							    "\r\n"+
																							    "Om alternativet inte är valt innebär det att den frånvaro som finns täcks av den planerade\r\n" +
																							    "heldagsfrånvaron.\r\n",

                                                                                Default       = new TSBool(false),
                                                                                LabelTextId   = "Text_Editor_AbsenceRuleConfiguration_Header_AttendanceOverridesPlannedAbsence",
                                                                                ToolTipTextId = "Text_Editor_AbsenceRuleConfiguration_Header_AttendanceOverridesPlannedAbsence_ToolTip"
                                                                            }
                                                                        },

																		 new SimpleClientEditorFieldDescription()
                                                                        {
                                                                            ResourceTypeName="LanvoTo.Rule.Absence.AbsenceRuleConfiguration", 
                                                                            FieldName       ="Header.roundToMinute", 
                                                                            TSValueTypeName ="PRITANEX.Shared.Items.TSBool",
                                                                            ValueDescription=new BoolValueDescription(){
                                                                                Label         = "Avrunda procentuellfrånvaro till närmaste minut",
                                                                                ToolTip       = "\r\n"
																							   +"Välj det här alternativet för att avrunda till helt antal minuter vid procentuellfrånvaro. \r\n"
																							   ,

                                                                                Default       = new TSBool(false),
                                                                                LabelTextId   = "Text_Editor_AbsenceRuleConfiguration_Header_RoundToMinute",
                                                                                ToolTipTextId = "Text_Editor_AbsenceRuleConfiguration_Header_RoundToMinute_ToolTip"
                                                                            }
                                                                        },

																		
																		new SimpleClientEditorFieldDescription()
                                                                        {
                                                                            ResourceTypeName="LanvoTo.Rule.Absence.AbsenceRuleConfiguration", 
                                                                            FieldName       ="excludingIntervals", 
                                                                            TSValueTypeName ="PRITANEX.Shared.Items.TSItemList",
																			KeyValueList = "excludingIntervals",
																			GetChildValues = getChildValues1,
																			ChildEditor = resultingIntervalExcludingAbsence,

                                                                            ValueDescription=new ReferenceValueDescription(){
                                                                                Hidden=true,
                                                                                Predicate = new PredicateCollection( )
                                                                            }
                                                                        },

																		new SimpleClientEditorFieldDescription()
                                                                        {
                                                                            ResourceTypeName="LanvoTo.Rule.Absence.AbsenceRuleConfiguration", 
                                                                            FieldName       ="continuanceIntervals", 
                                                                            TSValueTypeName ="PRITANEX.Shared.Items.TSItemList",
																			KeyValueList = "continuanceIntervals",
																			GetChildValues = getChildValues2,
																			ChildEditor = continuanceIntervalEditor,

                                                                            ValueDescription=new ReferenceValueDescription(){ 
                                                                                Hidden        =true,
                                                                                Predicate = new PredicateCollection( ),

                                                                            }
                                                                        },
																		new SimpleClientEditorFieldDescription()
                                                                        {
                                                                            ResourceTypeName="LanvoTo.Rule.Absence.AbsenceRuleConfiguration", 
                                                                            FieldName       ="parttimeAbsenc", 
                                                                            TSValueTypeName ="PRITANEX.Shared.Items.TSItemList",
																			KeyValueList = "parttimeAbsenc",
																			GetChildValues = getChildValues3,
																			ChildEditor = parttimeAbsenceEditor,

                                                                            ValueDescription=new ReferenceValueDescription(){ 
                                                                                Hidden        =true,
                                                                                Predicate = new PredicateCollection( ),

                                                                            }
                                                                        },

																		new SimpleClientEditorFieldDescription()
                                                                        {
                                                                            ResourceTypeName="LanvoTo.Rule.Absence.AbsenceRuleConfiguration", 
                                                                            FieldName       ="plannedAbsenceCalendarDays", 
                                                                            TSValueTypeName ="PRITANEX.Shared.Items.TSItemList",
																			KeyValueList = "plannedAbsenceCalendarDays",
																			GetChildValues = getChildValues4,
																			ChildEditor = plannedAbsenceCalendarDayEditor,

                                                                            ValueDescription=new ReferenceValueDescription(){ 
                                                                                Hidden        =true,
                                                                                Predicate = new PredicateCollection( ),

                                                                            }
                                                                        },

                                                                        new SimpleClientEditorFieldDescription()
                                                                        {
                                                                            ResourceTypeName="LanvoTo.Rule.Absence.AbsenceRuleConfiguration", 
                                                                            FieldName       ="partdayAbsenceIntervalRule", 
                                                                            TSValueTypeName ="PRITANEX.Shared.Items.TSItemList",
                                                                            KeyValueList = "partdayAbsenceIntervalRule",
                                                                            GetChildValues = getChildValues5,
                                                                            ChildEditor = partdayAbsenceIntervalRule,

                                                                            ValueDescription=new ReferenceValueDescription(){ 
                                                                                Hidden        =true,
                                                                               
                                                                                Predicate = new PredicateCollection( ),
                                                                                
                                                                            }
                                                                        }
											                        }
                                          }
								},
						DetailedChildEditors = 
							continuanceIntervalEditor!=null
							 && parttimeAbsenceEditor!=null
							 && plannedAbsenceCalendarDayEditor!=null
                             && partdayAbsenceIntervalRule!=null
							 && resultingIntervalExcludingAbsence!=null
							 ?
							 	new List<ReferenceValueDescription>()
							 	{
							 		new ReferenceValueDescription()
							 		{
										// This entry and the others in the list are built only
										// when all five child editors are non-null; if even one is
										// null, the empty list after the colon is used instead and
										// none of the five entries exist. That same check guards
										// each ComponentUri read here against a null editor. Each
										// KeyValueList string matches the KeyValueList of one
										// hidden list field above. The order here (excluding,
										// continuance, partday, parttime, planned) differs from
										// the field order, so the two lists are linked by key, not
										// by position.
										Uri               = resultingIntervalExcludingAbsence.ComponentUri,
										KeyValueList      = "excludingIntervals",
										One2Many          = true,
										Predicate		  = new PredicateCollection()
							 		},


									new ReferenceValueDescription()
							 		{
										Uri               = continuanceIntervalEditor.ComponentUri,
										KeyValueList      = "continuanceIntervals",
										One2Many          = true,
										Predicate		  = new PredicateCollection()
							 		},

									new ReferenceValueDescription()
							 		{
										Uri               = partdayAbsenceIntervalRule.ComponentUri,
										KeyValueList      = "partdayAbsenceIntervalRule",
										One2Many          = true,
										Predicate		  = new PredicateCollection()
							 		},
									

									new ReferenceValueDescription()
							 		{
										Uri				  = parttimeAbsenceEditor.ComponentUri,
										KeyValueList      = "parttimeAbsenc",
										One2Many          = true,
										Predicate		  = new PredicateCollection()
							 		},

										new ReferenceValueDescription()
							 		{
										Uri				  = plannedAbsenceCalendarDayEditor.ComponentUri,
										KeyValueList      = "plannedAbsenceCalendarDays",
										One2Many          = true,
										Predicate		  = new PredicateCollection()
							 		}
									

							 	}
						   : 
							 	new List<ReferenceValueDescription>()
							 	{
							 			
							 	},

						ActionList =
							new List<ActionDescription>()
							{      
                              new ActionDescription()
                              {
                                  // The only action is a save that acts on preloaded data and sits
                                  // in the EditOrCorrect group; its label text id follows the same
                                  // Text_Editor_AbsenceRuleConfiguration_ prefix as the rest of
                                  // the editor's texts.
                                  Label         ="Spara",
                                  LabelTextId   ="Text_Editor_AbsenceRuleConfiguration_Save", 
                                  ActOnPreloaded=true,             
                                  Group         = ActionDescription.ActionGroup.EditOrCorrect
                              },
							}
					                    
					  
					};
		   // The fully built editor is converted here, and only the result of
		   // CreateItemDescription leaves the method; clientBase itself is not kept. Every call to
		   // Create therefore builds a new editor and registers the types again, while reusing the
		   // same static delegates.
		   return clientBase.CreateItemDescription();
		}
	}
}
