/*
 * Feeds the XmlDataProvider resource "rssData" from the RssAddress dependency property, so the
 * control's XAML can bind to the feed. The property setter, the change callback and the
 * constructor all point the provider at the current address.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Data;

namespace LanvoTo.WebTime.ViewModels
{
    public partial class RssReader : UserControl
    {
        public Uri RssAddress
        {
            get
            {
                return (Uri)GetValue(RssSourceProperty);
            }
            set
            {
                SetValue(RssSourceProperty, value);
                // When the value changes, SetValue also runs the change callback, so the source is
                // set twice for one assignment.
                SetRssSource();
            }
        }

        public static DependencyProperty RssSourceProperty;

        static RssReader()
        {
            // Registered as attached, but the callback acts only when the target is an RssReader.
            RssSourceProperty = DependencyProperty.RegisterAttached("RssAddress", typeof(Uri), typeof(RssReader),
                new PropertyMetadata(RssSourcePropertyChanged));
        }

        public RssReader()
        {
            InitializeComponent();
            // Runs after InitializeComponent, once the resource exists. RssAddress is still unset
            // here, so the default feed loads.
            SetRssSource();
        }

        private static void RssSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var reader = d as RssReader;
            if (reader != null)
            {
                reader.SetRssSource();
            }
        }

        /// <summary>
        /// With no address set, a built-in default feed is used. An address that cannot be made
        /// into a URI is ignored, and the previous source stays in place.
        /// </summary>
        private void SetRssSource()
        {
            // A missing resource, or one of another type, leaves nothing to update.
            var data = Resources["rssData"] as XmlDataProvider;
            if (data != null)
            {
                if (RssAddress == null)
                {
                    data.Source = new Uri("http://www.newsfeed.example/sv/?option=com_ose_rss&view=feed&feedID=1");
                }
                else
                {
                    try
                    {
                        data.Source = new Uri(RssAddress.ToString());
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
