/*
 * Edits an employee's title, national identity number, gender, location and photo. The constructor
 * fills these from PersonalInformation and EmployeeImage. The browse and delete commands can run
 * only while IsEditing is true. Browsing reads a picture file, shrinks it to fit within 640×480,
 * re-encodes it as JPEG and stores the bytes, which ImageSource decodes for display. Save sends
 * the personal details, and it sends the image only when that property has changed.
 */
using System;
using LanvoTo.WebTime.Bocif;
using Bocif = LanvoTo.WebTime.Bocif;
using System.Windows.Input;
using LanvoTo.WebTime.DataModels;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.ViewModels;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Windows.Media.Effects;

namespace LanvoTo.Client.Advanced
{
    public class EmployeePersonalInformationViewModel : EditableViewModel
    {
        /// <summary>
        /// Bounding box for picked images; larger images are shrunk with their aspect ratio kept,
        /// and smaller ones are never enlarged.
        /// </summary>
        private static readonly Size targetImageSize = new Size(640, 480);
        private static readonly IDynamicProperty titleProperty
            = RegisterProperty<string>("Title", typeof(EmployeePersonalInformationViewModel));
        private static readonly IDynamicProperty nationalIdentityNumberProperty
            = RegisterProperty<string>("NationalIdentityNumber", typeof(EmployeePersonalInformationViewModel));
        private static readonly IDynamicProperty genderProperty
            = RegisterProperty<Gender?>("Gender", typeof(EmployeePersonalInformationViewModel));
        private static readonly IDynamicProperty locationProperty
            = RegisterProperty<string>("Location", typeof(EmployeePersonalInformationViewModel));
        private static readonly IDynamicProperty imageProperty
            = RegisterProperty<byte[]>("Image", typeof(EmployeePersonalInformationViewModel), false, null, "ImageSource");

        public ICommand BrowseImageCommand { get; private set; }
        public ICommand DeleteImageCommand { get; private set; }
        private Identifier id;


        public EmployeePersonalInformationViewModel(ViewModel parent, Identifier id, PersonalInformation personalInfo, EmployeeImage image)
            : base(parent, true)
        {
            this.id = id;
            // Both commands are enabled only while the view model is editing.
            BrowseImageCommand = new DelegateCommand(OnBrowseImage, () => IsEditing);
            DeleteImageCommand = new DelegateCommand(OnDeletImage, () => IsEditing);

            if (personalInfo != null)
            {
                SetPropertyValue(titleProperty, personalInfo.Title);
                SetPropertyValue(nationalIdentityNumberProperty, personalInfo.NationalIdentityNumber);
                // When GenderSpecified is false, the gender is stored as null instead of the
                // enum's default, so an unset gender stays unset when saved.
                SetPropertyValue(genderProperty, personalInfo.GenderSpecified ? personalInfo.Gender : (System.Nullable<Gender>)null);
                SetPropertyValue(locationProperty, personalInfo.Location);
            }

            // A null image leaves the property unset, so ImageSource returns null.
            if (image != null)
            {
                SetPropertyValue(imageProperty, image.Image);
            }
        }


        /// <summary>
        /// Sends the personal details, and the image when it was picked or deleted (no bytes
        /// delete it).
        /// </summary>
        protected override void OnBeginSave()
        {
            // GetValueOrDefault together with GenderSpecified = HasValue turns a null gender back
            // into "not specified" instead of sending the default enum value.
            var gender = GetPropertyValue<Gender?>(genderProperty);
            // An unchanged image is sent as null rather than resent.
            var employee = new Employee
            {
                Id = new Identifier[] { id },
                PersonalInformation = new PersonalInformation
                {
                    Title = GetPropertyValue<string>(titleProperty),
                    NationalIdentityNumber = GetPropertyValue<string>(nationalIdentityNumberProperty),
                    Gender = gender.GetValueOrDefault(),
                    GenderSpecified = gender.HasValue,
                    Location = GetPropertyValue<string>(locationProperty)
                },
                Image = IsPropertyChanged(imageProperty) ? new EmployeeImage { Image = GetPropertyValue<byte[]>(imageProperty) } : null
            };
            DoAsyncWork(() => BocifModel.Current.Employees.Update(employee, id.ToString(), ViewPeriod.Now), () => OnEndSave());
        }

        #region Properties

        /// <summary>
        /// Decodes the stored bytes again on every read; null or zero-length data gives null, so
        /// nothing is shown.
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                byte[] imageData = GetPropertyValue<byte[]>(imageProperty);

                if (imageData != null && imageData.Length > 0)
                {
                    return BitmapFrame.Create(new MemoryStream(imageData));
                }

                return null;
            }
        }

        #endregion


        /// <summary>
        /// Allows a single file from the listed picture types; cancelling the dialog changes
        /// nothing.
        /// </summary>
        private void OnBrowseImage()
        {
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.Filter = Localization.GetString("Text-ImageFiles") + " (*.jpg,*.png,*.gif,*.bmp)|*.jpg;*.png;*.gif;*.bmp";
            dlg.Title = Localization.GetString("Text-SelectImage");
            dlg.Multiselect = false;
            dlg.RestoreDirectory = true;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    BitmapFrame frame
                        = GetScaledBitmap(BitmapFrame.Create(dlg.OpenFile()), targetImageSize);
                    // Every picked image, including PNG, GIF and BMP, is stored as JPEG at quality
                    // 85.
                    JpegBitmapEncoder encoder = new JpegBitmapEncoder() { QualityLevel = 85 };
                    encoder.Frames.Add(frame);

                    MemoryStream imageStream = new MemoryStream();
                    encoder.Save(imageStream);

                    // ToArray copies the encoded bytes; setting the property changes what
                    // ImageSource returns.
                    SetPropertyValue(imageProperty, imageStream.ToArray());
                }
                catch (Exception ex)
                {
                    // Any failure while opening, decoding or encoding shows the localized error
                    // text followed by the exception details, and the stored image stays as it
                    // was.
                    ViewService.GetService<IMessageBoxService>().ShowOkCancel(this,
                        Localization.GetString("Text-ErrorOpeningImage") + Environment.NewLine + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Sets the image property to null, so ImageSource returns null; on save, a changed
        /// property is sent as an EmployeeImage with no bytes.
        /// </summary>
        private void OnDeletImage()
        {
            EmployeeImage image = new EmployeeImage();
            image.Image = null;
            Employee employee = new Employee();
            employee.Image = null;

            SetPropertyValue(imageProperty, employee.Image);
        }

        private static BitmapFrame GetScaledBitmap(BitmapFrame bitmapFrame, Size targetSize)
        {
            // The scale fits both sides and is capped at 1; e.g. 1280×960 gives min(0.5, 0.5) =
            // 0.5, so 640×480; 800×300 gives min(0.8, 1.6) = 0.8, so 640×240; 320×200 gives min(2,
            // 2.4) capped to 1, so the image is returned unchanged.
            double scale = Math.Min(Math.Min(targetSize.Width / bitmapFrame.PixelWidth, targetSize.Height / bitmapFrame.PixelHeight), 1.0);
            if (scale == 1.0)
            {
                return bitmapFrame;
            }

            // Both axes use the same factor, so the aspect ratio is kept.
            return BitmapFrame.Create(new TransformedBitmap(bitmapFrame, new ScaleTransform(scale, scale)));
        }
    }
}
