/*
 * Renders items as plain text lines of the form "Label:value", following the groups and value
 * descriptions of an ItemDescription. Reference fields and inline item lists are resolved by
 * fetching other components from the component manager by their Uri. Inline lists recurse into the
 * list overload with the nested description.
 */
using System;
using System.Collections.Generic;

namespace LanvoTo.Items.Rubberband {
    public static class ItemToString {
        /// <summary>
        /// Concatenates the text of each item in list order, so the caption and group headers
        /// repeat for every item. An empty list gives an empty string.
        /// </summary>
        public static string AsString(Zalnebex.LanvoTo.Component.IComponentManager componentManager, PRITANEX.Shared.Items.ItemDescription itemDescription, List<PRITANEX.Shared.Items.Item> items) {
            string result = String.Empty;
            foreach (var item in items) {
                result += AsString(componentManager, itemDescription, item);
            }
            return result;
        }

        public static string AsString(Zalnebex.LanvoTo.Component.IComponentManager componentManager, PRITANEX.Shared.Items.ItemDescription itemDescription, PRITANEX.Shared.Items.Item item) {
            string result = string.Empty;

            // Every appended line ends with "\n", so the result is a newline-separated block with
            // no final separator of its own.
            if (!string.IsNullOrEmpty(itemDescription.Caption))
            {
                result += string.Format("Rubrik: {0}\n", itemDescription.Caption);
            }

            // Fields are written in the order of GroupList and then DescrList. A header is written
            // only for groups that have a name.
            foreach (PRITANEX.Shared.Items.ValueGroupDescription vgd in itemDescription.GroupList)
            {
                if (!string.IsNullOrEmpty(vgd.GroupName))
                {
                    result += string.Format("-- {0} --\n", vgd.GroupName);
                }

                foreach (PRITANEX.Shared.Items.ValueDescription vd in vgd.DescrList) {
                    // Hidden descriptions produce no line at all, not even a "<null>" one.
                    if (!vd.Hidden) {
                        // String, Int32, TimeSpan and any unmatched description types are all
                        // written the same way: the value's own string form, or "<null>" when
                        // IsNull is set.
                        if (vd is PRITANEX.Shared.Items.StringValueDescription) {
                            var value = item.ValueList[vd.Key];
                            if (!value.IsNull) {
                                result += string.Format("{0}:{1}\n", vd.Label, value);
                            } else {
                                result += string.Format("{0}:{1}\n", vd.Label, "<null>");
                            }
                        } else if (vd is PRITANEX.Shared.Items.Int32ValueDescription) {
                            var value = item.ValueList[vd.Key];
                            if (!value.IsNull) {
                                result += string.Format("{0}:{1}\n", vd.Label, value);
                            } else {
                                result += string.Format("{0}:{1}\n", vd.Label, "<null>");
                            }
                        } else if (vd is PRITANEX.Shared.Items.TimeSpanValueDescription) {
                            var value = item.ValueList[vd.Key];
                            if (!value.IsNull) {
                                result += string.Format("{0}:{1}\n", vd.Label, value);
                            } else {
                                result += string.Format("{0}:{1}\n", vd.Label, "<null>");
                            }
                        } else if (vd is PRITANEX.Shared.Items.ReferenceValueDescription) {
                            var refVd = vd as PRITANEX.Shared.Items.ReferenceValueDescription;
                            // Only references without a KeyValueList are looked up. Those with one
                            // are written with the literal text "ReferenceValueDescription"
                            // instead of a value.
                            if (string.IsNullOrEmpty(refVd.KeyValueList)) {
                                var keyValue = item.ValueList[vd.Key];
                                // A reference value that holds an item list is skipped and writes
                                // no line.
                                if (!(keyValue is PRITANEX.Shared.Items.TSItemList)) {
                                    if (!keyValue.IsNull) {
                                        var streamDescriptionSubItemInterface = componentManager.getComponent<PRITANEX.Shared.Items.IItem>(refVd.Uri);
                                        var subPI = new PRITANEX.Shared.Items.PredicateItem();
                                        // The lookup filters the referenced component on the
                                        // "There" side of the first predicate entry, using the
                                        // stored key value. For example, key 42 finds the
                                        // sub-items whose linked field equals 42.
                                        subPI.Add(refVd.Predicate.List[0].There, keyValue);
                                        List<PRITANEX.Shared.Items.Item> streamDescriptionSubItems = streamDescriptionSubItemInterface.GetItems(subPI);
                                        // The referenced item's Name is shown only when exactly
                                        // one sub-item matches. Zero or several matches both print
                                        // "<null>".
                                        if (streamDescriptionSubItems.Count == 1)
                                        {
                                            result += string.Format("{0}:{1}\n", vd.Label, streamDescriptionSubItems[0].Name);
                                        }
                                        else
                                        {
                                            result += string.Format("{0}:{1}\n", vd.Label, "<null>");
                                        }
                                    }
                                    else
                                    {
                                        result += string.Format("{0}:{1}\n", vd.Label, "<null>");
                                    }
                                }
                            } else {
                                result += string.Format("{0}:{1}\n", vd.Label, "ReferenceValueDescription");
                            }

                        } else if (vd is PRITANEX.Shared.Items.DateSetValueDescription) {
                            var value = item.ValueList[vd.Key];
                            if (!value.IsNull) {
                                var tsDateSet = value as PRITANEX.Shared.Items.TSDateSet;
                                // The date set is printed with ToStringNoResolve, so named parts
                                // are shown as written and are not expanded.
                                PRITANEX.Shared.DateSet.DateSet ds = tsDateSet.CurrentVal;

                                result += string.Format("{0}:{1}\n", vd.Label, ds.ToStringNoResolve());
                            } else {
                                result += string.Format("{0}:{1}\n", vd.Label, "<null>");
                            }
                        } else {
                            var value = item.ValueList[vd.Key];
                            if (!value.IsNull) {
                                result += string.Format("{0}:{1}\n", vd.Label, value);
                            } else {
                                result += string.Format("{0}:{1}\n", vd.Label, "<null>");
                            }
                        }
                    }
                }
            }

            // Detailed inline lists are written before the plain inline lists. Each one with a
            // KeyValueList reads that field as a TSItemList and renders its current items with the
            // nested description fetched from the list's Uri.
            foreach (var descInline in itemDescription.InlineListDetailed) {
                if (!string.IsNullOrEmpty(descInline.KeyValueList)) {
                    var iiDescInline = componentManager.getComponent<PRITANEX.Shared.Items.IItemDescription>(descInline.Uri);
                    var nextIdi = iiDescInline.GetItemDescription();
                    result += AsString(componentManager, nextIdi, new List<PRITANEX.Shared.Items.Item>((item.ValueList[descInline.KeyValueList] as PRITANEX.Shared.Items.TSItemList).CurrentValueList));
                }
            }

            // Same handling as the detailed inline lists, applied to InlineList after them.
            foreach (var descInline in itemDescription.InlineList) {
                if (!string.IsNullOrEmpty(descInline.KeyValueList)) {
                    var iiDescInline = componentManager.getComponent<PRITANEX.Shared.Items.IItemDescription>(descInline.Uri);
                    var nextIdi = iiDescInline.GetItemDescription();
                    result += AsString(componentManager, nextIdi, new List<PRITANEX.Shared.Items.Item>((item.ValueList[descInline.KeyValueList] as PRITANEX.Shared.Items.TSItemList).CurrentValueList));
                }
            }



            return result;
        }
    }
}
