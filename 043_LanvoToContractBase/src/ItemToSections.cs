/*
 * Renders a list of items as plain-text report sections, using an ItemDescription that says which
 * values to print. The public AsSection walks the items and, when no section is passed in, opens a
 * new Section per item and adds it to the list. The private overload appends one "Label:value"
 * line per visible value, then recurses into inline lists. Header and SubHeader persist between
 * items and calls, so a level-1 section carries the Header set by the last level-0 item.
 */
using System;
using System.Collections.Generic;
using Zalnebex.LanvoTo.Component;
using PRITANEX.Collections;
using LanvoTo.Bocif;
using LanvoTo.Component.Reports;
using LanvoTo.Contracts;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Items;
using LanvoTo.Transformations;

namespace LanvoTo.Contract.Base
{
	public class ItemToSections
	{
		#region Properties
		/// <summary>
		/// Set from the item name at level 0, and cleared to empty by the constructor. Sections
		/// opened later at level 1 reuse the latest value.
		/// </summary>
		public string Header { get; set; }
		public string SubHeader { get; set; }
		#endregion Properties

		#region Constructors
		public ItemToSections()
		{
			Header = String.Empty;
			SubHeader = String.Empty;
		}
		#endregion Constructurs

		#region IReportFunction Members
		public void AsSection(int level, List<Section> sections, Section section, IComponentManager componentManager, ItemDescription itemDescription, List<Item> items)
		{
			// Becomes true once this call opens its own section and stays true. Each later item
			// then also gets a fresh section, because section is reset to null after every item.
			// With a section passed in, every item writes into that one section.
			bool bNew = false;
			// Counts items from 1 and is used only for row numbering at level 2 and deeper.
			int lineCount = 1;
			
			foreach(Item item in items)
			{
				if (section == null)
				{
					if (level == 0)
					{
						Header = item.Name.ToString();
						SubHeader = string.Empty;
					}
					else if (level == 1)
					{
						SubHeader = item.Name.ToString();					
					}
					else
					{
						// Any level other than 0 or 1 throws here. This is reached when a plain
						// inline list is nested at level 2 or deeper.
						throw new ArgumentException("Här hade vi inte tänkt oss att vara!");
					}

					bNew = true;

					section =
						new Section
						{
							Header = Header,
							SubHeader = SubHeader
						};

					sections.Add(section);

					// The caption is written once, into the newly opened section only.
					if (!String.IsNullOrEmpty(itemDescription.Caption))
					{
						section.Text +=
						String.Format(
						"Rubrik: {0}\n",
						itemDescription.Caption);	
					}
				}

				//Rubrik för huvudkategorin matchar första raden i undersektionen
				if (level > 1 && lineCount == 1 && !String.IsNullOrEmpty(itemDescription.Caption))
				{
					section.Text +=
						String.Format(
						"--------------------------------------\nRubrik: {0}\n",
						itemDescription.Caption);	
				}

				// At level 2 and deeper, each item gets a "Rad: n" line before its values.
				// Example: three items give one separator and caption, then "Rad: 1", "Rad: 2" and
				// "Rad: 3", each followed by that item's values.
				if (level > 1 && !String.IsNullOrEmpty(itemDescription.Caption))
				{
					section.Text +=
						String.Format(
						"Rad: {0}\n",
						lineCount);	
				}

				// Resolves to the private overload because the last argument is a single Item.
				AsSection(level, sections, section, componentManager, itemDescription, item);

				if (bNew == true)
				{
					section = null;
				}

				lineCount++;
			}
		}

		private void AsSection(int level, List<Section> sections, Section section, IComponentManager componentManager, ItemDescription itemDescription, Item item)
		{
			// Groups are written in description order. Each group with a non-empty GroupName gets
			// its own "-- name --" line before its values.
			foreach (ValueGroupDescription valueGroupDescription in itemDescription.GroupList)
			{
				//Egen rubrik för varje ValueGroupDescription
				if (!String.IsNullOrEmpty(valueGroupDescription.GroupName))
				{
					section.Text += String.Format("-- {0} --\n", valueGroupDescription.GroupName);
				}

				foreach (ValueDescription valueDescription in valueGroupDescription.DescrList)
				{
					// Hidden values produce no line at all. The String, Int32, TimeSpan and
					// fallback branches all write the same thing: the value's ToString(), or
					// "<null>".
					if (valueDescription.Hidden == false)
					{
						#region String
						if (valueDescription is StringValueDescription)
						{
							TSValue tsValue = item.ValueList[valueDescription.Key];

							if (!tsValue.IsNull)
							{
								section.Text +=
									String.Format(
									"{0}:{1}\n",
									valueDescription.Label,
									tsValue.ToString());
							}
							else
							{
								section.Text +=
									String.Format(
									"{0}:{1}\n",
									valueDescription.Label,
									"<null>");
							}
						}
						#endregion String

						#region Int32
						else if (valueDescription is Int32ValueDescription)
						{
							TSValue tsValue = item.ValueList[valueDescription.Key];

							if (!tsValue.IsNull)
							{
								section.Text +=
									String.Format(
									"{0}:{1}\n",
									valueDescription.Label,
									tsValue.ToString());
							}
							else
							{
								section.Text +=
									String.Format(
									"{0}:{1}\n",
									valueDescription.Label,
									"<null>");
							}
						}
						#endregion Int32

						#region TimeSpan
						else if (valueDescription is TimeSpanValueDescription)
						{
							TSValue tsValue = item.ValueList[valueDescription.Key];

							if (!tsValue.IsNull)
							{
								section.Text +=
									String.Format(
									"{0}:{1}\n",
									valueDescription.Label,
									tsValue.ToString());
							}
							else
							{
								section.Text +=
									String.Format(
									"{0}:{1}\n",
									valueDescription.Label,
									"<null>");
							}
						}
						#endregion TimeSpan

						#region Reference
						else if (valueDescription is ReferenceValueDescription)
						{
							ReferenceValueDescription reference = valueDescription as ReferenceValueDescription;

							// With no KeyValueList, the value is treated as a key into another
							// component. The IItem at reference.Uri is queried with the first
							// predicate entry's There field set to this value. The matched item's
							// name is printed only on exactly one hit; zero or several hits print
							// "<null>". A TSItemList value prints nothing here.
							if (String.IsNullOrEmpty(reference.KeyValueList))
							{
								TSValue tsValue = item.ValueList[valueDescription.Key];

								if (!(tsValue is TSItemList))
								{
									if (!tsValue.IsNull)
									{
										IItem iItem = componentManager.getComponent<IItem>(reference.Uri);

										PredicateItem predicatItem = new PredicateItem();
										predicatItem.Add(reference.Predicate.List[0].There, tsValue);

										List<Item> itemList = iItem.GetItems(predicatItem);
										
										if (itemList.Count == 1)
										{
											section.Text +=
											String.Format(
											"{0}:{1}\n",
											valueDescription.Label,
											itemList[0].Name.ToString());
										}
										else
										{
											section.Text +=
											String.Format(
											"{0}:{1}\n",
											valueDescription.Label,
											"<null>");
										}
									}
									else
									{
										section.Text +=
											String.Format(
											"{0}:{1}\n",
											valueDescription.Label,
											"<null>");
									}
								}
							}
							else
							{
								// List-valued references print only this literal placeholder text.
								section.Text +=
									String.Format(
									"{0}:{1}\n",
									valueDescription.Label,
									"ReferenceValueDescription");
							}
						}
						#endregion Reference

						#region DateSet
						else if (valueDescription is DateSetValueDescription)
						{
							TSValue tsValue = item.ValueList[valueDescription.Key];

							if (!tsValue.IsNull)
							{
								// A non-null value here is expected to be a TSDateSet. Its
								// CurrentVal is printed with ToStringNoResolve.
								TSDateSet tsDateSet = tsValue as TSDateSet;
								PRITANEX.Shared.DateSet.DateSet dateSet = tsDateSet.CurrentVal;

								section.Text +=
									String.Format(
									"{0}:{1}\n",
									valueDescription.Label,
									dateSet.ToStringNoResolve());
							}
							else
							{
								section.Text +=
									String.Format(
									"{0}:{1}\n",
									valueDescription.Label,
									"<null>");
							}
						}
						#endregion DateSet

						#region Unknown
						else
						{
							TSValue tsValue = item.ValueList[valueDescription.Key];

							if (!tsValue.IsNull)
							{
								section.Text +=
									String.Format(
									"{0}:{1}\n",
									valueDescription.Label,
									tsValue.ToString());
							}
							else
							{
								section.Text +=
									String.Format(
									"{0}:{1}\n",
									valueDescription.Label,
									"<null>");
							}
						}
						#endregion Unknown
					}
				}
			}

			// Detailed inline lists are written into the current section at level 2, so their rows
			// get "Rad" numbers. The sub description comes from the IItemDescription component at
			// the reference Uri.
			foreach (ReferenceValueDescription inlineListDetailedDescription in itemDescription.InlineListDetailed)
			{
				if (!String.IsNullOrEmpty(inlineListDetailedDescription.KeyValueList))
				{
					ItemDescription subItemDescription = componentManager.getComponent<IItemDescription>(inlineListDetailedDescription.Uri).GetItemDescription();
					
					AsSection(2, sections, section, componentManager, subItemDescription, new List<Item>((item.ValueList[inlineListDetailedDescription.KeyValueList] as TSItemList).CurrentValueList));
				}
			}

			foreach (ReferenceValueDescription inlineListDescription in itemDescription.InlineList)
			{
				if (!String.IsNullOrEmpty(inlineListDescription.KeyValueList))
				{
					ItemDescription subItemDescription = componentManager.getComponent<IItemDescription>(inlineListDescription.Uri).GetItemDescription();

					// A null section makes every sub-item open its own section at level + 1. The
					// parent section is already in the list, so children follow it. From level 0
					// each child gets SubHeader set to its own name, under the parent's Header.
					AsSection(level + 1, sections, null, componentManager, subItemDescription, new List<Item>((item.ValueList[inlineListDescription.KeyValueList] as TSItemList).CurrentValueList));
				}
			}
		}
		#endregion IReportFunction Members
	}
}
