/*
 * Represents one project resource, with a name, an employee number, a picture and an accent color,
 * together with its weekly schedule. Image bytes can be set raw, as Base64 text, or picked with a
 * file dialog that shrinks the picture to fit 128×128 and re-encodes it as JPEG; the ImageSource
 * shown is built lazily from those bytes and cached until they change. Once a project is attached,
 * the schedule's visible window follows the project overview's ViewStart and ViewEnd. Commands
 * move the resource within the project's resource list, delete it or assign it to an activity.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Linq;
using System.Windows.Media;
using M3.Presentation.ViewModel;
using System.Windows;
using System.IO;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace LanvoTo.WebTime.ViewModels.Project
{
    public class ResourceViewModel : ListViewModel
    {
        private static readonly Color[] defaultAccentColors;
        private static readonly ColorConverter colorConverter;
        private string name;
        private string employeeNumber;
        private byte[] image;
        private ImageSource imageSource;
        /// <summary>
        /// The static constructor runs before instance initializers, so the palette already exists
        /// here; every new resource starts with its first color.
        /// </summary>
        private Color accentColor = defaultAccentColors.First();
        private ResourceScheduleViewModel schedule;

        static ResourceViewModel()
        {
            // ARGB hex strings in the form ColorConverter parses.
            var htmlStrings = new[]
            {
				"#FF9ECA80", "#FF4797CF", "#FFDD4B39", "#FFFAD165", "#FFA47AE2", "#FFC2C2C2", "#FFAC725E", "#FFFFAD46", "#FF16A765", "#FF9FC6E7", "#FFFF7537", "#FFFBE983", "#FFF691B2",
				"#FFD06B64", "#FF9FE1E7", "#FF9A9CFF", "#FFCABDBF", "#FFFA573C", "#FFB3DC6C", "#FFB99AFF", "#FF42D692", "#FFCCA6AC", "#FF92E1C0", "#FFCD74E6"
			};

            defaultAccentColors = htmlStrings.Select(c => (Color)ColorConverter.ConvertFromString(c)).ToArray();
            colorConverter = new ColorConverter();
        }

        /// <summary>
        /// Returns the first palette color that none of the given resources uses; when all are
        /// taken, FirstOrDefault yields the default Color value.
        /// </summary>
        public static Color GetNextAccentColor(IEnumerable<ResourceViewModel> currentResources)
        {
            var used = new HashSet<Color>(currentResources.Select(r => r.AccentColor));
            return defaultAccentColors.FirstOrDefault(c => !used.Contains(c));
        }

        public ICommand MoveUpCommand { get; private set; }
        public ICommand MoveDownCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand AssignCommand { get; private set; }
        public ICommand BrowseImageCommand { get; private set; }

        public ResourceViewModel()
        {
            this.schedule = new ResourceScheduleViewModel();

            // Moves use the list position from Index; the second delegate disables moving up from
            // the top and moving down from the bottom.
            this.MoveUpCommand = new DelegateCommand(
                () => this.Project.Resources.Move(this.Index, this.Index - 1),
                () => this.Index > 0);

            this.MoveDownCommand = new DelegateCommand(
                () => this.Project.Resources.Move(this.Index, this.Index + 1),
                () => this.Index < this.Project.Resources.Count - 1);

            this.DeleteCommand = new DelegateCommand(() => this.Project.DeleteResource(this));
            this.AssignCommand = new DelegateCommand<ActivityViewModel>(this.OnAssign);
            this.BrowseImageCommand = new DelegateCommand(this.OnBrowseImage);
        }

        private int Index
        {
            get
            {
                return this.Project.Resources.IndexOf(this);
            }
        }

        protected override void OnProjectChanged()
        {
            // The lambdas go through the Schedule property, so a replaced schedule still receives
            // later extent changes.
            this.Project.Overview.RegisterPropertyChanged(p => p.ViewStart, s => this.Schedule.ViewStart = s);
            this.Project.Overview.RegisterPropertyChanged(p => p.ViewEnd, e => this.Schedule.ViewEnd = e);
            // Copies the overview's current extents so the schedule is right now, not only after
            // the next change.
            this.schedule.SetExtents(this.Project.Overview.ViewStart, this.Project.Overview.ViewEnd);
        }

        public override string ProjectItemType
        {
            get
            {
                return "Resource";
            }
        }

        private void OnAssign(ActivityViewModel activity)
        {
            this.Project.AddResourceAssignment(activity, this);
        }

        public string Name
        {
            get
            {
                // Null is read as an empty string, so bindings never see null.
                return this.name ?? string.Empty;
            }
            set
            {
                if (this.name != value)
                {
                    this.name = value;
                    this.RaisePropertyChangedEvent("Name");
                }
            }
        }

        public string EmployeeNumber
        {
            get
            {
                return employeeNumber ?? string.Empty;
            }
            set
            {
                if (this.employeeNumber != value)
                {
                    this.employeeNumber = value;
                    this.RaisePropertyChangedEvent("EmployeeNumber");
                }
            }
        }

        public byte[] ImageData
        {
            get
            {
                return this.image;
            }
            set
            {
                this.image = value;
                // Dropping the cached ImageSource makes Image rebuild from the new bytes on its
                // next read.
                this.imageSource = null;
                this.RaisePropertyChangedEvent("Image", "ImageData");
            }
        }

        public string ImageBase64
        {
            get
            {
                return this.image == null
                    ? string.Empty
                    : Convert.ToBase64String(this.image);
            }

            set
            {
                // Null or empty text clears the picture; text that is not valid Base64 makes
                // FromBase64String throw a FormatException.
                this.image = !string.IsNullOrEmpty(value)
                    ? Convert.FromBase64String(value)
                    : null;
                this.imageSource = null;

                this.RaisePropertyChangedEvent("Image", "ImageData");
            }
        }

        public ImageSource Image
        {
            get
            {
                // No picture is reported as null rather than as an empty bitmap.
                if (this.image == null || this.image.Length == 0)
                {
                    return null;
                }

                if (this.imageSource == null)
                {
                    // Decoded once per set of bytes and kept until ImageData or ImageBase64
                    // replaces them.
                    this.imageSource = BitmapFrame.Create(new MemoryStream(this.image));
                }

                return this.imageSource;
            }
        }

        public Color AccentColor
        {
            get
            {
                return this.accentColor;
            }

            set
            {
                // There is no equality check, so every assignment notifies, even with the same
                // color.
                this.accentColor = value;
                this.RaisePropertyChangedEvent("AccentColor");
            }
        }

        public string AccentColorString
        {
            get
            {
                return colorConverter.ConvertToString(this.accentColor);
            }
            set
            {
                // Null is ignored; other text is parsed by ColorConverter and assigned through
                // AccentColor, so the change is announced.
                if (value != null)
                {
                    this.AccentColor = (Color)ColorConverter.ConvertFromString(value);
                }
            }
        }

        public ResourceScheduleViewModel Schedule
        {
            get
            {
                return this.schedule;
            }
            set
            {
                if (this.schedule != value)
                {
                    this.schedule = value;
                    this.RaisePropertyChangedEvent("Schedule");
                }
            }
        }

        private void OnBrowseImage()
        {
            // Holding Ctrl alone, with no other modifier, clears the picture instead of opening
            // the dialog.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                this.ImageData = null;
            }
            else
            {
                var dialog = new OpenFileDialog();
                dialog.Filter = "Bildfiler (*.jpg,*.png,*.gif,*.bmp)|*.jpg;*.png;*.gif;*.bmp";
                dialog.Title = "Välj bild";
                dialog.Multiselect = false;
                dialog.RestoreDirectory = true;

                if (dialog.ShowDialog() == true)
                {
                    try
                    {
                        // Decoding, scaling and encoding sit inside the try, so a file that cannot
                        // be read or decoded shows the exception text rather than escaping the
                        // command.
                        var frame = GetScaledBitmap(BitmapFrame.Create(dialog.OpenFile()), new Size(128.0, 128.0));
                        var encoder = new JpegBitmapEncoder { QualityLevel = 85 };
                        encoder.Frames.Add(frame);
        
                        var output = new MemoryStream();
                        encoder.Save(output);

                        this.ImageData = output.ToArray();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.ToString());
                    }
                }
            }
        }

        private static BitmapFrame GetScaledBitmap(BitmapFrame bitmapFrame, Size targetSize)
        {
            // One uniform factor fits both sides inside the target and never enlarges: a 512×256
            // picture gives min(128/512, 128/256, 1) = 0.25, so 128×64, while a 100×80 picture
            // gives 1.
            var factor = Math.Min(
                Math.Min(
                    targetSize.Width / bitmapFrame.PixelWidth,
                    targetSize.Height / bitmapFrame.PixelHeight),
                1);

            // Pictures that already fit are returned as they are, with no transform.
            if (factor == 1.0)
            {
                return bitmapFrame;
            }

            var transform = new ScaleTransform(factor, factor);
            return BitmapFrame.Create(new TransformedBitmap(bitmapFrame, transform));
        }
    }
}
