/*
 * Editors that show and edit typed values in WinForms controls, one ValueEditor subclass per kind
 * of value. Each subclass builds its control in CreateEditor and keeps it in a field, so
 * CreateEditor must run before OnValueChangedInternal, which loads the current value into that
 * control. User edits go back through control event handlers. These check the text against the
 * value's description, report problems through SetValueError or ClearValueError, and only write
 * valid input into value before calling OnValueChanged. Most editors run both directions inside
 * eventLock.Take; the reference editor uses its own loading flag instead.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using PRITANEX.Shared;
using PRITANEX.Shared.Items;

namespace ZenvoVo
{
    /// <summary>
    /// Fallback editor that shows only an empty 20-pixel control. It does not override
    /// OnValueChangedInternal and wires no events, so it never shows or changes the value.
    /// </summary>
    public class UnknownValueEditor : ValueEditor
    {
        protected override Control CreateEditor()
        {
            return new UserControl()
            {
                Height = 20
            };
        }
    }

    public class StringValueEditor : ValueEditor
    {
        /// <summary>
        /// Created in CreateEditor and used by both the edit handler and the refresh, so neither
        /// may run before CreateEditor.
        /// </summary>
        private TextBox textBox;

        protected override Control CreateEditor()
        {
            textBox = new TextBox();
            // MaxLength limits only what the user types. Text assigned in code, such as a longer
            // stored string loaded in OnValueChangedInternal, can still exceed it, which is when
            // the TooLarge branch below is reached.
            textBox.MaxLength = ((StringValueDescription)description).MaxLen;
            textBox.TextChanged += textBox_TextChanged;
            textBox.Height = 20;
            ApplyTooltip(textBox);
            return textBox;
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            // Passing true lets a valid edit be written into value and announced. Invalid text
            // only sets an error, and value keeps its last valid content.
            eventLock.Take(() => ValidateValue(true));
        }

        protected override void OnValueChangedInternal()
        {
            eventLock.Take(() =>
            {
                // A null value is shown as an empty box. Setting Text raises TextChanged, whose
                // handler also goes through eventLock.Take.
                textBox.Text = !value.IsNull ? value.ToString() : string.Empty;
                // Validates with set false, so a stored value that breaks the length limits shows
                // an error but is not written back.
                ValidateValue(false);
                textBox.ReadOnly = value.IsReadOnly;
            });
        }

        /// <summary>
        /// Checks run in a fixed order: empty text first, then MinLen, then MaxLen. Example: MinLen
        /// 3 and text "ab" gives TooSmall with the message formatted from 3, and value is not
        /// touched. Empty text on a nullable description makes value null when set is true. On a
        /// non-nullable one it gives a Null error and leaves value as it was.
        /// </summary>
        private void ValidateValue(bool set)
        {
            StringValueDescription description = (StringValueDescription)this.description;
            // Empty text is decided here, before MinLen, so a nullable value with MinLen 2 still
            // accepts an empty box as null.
            if (textBox.TextLength == 0)
            {
                if (this.description.Nullable)
                {
                    if (set)
                    {
                        value.IsNull = true;
                        OnValueChanged();
                    }
                    ClearValueError();
                }
                else
                    SetValueError(ValueError.Null, null);
                return;
            }
            if (textBox.TextLength < description.MinLen)
            {
                SetValueError(ValueError.TooSmall, string.Format(LocalizedStrings.LabelNumberOfCharacters, description.MinLen));
            }
            else if (textBox.TextLength > description.MaxLen)
            {
                SetValueError(ValueError.TooLarge, string.Format(LocalizedStrings.LabelNumberOfCharacters, description.MaxLen));
            }
            else
            {
                if (set)
                {
                    value.SetCurrentValue(textBox.Text);
                    OnValueChanged();
                }
                ClearValueError();
            }
        }
    }

    /// <summary>
    /// Password entry with a confirmation box. A value is stored only when both boxes hold the same
    /// non-empty text.
    /// </summary>
    public class PasswordValueEditor : ValueEditor
    {
        private TextBox passwordBox1;
        private TextBox passwordBox2;

        protected override Control CreateEditor()
        {
            Panel panel = new Panel();
            panel.Height = 46;
            passwordBox1 = new TextBox();
            passwordBox2 = new TextBox();
            // Both boxes mask their input and share one TextChanged handler, so an edit in either
            // box re-runs the comparison.
            passwordBox1.UseSystemPasswordChar = passwordBox2.UseSystemPasswordChar = true;
            EventHandler handler = new EventHandler(passwordBox_TextChanged);
            passwordBox1.TextChanged += handler;
            passwordBox2.TextChanged += handler;
            passwordBox1.Height = passwordBox2.Height = 20;
            // Stacks the second box below the first. Two 20-pixel boxes with a 7-pixel gap fit the
            // 46-pixel panel.
            passwordBox2.Top = 27;
            // Width is copied once at creation. The anchors then keep both boxes stretched to the
            // panel when it is resized.
            passwordBox1.Width = passwordBox2.Width = panel.Width;
            passwordBox1.Anchor = passwordBox2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            panel.Controls.Add(passwordBox1);
            panel.Controls.Add(passwordBox2);
            ApplyTooltip(passwordBox1);
            ApplyTooltip(passwordBox2);
            return panel;
        }

        /// <summary>
        /// Equal and non-empty text sets the value. Equal and empty text resets it. A mismatch
        /// resets it and shows the mismatch message. Example: "abc" and "ab" reset the value, and
        /// typing "c" into the second box then stores "abc". OnValueChanged is raised on every
        /// keystroke, so listeners also see the value cleared while the user is still typing.
        /// </summary>
        private void passwordBox_TextChanged(object sender, EventArgs args)
        {
            eventLock.Take(() =>
                    {
                        if (passwordBox1.Text == passwordBox2.Text)
                        {
                            ClearValueError();
                            if (string.IsNullOrEmpty(passwordBox1.Text))
                                value.Reset();
                            else
                                value.SetCurrentValue(passwordBox1.Text);
                        }
                        else
                        {
                            value.Reset();
                            SetValueError(ValueError.Custom, LocalizedStrings.LabelPasswordMismatch);
                        }
                        OnValueChanged();
                    });
        }

        /// <summary>
        /// The refresh never shows the stored password. Any value change just empties both boxes.
        /// </summary>
        protected override void OnValueChangedInternal()
        {
            eventLock.Take(() =>
            {
                // The chained assignment fires TextChanged once per box, and that handler also
                // goes through eventLock.Take.
                passwordBox1.Text = passwordBox2.Text = string.Empty;
            });
        }
    }

    /// <summary>
    /// Integer editor pattern shared by the Int32, Int64 and Decimal editors below. Text is checked
    /// by ValidateNumber, only valid text reaches value, and an empty box stands for null.
    /// </summary>
    public class Int16ValueEditor : ValueEditor
    {
        private TextBox textBox;

        protected override Control CreateEditor()
        {
            textBox = new System.Windows.Forms.TextBox();
            textBox.TextChanged += textBox_TextChanged;
            textBox.Height = 20;
            ApplyTooltip(textBox);
            return textBox;
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            eventLock.Take(() =>
                {
                    // Only a passing check writes the value. Otherwise value keeps its previous
                    // content while the error stays visible.
                    if (ValidateNumber(textBox.Text))
                    {
                        if (textBox.TextLength == 0)
                            value.IsNull = true;
                        else
                            value.SetCurrentValue(Int16.Parse(textBox.Text));
                        OnValueChanged();
                    }
                });
        }

        protected override void OnValueChangedInternal()
        {
            eventLock.Take(() =>
                {
                    if (value.IsNull)
                        textBox.Text = string.Empty;
                    else
                        textBox.Text = value.ToString();
                    textBox.ReadOnly = value.IsReadOnly;
                    // Re-checks the displayed text so the error state matches the stored value.
                    // The result is ignored, because nothing is written back during a refresh.
                    ValidateNumber(textBox.Text);
                });
        }

        /// <summary>
        /// Checks are ordered empty, parse, Min, Max, and the first failure sets its error and
        /// returns false. Example: with Min -10 and Max 100, "150" parses but fails Max and shows
        /// "100". "abc" gives a Format error. "70000" also gives a Format error rather than
        /// TooLarge, because it does not fit in Int16.
        /// </summary>
        private bool ValidateNumber(string text)
        {
            Int16ValueDescription description = (Int16ValueDescription)this.description;
            if (string.IsNullOrEmpty(text))
            {
                if (description.Nullable)
                {
                    ClearValueError();
                    return true;
                }
                SetValueError(ValueError.Null, null);
                return false;
            }
            short value;
            // TryParse uses the current culture and integer style, so "1,000" or "1.0" is rejected
            // as a format error.
            if (!Int16.TryParse(textBox.Text, out value))
            {
                SetValueError(ValueError.Format, "42");
                return false;
            }
            if (value < description.Min.CurrentVal)
            {
                SetValueError(ValueError.TooSmall, description.Min.CurrentVal.ToString());
                return false;
            }
            if (value > description.Max.CurrentVal)
            {
                SetValueError(ValueError.TooLarge, description.Max.CurrentVal.ToString());
                return false;
            }
            ClearValueError();
            return true;
        }
    }

    /// <summary>
    /// Same flow as the Int16 editor, with int parsing and the Int32 description's bounds.
    /// </summary>
    public class Int32ValueEditor : ValueEditor
    {
        private TextBox textBox;

        protected override Control CreateEditor()
        {
            textBox = new System.Windows.Forms.TextBox();
            textBox.TextChanged += textBox_TextChanged;
            textBox.Height = 20;
            ApplyTooltip(textBox);
            return textBox;
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            eventLock.Take(() =>
            {
                if (ValidateNumber(textBox.Text))
                {
                    if (textBox.TextLength == 0)
                        value.IsNull = true;
                    else
                        value.SetCurrentValue(Int32.Parse(textBox.Text));
                    OnValueChanged();
                }
            });
        }

        protected override void OnValueChangedInternal()
        {
            eventLock.Take(() =>
            {
                if (value.IsNull)
                    textBox.Text = string.Empty;
                else
                    textBox.Text = value.ToString();
                textBox.ReadOnly = value.IsReadOnly;
                ValidateNumber(textBox.Text);
            });
        }

        private bool ValidateNumber(string text)
        {
            Int32ValueDescription description = (Int32ValueDescription)this.description;
            if (string.IsNullOrEmpty(text))
            {
                if (description.Nullable)
                {
                    ClearValueError();
                    return true;
                }
                SetValueError(ValueError.Null, null);
                return false;
            }
            int value;
            // Text outside the int range, such as "3000000000", fails parsing and is reported as a
            // format error, not as above the maximum.
            if (!Int32.TryParse(textBox.Text, out value))
            {
                SetValueError(ValueError.Format, "42");
                return false;
            }
            if (value < description.Min.CurrentVal)
            {
                SetValueError(ValueError.TooSmall, description.Min.ToString());
                return false;
            }
            if (value > description.Max.CurrentVal)
            {
                SetValueError(ValueError.TooLarge, description.Max.ToString());
                return false;
            }
            ClearValueError();
            return true;
        }
    }

    /// <summary>
    /// Same flow as the Int16 editor, with long parsing and the Int64 description's bounds.
    /// </summary>
    public class Int64ValueEditor : ValueEditor
    {
        private TextBox textBox;

        protected override Control CreateEditor()
        {
            textBox = new System.Windows.Forms.TextBox();
            textBox.TextChanged += textBox_TextChanged;
            textBox.Height = 20;
            ApplyTooltip(textBox);
            return textBox;
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            eventLock.Take(() =>
                {
                    if (ValidateNumber(textBox.Text))
                    {
                        if (textBox.TextLength == 0)
                            value.IsNull = true;
                        else
                            value.SetCurrentValue(Int64.Parse(textBox.Text));
                        OnValueChanged();
                    }
                });
        }

        protected override void OnValueChangedInternal()
        {
            eventLock.Take(() =>
                {
                    if (value.IsNull)
                        textBox.Text = string.Empty;
                    else
                        textBox.Text = value.ToString();
                    textBox.ReadOnly = value.IsReadOnly;
                    ValidateNumber(textBox.Text);
                });
        }

        private bool ValidateNumber(string text)
        {
            Int64ValueDescription description = (Int64ValueDescription)this.description;
            if (string.IsNullOrEmpty(text))
            {
                if (description.Nullable)
                {
                    ClearValueError();
                    return true;
                }
                SetValueError(ValueError.Null, null);
                return false;
            }
            long value;
            // Out-of-range text for long fails here as a format error before the Min and Max
            // checks.
            if (!Int64.TryParse(textBox.Text, out value))
            {
                SetValueError(ValueError.Format, "42");
                return false;
            }
            if (value < description.Min.CurrentVal)
            {
                SetValueError(ValueError.TooSmall, description.Min.ToString());
                return false;
            }
            if (value > description.Max.CurrentVal)
            {
                SetValueError(ValueError.TooLarge, description.Max.ToString());
                return false;
            }
            ClearValueError();
            return true;
        }
    }

    /// <summary>
    /// Same flow as the integer editors, using decimal parsing and the Decimal description's
    /// bounds.
    /// </summary>
    public class DecimalValueEditor : ValueEditor
    {
        private TextBox textBox;

        protected override Control CreateEditor()
        {
            textBox = new System.Windows.Forms.TextBox();
            textBox.TextChanged += textBox_TextChanged;
            textBox.Height = 20;
            ApplyTooltip(textBox);
            return textBox;
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            eventLock.Take(() =>
                {
                    if (ValidateNumber(textBox.Text))
                    {
                        if (textBox.TextLength == 0)
                            value.IsNull = true;
                        else
                            value.SetCurrentValue(Decimal.Parse(textBox.Text));
                        OnValueChanged();
                    }
                });
        }

        protected override void OnValueChangedInternal()
        {
            eventLock.Take(() =>
                {
                    if (value.IsNull)
                        textBox.Text = string.Empty;
                    else
                        textBox.Text = value.ToString();
                    textBox.ReadOnly = value.IsReadOnly;
                    ValidateNumber(textBox.Text);
                });
        }

        private bool ValidateNumber(string text)
        {
            DecimalValueDescription description = (DecimalValueDescription)this.description;
            if (string.IsNullOrEmpty(text))
            {
                if (description.Nullable)
                {
                    ClearValueError();
                    return true;
                }
                SetValueError(ValueError.Null, null);
                return false;
            }
            decimal value;
            // Decimal.TryParse accepts thousands separators and a decimal point in the current
            // culture's format, unlike the integer editors.
            if (!Decimal.TryParse(textBox.Text, out value))
            {
                SetValueError(ValueError.Format, "42");
                return false;
            }
            if (value < description.Min.CurrentVal)
            {
                SetValueError(ValueError.TooSmall, description.Min.ToString());
                return false;
            }
            if (value > description.Max.CurrentVal)
            {
                SetValueError(ValueError.TooLarge, description.Max.ToString());
                return false;
            }
            ClearValueError();
            return true;
        }
    }

    /// <summary>
    /// Display-only editor. It wires no input events, so it never changes the value.
    /// </summary>
    public class IdentValueEditor : ValueEditor
    {
        private Label label;

        protected override Control CreateEditor()
        {
            label = new Label();
            label.TextAlign = ContentAlignment.MiddleLeft;
            label.Height = 20;
            ApplyTooltip(label);
            return label;
        }

        protected override void OnValueChangedInternal()
        {
            TSIdent m3Ident = (TSIdent)value;
            // A null value is shown as the literal text "null", not as an empty label.
            label.Text = m3Ident.IsNull ? "null" : m3Ident.ToString();
        }
    }

    #region Reference

    /// <summary>
    /// Lets the user pick one item of the referenced item type from a drop-down list. The chosen
    /// item is turned into the stored value by ItemHelper.GetRemoteValueForPredicate.
    /// </summary>
    public class ReferenceValueEditor : ValueEditor
    {
        /// <summary>
        /// List entry that keeps the item alongside its display name. The ComboBox draws each entry
        /// through ToString.
        /// </summary>
        private class ComboBoxItem
        {
            public Item Item;
            public ItemDescription Description;
            public string Name;

            public override string ToString()
            {
                return Name;
            }
        }

        private ComboBox comboBox;
        private ItemDescription referenceDescription;
        private ReferenceValueDescription reference;
        /// <summary>
        /// True while the list is being rebuilt. The Clear, Add and SelectedIndex calls there raise
        /// SelectedIndexChanged, and this flag keeps them from writing into value.
        /// </summary>
        private bool loading;

        protected override Control CreateEditor()
        {
            reference = (ReferenceValueDescription)description;
            // The description of the referenced item type is looked up once, at creation, and
            // reused on every refresh.
            referenceDescription = ItemDescriptionHelper.GetItemDescription(reference.Uri);
            comboBox = new System.Windows.Forms.ComboBox();
            comboBox.Height = 24;
            // DropDownList blocks free text, so SelectedItem is always either the not-selected
            // string or a ComboBoxItem.
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.SelectedIndexChanged += comboBox_SelectedIndexChanged;
            ApplyTooltip(comboBox);
            return comboBox;
        }

        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!loading)
            {
                // The placeholder is recognised by comparing it with the localized text, so an
                // item whose entry is a plain string with that text would also count as null.
                if (comboBox.SelectedItem is string && (string)comboBox.SelectedItem == LocalizedStrings.OptionNotSelected)
                    value.IsNull = true;
                else
                    value.SetCurrentValue(ItemHelper.GetRemoteValueForPredicate(((ComboBoxItem)comboBox.SelectedItem).Item, reference));
                OnValueChanged();
            }
        }

        /// <summary>
        /// Rebuilds the whole list on every value change. Tree types use the flat tree's keys as
        /// display names. Otherwise the items come from the cached lookup when KeyCache is set, or
        /// the plain lookup when it is not.
        /// </summary>
        protected override void OnValueChangedInternal()
        {
            loading = true;
            try
            {
                comboBox.Items.Clear();
                if (description.Nullable)
                    comboBox.Items.Add(LocalizedStrings.OptionNotSelected);
                if (ItemDescriptionHelper.IsTree(referenceDescription))
                {
                    IEnumerable<KeyValuePair<string, Item>> treeItems = ItemHelper.GetFlatTree((ReferenceValueDescription)description, referenceDescription, item.Item, reference.Key);
                    foreach (KeyValuePair<string, Item> treeItem in treeItems)
                        AddComboBoxItem(referenceDescription, treeItem.Value, treeItem.Key, reference);
                }
                else if (!string.IsNullOrEmpty(reference.KeyCache))
                {
                    List<Item> items = ItemHelper.GetReferenceItemsWithCache((ReferenceValueDescription)description, referenceDescription, item, reference.Key);
                    foreach (Item item in items)
                        AddComboBoxItem(referenceDescription, item, ItemHelper.GetItemName(referenceDescription, item), reference);
                }
                else
                {
                    List<Item> items = ItemHelper.GetReferenceItems((ReferenceValueDescription)description, referenceDescription, item.Item, reference.Key);
                    foreach (Item item in items)
                        AddComboBoxItem(referenceDescription, item, ItemHelper.GetItemName(referenceDescription, item), reference);
                }
                // A read-only value disables the list instead of hiding it.
                comboBox.Enabled = !value.IsReadOnly;
                // A null, non-nullable value with entries takes the first item's value, since
                // index 0 is then a real item. This write happens directly and does not call
                // OnValueChanged. With no entries at all, a placeholder is added so that index 0
                // is always valid.
                if (value.IsNull)
                {
                    if (!description.Nullable && comboBox.Items.Count > 0)
                        value.SetCurrentValue(ItemHelper.GetRemoteValueForPredicate(((ComboBoxItem)comboBox.Items[0]).Item, reference));
                    if (comboBox.Items.Count == 0)
                        comboBox.Items.Add(LocalizedStrings.OptionNotSelected);
                    comboBox.SelectedIndex = 0;
                }
            }
            catch(OperationAbortedException)
            {
                // Can happen, if operation is aborted from the calling dialog
                if(comboBox != null)
                    comboBox.Items.Clear();
            }
            finally
            {
                // Cleared even after an exception, so later user selections are written again.
                loading = false;
            }
        }

        /// <summary>
        /// Adds one entry and selects it when its remote value equals the current value. If several
        /// entries match, the last one added stays selected. If none match, no entry is selected.
        /// </summary>
        private void AddComboBoxItem(ItemDescription description, Item item, string name, ReferenceValueDescription reference)
        {
            ComboBoxItem cbItem = new ComboBoxItem();
            cbItem.Description = referenceDescription;
            cbItem.Item = item;
            cbItem.Name = name;
            comboBox.Items.Add(cbItem);
            if (!value.IsNull && ItemHelper.GetRemoteValueForPredicate(item, reference) == value)
                comboBox.SelectedItem = cbItem;
        }
    }

    #endregion
}
