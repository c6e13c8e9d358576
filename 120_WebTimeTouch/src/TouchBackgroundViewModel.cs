/*
 * Supplies the Image property for the touch screen background from one of three sources: an online
 * feed, a local file or a bundled default image. SetBackground picks the source. The online case
 * loads the feed in the background. OnDocumentLoaded then collects its image addresses and starts
 * a timer that calls NextImage every interval minutes. NextImage picks a random address each time.
 * Switching to another source stops the timer.
 */
using WebTimeTouch;
namespace WebTimeTouch
{
    #region using directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Media;
    using System.Xml.Linq;
    using System.Windows.Threading;
    using System.Windows;
    using M3.Presentation.ViewModel;
    using LanvoTo.WebTime.ViewModels;
    using PRITANEX.Collections;

    #endregion

    public class TouchBackgroundViewModel : ViewModel
    {
        private static readonly string rssUri = "http://themeserver.microsoft.com/default.aspx?p=Bing&c=Desktop&m=en-US";
        /// <summary>
        /// A pack URI that WPF resolves relative to the application's site of origin.
        /// </summary>
        private static readonly string defaultBackground = "pack://siteoforigin:,,,/Assets/bg1.jpg";

        List<string> uris;
        DispatcherTimer timer;
        private ImageSource image;
        private double interval;
        private TouchViewModel parent;
        /// <summary>
        /// Shared by every instance; picks are independent, so the same image can come up twice in
        /// a row.
        /// </summary>
        private static Random random = new Random();

        public TouchBackgroundViewModel(BackgroundType backgroundType, double interval, TouchViewModel parent)
            : base()
        {
            this.interval = interval;
            this.parent = parent;
            SetBackground(backgroundType);
        }

        public void SetBackground(BackgroundType backgroundType)
        {
            // Stopping first ends any online rotation, so a local or default image is not replaced
            // on the next tick.
            if (this.timer != null) this.timer.Stop();
            switch (backgroundType)
            {
                case BackgroundType.Online:
                    DoAsyncWork(() => XDocument.Load(rssUri), OnDocumentLoaded);
                    break;

                case BackgroundType.Local:
                    try
                    {
                        // A relative path such as "bg.jpg" or a null setting throws when the
                        // absolute Uri is built, and the default image is used instead.
                        Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(parent.Settings.LocalBackground, UriKind.Absolute));
                    }
                    catch (Exception)
                    {
                        Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(defaultBackground, UriKind.Absolute));
                    }
                    break;

                case BackgroundType.Default:
                    Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(defaultBackground, UriKind.Absolute));
                    break;

            }
        }

        private void OnDocumentLoaded(XDocument document)
        {
            // Each enclosure element must carry a url attribute, otherwise Value throws.
            this.uris = document.Descendants("enclosure").Select(e => e.Attribute("url").Value).ToList();
            // A feed with no enclosures starts no timer and leaves the current image as it is.
            if (this.uris.Count > 0)
            {
                if (this.timer != null) this.timer.Stop();
                // Ticks run on the application dispatcher at idle priority; the interval is read
                // as minutes.
                this.timer = new DispatcherTimer(TimeSpan.FromMinutes(interval), DispatcherPriority.ApplicationIdle, (s, e) => { NextImage(); }, Application.Current.Dispatcher);
                timer.Start();
                // Called once right away, so the first image does not wait a full interval.
                NextImage();
            }
        }

        private void NextImage()
        {
            try
            {
                // EmptyIfNull covers the time before any feed has loaded, when uris is still null.
                if (uris.EmptyIfNull().Any())
                {
                    Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(uris[random.Next(uris.Count)]));
                }
            }
            catch
            {
                // If building the image from the chosen address throws, the image is cleared.
                Image = null;
            }
        }

        public ImageSource Image
        {
            get { return this.image; }
            set
            {
                image = value;
                RaisePropertyChangedEvent("Image");
            }

        }
    }
}
