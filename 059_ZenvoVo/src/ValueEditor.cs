/*
 * Provides the base WinForms row for editing one value of an item, with a concrete subclass picked
 * by the runtime type of its value description. Create looks up that type in a static table,
 * instantiates the matching editor or an UnknownValueEditor, then runs Initialize to build a
 * read-only wrapped label, a hidden error icon and the subclass's own editor control. SetValue
 * binds an item container, reads the value under the description key and lets subclasses refresh
 * through OnValueChangedInternal. SetValueError and ClearValueError trade a fixed width between
 * the label and the error icon. Instances need to come from Create, because only Initialize sets
 * the description and child controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PRITANEX.Shared.Items;

namespace ZenvoVo
{
	public class ValueEditor : UserControl
	{
		/// <summary>
		/// Keys are exact description types, so a subclass of a registered description is not
		/// matched and gets UnknownValueEditor.
		/// </summary>
		private static Dictionary<Type, Type> editors = new Dictionary<Type, Type>();
		/// <summary>
		/// Runs after the subclass constructor and InitializeComponent, so imageList and
		/// description are available to CreateEditor overrides.
		/// </summary>
		private void Initialize(ValueDescription description)
		{
			this.description = description;
			this.BorderStyle = System.Windows.Forms.BorderStyle.None;

			// label
			label = new TextBox();
			label.BorderStyle = System.Windows.Forms.BorderStyle.None;
			label.Multiline = true;
			label.WordWrap = true;
			label.ReadOnly = true;
			label.AcceptsReturn = true;
			label.AcceptsTab = true;
			label.BackColor = Color.WhiteSmoke;

			label.Text = description.Label;
			label.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
			label.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			label.Width = 186;
			label.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			// Measuring preferred size at the fixed width lets a long, wrapped label make the row
			// taller.
			label.Height = label.GetPreferredSize(new Size(label.Width, 0)).Height;
			label.Dock = System.Windows.Forms.DockStyle.Left;
			label.TabStop = false;

			// errorLabel
			errorLabel = new Label();
			// Zero width keeps the error icon hidden until SetValueError widens it.
			errorLabel.Width = 0;
			errorLabel.ImageList = imageList;
			errorLabel.TextAlign = ContentAlignment.MiddleLeft;
			errorLabel.Padding = new Padding(2, 0, 5, 3);
			errorLabel.ImageIndex = 0;
			errorLabel.Dock = DockStyle.Left;

			// toolTip
			toolTip = new ToolTip(components);
			toolTip.SetToolTip(label, description.ToolTip);

			Control editor = CreateEditor();
			editor.Dock = DockStyle.Fill;
			
			// Row height is the tallest child plus 6 pixels of margin.
			this.Height = Math.Max(editor.Height, Math.Max(errorLabel.Height, label.Height)) + 6;

			// WinForms docks the highest index first, so label sits at the far left, errorLabel to
			// its right, and the editor fills the remainder.
			this.Controls.AddRange(new Control[] { editor, errorLabel, label });
		}
		static ValueEditor()
		{
			editors.Add(typeof(StringValueDescription), typeof(ZenvoVo.StringValueEditor));
			editors.Add(typeof(IdentValueDescription), typeof(IdentValueEditor));
			editors.Add(typeof(ReferenceValueDescription), typeof(ReferenceValueEditor));
			editors.Add(typeof(Int16ValueDescription), typeof(Int16ValueEditor));
			editors.Add(typeof(Int32ValueDescription), typeof(Int32ValueEditor));
			editors.Add(typeof(Int64ValueDescription), typeof(Int64ValueEditor));
			editors.Add(typeof(DecimalValueDescription), typeof(DecimalValueEditor));
			editors.Add(typeof(PasswordValueDescription), typeof(PasswordValueEditor));
			editors.Add(typeof(DateSetValueDescription), typeof(DateSetValueEditor));
			editors.Add(typeof(DateValueDescription), typeof(DateValueEditor));
			editors.Add(typeof(FileDataValueDescription), typeof(FileDataValueEditor));
			editors.Add(typeof(EnumValueDescription), typeof(EnumValueEditor));
			editors.Add(typeof(TimeSpanValueDescription), typeof(TimeSpanValueEditor));
			editors.Add(typeof(BoolValueDescription), typeof(BoolValueEditor));
		}

		public static ValueEditor Create(ValueDescription description)
		{
			Type editorType;
			ValueEditor editor;
			if (editors.TryGetValue(description.GetType(), out editorType))
			{
				// Each registered editor type needs a public parameterless constructor and must
				// derive from ValueEditor for this cast.
				editor = (ValueEditor) Activator.CreateInstance(editorType);				
			}
			else
			{
				editor = new UnknownValueEditor();				
			}
			editor.Initialize(description);
			return editor;
		}
		public event EventHandler ValueChanged;
		protected EventLock eventLock = new EventLock();

		public ValueEditor()
		{
			this.InitializeComponent();
		}
		protected ItemContainer item;
		protected PRITANEX.Shared.Items.ValueDescription description;

		protected virtual Control CreateEditor()
		{
			return new Control();
		}

		public void SetValue(ItemContainer item)
		{
			this.item = item;
			// When the container has no value under this key, visibility and subclass state are
			// left as they were.
			this.value = item.GetValue(this.description.Key);
			if (!ReferenceEquals(this.value, null))
			{
				this.Visible = !this.value.IsHidden;
				this.OnValueChangedInternal();
			}
		}
		protected void OnValueChanged()
		{
			EventHandler evt = ValueChanged;
			if (evt != null)
				evt(this, EventArgs.Empty);
		}
		protected virtual void OnValueChangedInternal()
		{
		}
		/// <summary>
		/// Hidden rows report 0 so callers that stack editors can skip their space.
		/// </summary>
		public int ActualHeight
		{
			get
			{
				if (!this.Visible)
					return 0;
				return this.Height;
			}
		}
		protected void ApplyTooltip(Control control)
		{
			toolTip.SetToolTip(control, this.description.ToolTip);
		}
		public virtual void SetValueError(ValueError errorType, string hint)
		{
			try
			{
				this.SuspendLayout();
				// Guarded so repeated errors shrink the label only once, for example 186 to 162
				// pixels.
				if (!this.errorLabelVisible)
				{
					this.errorLabel.Width = errorLabelWidth;
					this.label.Width -= errorLabelWidth;
					this.errorLabelVisible = true;
				}
				// An error type not handled below leaves an empty tooltip message.
				string message = string.Empty;
				switch (errorType)
				{
					case ValueError.Null:
						message = LocalizedStrings.LabelValueCannotBeNull;
						break;
					case ValueError.TooLarge:
						message = string.Format(LocalizedStrings.LabelValueTooLarge, hint);
						break;
					case ValueError.TooSmall:
						message = string.Format(LocalizedStrings.LabelValueTooSmall, hint);
						break;
					case ValueError.Format:
						message = string.Format(LocalizedStrings.LabelValueInvalidFormat, hint);
						break;
					case ValueError.Custom:
						message = hint;
						break;
					case ValueError.Updated:
						message = LocalizedStrings.LabelValueUpdated;
						break;
				}
				toolTip.SetToolTip(errorLabel, message);
			}
			finally
			{
				this.ResumeLayout();
			}
		}
		private static int errorLabelWidth = 24;
		protected TSValue value;
		public virtual void ClearValueError()
		{
			// Only when shown, so the 24 pixels returned match the 24 taken and the label width
			// stays balanced.
			if (this.errorLabelVisible)
			{
				try
				{
					this.SuspendLayout();
					this.errorLabel.Width = 0;
					label.Width += errorLabelWidth;
					this.errorLabelVisible = false;
				}
				finally
				{
					this.ResumeLayout();
				}
			}
		}
		private Label errorLabel;
		private System.Windows.Forms.TextBox label;
		private ToolTip toolTip;
		private bool errorLabelVisible;
		private System.ComponentModel.IContainer components;
		protected System.ComponentModel.IContainer Components
		{
			get
			{
				return components;
			}
		}
		/// <summary>
		/// components owns the tooltip and the image list, so disposing it releases both.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null)
				components.Dispose();
			base.Dispose( disposing );
		}

		/// <summary>
		/// Loads the image list whose first image, keyed "serious", is the icon errorLabel shows
		/// through ImageIndex 0.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValueEditor));
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Magenta;
			this.imageList.Images.SetKeyName(0, "serious");
			// 
			// ValueEditor
			// 
			this.Name = "ValueEditor";
			this.ResumeLayout(false);

		}
		private ImageList imageList;
	}
}
