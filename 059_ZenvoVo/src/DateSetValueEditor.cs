/*
 * Keeps a date-set value in step with a link label and one reusable set editor dialog. On each
 * value change the stored set is parsed into the dialog to build the link text, and a click
 * reopens the dialog and writes its result back. Both paths run inside a LanvoToNamedDateSet
 * registration built from the description's NamedDateSetURI, so named-set lookups made while
 * parsing or editing read the items at that URI. Disposing the helper installs null again. A
 * failed parse is remembered so that the next click warns before the dialog opens.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Items;

namespace ZenvoVo
{
    /// <summary>
    /// Editor for a date-set value. It shows a link whose text describes the current set, and
    /// clicking it opens the set editor dialog. Named sets used inside a set are resolved through
    /// LanvoToNamedDateSet while a helper is registered.
    /// </summary>
    public class DateSetValueEditor : ValueEditor
    {
        LinkLabel linkLabel;
        /// <summary>
        /// Created once in CreateEditor with the description's operands and reused for every parse
        /// and every showing, so it holds whatever set was last parsed or edited.
        /// </summary>
        DateSetEditorTest.DateSetEditor editor;
        /// <summary>
        /// Set when parsing the stored value threw, cleared by the next successful parse, and read
        /// on click to show a warning first.
        /// </summary>
        bool invalidDateSet = false;

        protected override Control CreateEditor()
        {
            DateSetValueDescription dsVD = description as DateSetValueDescription;
            editor = new DateSetEditorTest.DateSetEditor(dsVD.Operands);
            editor.StartPosition = FormStartPosition.CenterParent;

            linkLabel = new LinkLabel();
            linkLabel.Text = LocalizedStrings.LabelEdit;
            // AutoSize off plus AutoEllipsis makes a long set description get cut off with an
            // ellipsis instead of widening the control.
            linkLabel.AutoSize = false;
            linkLabel.TextAlign = ContentAlignment.MiddleLeft;
            linkLabel.AutoEllipsis = true;
            linkLabel.Click += new EventHandler(linkLabel_Click);

            ApplyTooltip(linkLabel);

            return linkLabel;
        }

        protected override void OnValueChangedInternal()
        {
            TSDateSet lanvoToDateSet = (TSDateSet)value;

            if (!lanvoToDateSet.IsNull)
            {
                // Registering the helper, parsing and describing all sit inside this try. Any
                // exception becomes a Custom error with the invalid-set label, so a bad stored set
                // marks the field instead of failing the update.
                try
                {
                    //we dont know if this was called for NamedDateSet, or nested DateSet
                    //so this code ensures that the value is set from the correct context
                    using (var helper = LanvoToNamedDateSet.Register(((DateSetValueDescription)description).NamedDateSetURI, true))
                    {
                        editor.ParseDateSet(lanvoToDateSet.CurrentVal);
                        linkLabel.Text = editor.GetDateSetDescription();
                    }
                    invalidDateSet = false;
                    ClearValueError();
                }
                catch
                {
                    linkLabel.Text = LocalizedStrings.LabelInvalidDateSet;
                    SetValueError(ValueError.Custom, LocalizedStrings.LabelInvalidDateSet);
                    invalidDateSet = true;
                }
            }
            else
            {
                // A null set is always shown as no set, but it counts as an error only when the
                // description does not allow null.
                linkLabel.Text = LocalizedStrings.LabelNoDateSet;

                if (!description.Nullable)
                {
                    SetValueError(ValueError.Null, null);
                }
            }
        }

        void linkLabel_Click(object sender, EventArgs e)
        {
            TSDateSet lanvoToDateSet;
            DateSet dateSet;

            //we dont know if this was called for NamedDateSet, or nested DateSet
            //so this code ensures that the value is set from the correct context
            using (LanvoToNamedDateSet helper = LanvoToNamedDateSet.Register(((DateSetValueDescription)description).NamedDateSetURI, true))
            {
                // The warning does not block editing: after it is dismissed the dialog still
                // opens.
                if (invalidDateSet)
                {
                    MessageBox.Show(LocalizedStrings.MessageInvalidDateSet, LocalizedStrings.CaptionInvalidDateSet, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }


                // Cancel leaves the value, the label and any error unchanged.
                if (editor.ShowDialog() == DialogResult.OK)
                {
                    lanvoToDateSet = (TSDateSet)value;
                    dateSet = editor.GetDateSet();

                    // An empty dialog result becomes null only if the description allows it.
                    // Otherwise the label reads no set, a Null error is raised, the stored set is
                    // kept and no change is reported.
                    if (ReferenceEquals(dateSet, null))
                    {
                        if (description.Nullable)
                        {
                            lanvoToDateSet.IsNull = true;
                            linkLabel.Text = LocalizedStrings.LabelNoDateSet;
                            ClearValueError();
                            OnValueChanged();
                            
                        }
                        else
                        {
                            linkLabel.Text = LocalizedStrings.LabelNoDateSet;
                            SetValueError(ValueError.Null, null);
                        }
                    }
                    else
                    {
                        lanvoToDateSet.CurrentVal = dateSet;
                        linkLabel.Text = editor.GetDateSetDescription();
                        ClearValueError();
                        OnValueChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Serves named date sets from the items at a URI through INamedDateSet. Register reads the
        /// item description, takes a string property as the set name and a date-set property as the
        /// set contents, and installs itself through DateSetHelperSingleton.Create. Only lookups by
        /// name and the list of names work; the other members throw NotSupportedException.
        /// </summary>
        public class LanvoToNamedDateSet : INamedDateSet, IDisposable
        {
            ItemDescription namedSetDescription;
            string nameProperty;
            string dateSetProperty;
            /// <summary>
            /// When true, server calls go through UserSession.Invoke with a loading text; when
            /// false, the object is fetched with GetObject and called directly.
            /// </summary>
            bool allowAsync;

            public static LanvoToNamedDateSet Register(string uri, bool allowAsync)
            {
                LanvoToNamedDateSet helper = new LanvoToNamedDateSet(allowAsync);
                helper.Register(uri);
                return helper;
            }

            public LanvoToNamedDateSet(bool allowAsync)
            {
                this.allowAsync = allowAsync;
            }

            public void Register(string uri)
            {
                namedSetDescription = ItemDescriptionHelper.GetItemDescription(uri, allowAsync);

                // If several string or date-set properties exist, the last one found in group
                // order wins. If there is none, the matching key stays null.
                foreach (ValueGroupDescription groupDescription in namedSetDescription.GroupList)
                {
                    foreach (ValueDescription valueDescription in groupDescription.DescrList)
                    {
                        if (valueDescription is StringValueDescription)
                        {
                            nameProperty = valueDescription.Key;
                        }
                        else if (valueDescription is DateSetValueDescription)
                        {
                            dateSetProperty = valueDescription.Key;
                        }
                    }
                }

                // Makes this instance the helper that named-set lookups go to until Unregister
                // installs null.
                DateSetHelperSingleton.Create(this);
            }

            public void Unregister()
            {
                DateSetHelperSingleton.Create(null);
            }

            /// <summary>
            /// Asks the server for the items whose name property equals the given name and returns
            /// the date set stored in the first of them.
            /// </summary>
            public DateSet GetNamedDateSet(string name)
            {
                List<Item> items;

                {
                    PredicateItem predicate = new PredicateItem();
                    predicate.ValueList.Add(nameProperty, new TSString(name));

                    if (allowAsync)
                    {
                        // The lambda fills ZenvoVo.Action<R, T> as its R/T order requires: it
                        // takes the IItem at the URI and returns its items.
                        items = UserSession.Current.Invoke<List<Item>, IItem>(
                           LocalizedStrings.LabelLoading,
                           namedSetDescription.Uri,
                           null,
                           (iitem) => { return iitem.GetItems(predicate); });
                    }
                    else
                    {
                        items = UserSession.Current.GetObject<IItem>(namedSetDescription.Uri).GetItems(predicate);
                    }
                }

                // An unknown name yields null, not an exception.
                if (items.Count == 0)
                    return null;

                // Only the first match is used, so any further items with the same name are
                // ignored.
                return ((TSDateSet)items[0].ValueList[dateSetProperty]).CurrentVal;
            }

            public void SetNamedDateSet(string name, DateSet dateSet)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Fetches every item and yields the text of each one's name property. Because this is
            /// an iterator, the server call runs only when enumeration starts, not when the method
            /// is called.
            /// </summary>
            public IEnumerable<string> GetSetNames()
            {
                List<Item> items;

                {
                    if (allowAsync)
                    {
                        items = UserSession.Current.Invoke<List<Item>, IItem>(
                            LocalizedStrings.LabelLoading,
                            namedSetDescription.Uri,
                            null,
                            (iitem) => { return iitem.GetItems(); });
                    }
                    else
                    {
                        items = UserSession.Current.GetObject<IItem>(namedSetDescription.Uri).GetItems();
                    }
                }

                foreach (Item item in items)
                {
                    yield return item.ValueList[nameProperty].ToString();
                }
            }

            #region IDisposable Members

            public void Dispose()
            {
                Unregister();
            }

            #endregion

            #region INamedDateSet Members

            /// <summary>
            /// Looks the set up by its name alone through the string overload.
            /// </summary>
            public DateSet GetNamedDateSet(DateSetNamed namedDateSet)
            {
                return GetNamedDateSet(namedDateSet.Name);
            }

            public void SetNamedDateSetId(string name, int id)
            {
                throw new NotSupportedException();
            }

            public int? GetNamedDateSetId(string name)
            {
                throw new NotSupportedException();
            }

            public void Rename(string oldName, string newName)
            {
                throw new NotSupportedException();
            }

            public String GetNamedDateSetName(int id)
            {
                throw new NotSupportedException();
            }

            #endregion
        }
    }
}
