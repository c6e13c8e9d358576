/*
 * Lets a user pick a source language, list its texts in a filterable grid, pick a target language,
 * and edit or fetch translations that are saved row by row to the database. Choosing a source
 * language builds _dgSource and the filtered view _textSource over it. Choosing a target language
 * fills each row's Translation from the stored texts of that language. Leaving a row validates and
 * saves it. The web button fetches a translation on a background worker and touches controls only
 * through the Dispatcher. Both language lists are rebuilt whenever the control gets focus.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LanguageClient.Classes;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using System.Windows.Data;
using System.ComponentModel;

namespace LanguageClient.Controls
{
    /// <summary>
    /// Interaction logic for UserControlTranslate.xaml
    /// </summary>
    public partial class UserControlTranslate : UserControl
    {
        LanvoToDataContext _db;
        ObservableCollection<TextClone> _dgSource;
        ListCollectionView _textSource;
        string _filterText;


        public UserControlTranslate()
        {
            InitializeComponent();
            // One data context, built from the global connection string, serves every load and
            // save in this control.
            _db = new LanvoToDataContext(new MsSqlDatabase(), Global.Instance.MasterConfiguration.DatabaseConnectionString);

            try
            {
                // Shows the starting colour from tbColor; a string ColorConverter cannot parse
                // throws, and the rectangle keeps its current fill.
                rectangleColor.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString(tbColor.Text));
            }
            catch (Exception)
            {
                
            }
        }

        private void cbFromLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Loads only the texts whose LanguageId equals the chosen culture's Name, because
            // SelectedValuePath is "Name".
            _dgSource = new ObservableCollection<TextClone>(SyncHelper.GetTextClonesFromDbText(_db.Text.Load(t => t.LanguageId == (string)cbFromLanguage.SelectedValue), true));

            _textSource = new ListCollectionView(_dgSource);
            _textSource.Filter = FilterTexts;

            dgTranslate.ItemsSource = _textSource;

            if (_dgSource.Any())
            {
                cbToLanguage.IsEnabled = true;
            }

            // Clears the target so old translations are not shown against the new rows; any
            // SelectionChanged this raises stops at the null check in
            // cbToLanguage_SelectionChanged.
            cbToLanguage.SelectedItem = null;
        }

        private void cbToLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbToLanguage.SelectedItem == null)
                return;

            var textTranslated = SyncHelper.GetTextClonesFromDbText(_db.Text.Load(t => t.LanguageId == (string)cbToLanguage.SelectedValue), true);

            // Every row is reset first, so a row with no stored translation ends with a null value
            // and NotSaved status.
            foreach (var text in _dgSource)
            {
                text.Translation.TextValue = null;
                text.Translation.LanguageId = cbToLanguage.SelectedValue.ToString();
                text.SaveStatus = TextSaveStatus.NotSaved;

                // Scans the whole target list for each row; a row with DomainId "Menu" and TextId
                // "Save" takes the first target text with the same domain, id and language.
                var translation = textTranslated.Where(t => t.DomainId == text.DomainId && t.LanguageId == text.Translation.LanguageId && t.TextId == text.TextId);

                if (translation.Any())
                {
                    text.Translation.TextValue = translation.First().TextValue;
                }
            }

            // Regenerates the grid rows so the new Translation values appear.
            dgTranslate.Items.Refresh();
        }

        private void dgTranslate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Acts only when exactly one row loses selection, that is, when the user moves off a
            // row after editing it.
            if (e.RemovedItems.Count == 1)
            {
                var text = e.RemovedItems[0] as TextClone;

                var valid = TranslationHelper.IsTranslationValid(text);
                if (valid.IsValid)
                {
                    SaveText(text);
                    text.SaveStatus = TextSaveStatus.Saved;
                }
                else
                {
                    // Only the "Missing parameters" reason warns and marks the row Failed; an
                    // invalid row with any other reason keeps its status and is not saved.
                    if (valid.Reason == "Missing parameters")
                    {
                        MessageBox.Show("Please include all params. Ex: {0}");
                        text.SaveStatus = TextSaveStatus.Failed;
                    }
                }
            }

        }

        private void tbColor_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Typing runs through partial colour strings that do not parse; those are ignored,
                // and the last valid colour stays.
                rectangleColor.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString(((TextBox)sender).Text));
            }
            catch (Exception)
            {

            }
        }

        private void btnAskDaWeb_Click(object sender, RoutedEventArgs e)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += worker_DoWork;
            // A failed fetch or save is shown and the button is given back.
            worker.RunWorkerCompleted += (s, args) =>
                                         {
                                             if (args.Error == null)
                                                 return;
                                             ((Button) sender).Content = "Hämta översättning";
                                             ((Button) sender).IsEnabled = true;
                                             MessageBox.Show(args.Error.Message);
                                         };
            // The button goes to the worker as its argument so DoWork can disable it and set its
            // text again.
            worker.RunWorkerAsync(sender);
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            TextClone text = null;
            // The grid may only be read on the UI thread, so the selected row is fetched through
            // the Dispatcher.
            Dispatcher.Invoke(new Action(() =>
                                         text = dgTranslate.SelectedItem as TextClone));

            Dispatcher.Invoke(new Action(() =>
                                         {
                                             ((Button) e.Argument).Content = "Hämtar..";
                                             ((Button) e.Argument).IsEnabled = false;
                                         }));

            // Blocks the worker thread, not the UI, while the web call runs; it translates from
            // the row's language to its target language.
            var trans = WebTranslateHelper.GetTranslation(text.TextValue, new CultureInfo(text.LanguageId),
                                                          new CultureInfo(text.Translation.LanguageId));

            // Exceptions thrown inside Dispatcher.Invoke come back to this thread, so a failed
            // save also reaches args.Error.
            Dispatcher.Invoke(new Action(() =>
                                         {
                                             text.Translation.TextValue = trans;
                                             ((Button) e.Argument).Content = "Hämta översättning";
                                             ((Button) e.Argument).IsEnabled = true;
                                             SaveText(text);
                                             text.SaveStatus = TextSaveStatus.Saved;
                                         }));
        }

        private void SaveText(TextClone text)
        {
            TranslationHelper.SaveTranslation(_db, text, true);

            // Reloads every text to collect distinct language ids, so a language saved for the
            // first time becomes selectable as a source.
            var cultures = _db.Text.Load().Select(t => t.LanguageId).Distinct();
            var ci = new List<CultureInfo>();

            foreach (var culture in cultures)
            {
                ci.Add(new CultureInfo(culture));
            }

            cbFromLanguage.ItemsSource = ci;
        }

        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            // cultures
            var cultures = _db.Text.Load().Select(t => t.LanguageId).Distinct();
            var ci = new List<CultureInfo>();

            foreach (var culture in cultures)
            {
                ci.Add(new CultureInfo(culture));
            }

            cbFromLanguage.ItemsSource = ci;
            cbFromLanguage.DisplayMemberPath = "DisplayName";
            cbFromLanguage.SelectedValuePath = "Name";

            // Targets come from the supported list of the Microsoft translation service, minus sv,
            // en, zh-CHS and zh-CHT.
            cbToLanguage.ItemsSource = TranslationHelper.GetMsTranslateSupportedCountryList().ToList().FindAll(l => l.Name != "sv" && l.Name != "en" && l.Name != "zh-CHS" && l.Name != "zh-CHT");
            cbToLanguage.DisplayMemberPath = "DisplayName";
            cbToLanguage.SelectedValuePath = "Name";

            cbToLanguage.Items.Refresh();
        }

        private void tbTranslatedText_GotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            // The border and white background show only while the cell is being edited, so
            // otherwise it reads as plain text.
            textBox.BorderThickness = new Thickness(1);
            textBox.Background = new SolidColorBrush(Colors.White);
        }

        private void tbTranslatedText_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            textBox.BorderThickness = new Thickness(0);
            textBox.Background = new SolidColorBrush(Colors.Transparent);
        }

        private void control_GotFocus(object sender, RoutedEventArgs e)
        {
            // Marking the bubbling GotFocus handled keeps it from reaching handlers higher up that
            // do not listen for handled events.
            e.Handled = true;
        }

        private bool FilterTexts(object text)
        {
            var t = (TextClone) text;

            // An empty or null filter shows every row.
            if (String.IsNullOrEmpty(_filterText))
                return true;

            // Matching is case-insensitive on the text or its domain; "menu" matches DomainId
            // "MainMenu".
            if (t.TextValue.ToLower().Contains(_filterText.ToLower()))
                return true;

            if (t.DomainId.ToLower().Contains(_filterText.ToLower()))
                return true;

            return false;
        }

        private void tbSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            _filterText = tbSearch.Text;
            // Re-evaluates FilterTexts for every row; null until a source language has been picked.
            if (_textSource != null)
                _textSource.Refresh();
        }
    }
}
