/*
 * A WPF editor for custom overrides of stored texts in one chosen language. Picking a language
 * loads its rows into a filtered grid, hiding originals that already have a custom row. Leaving an
 * edited row validates it and saves it as a custom row when it differs from the original, and the
 * reset button deletes the custom row and restores the original text. Every handler queries
 * through the one data context opened in the constructor.
 */
namespace LanguageClient.Controls
{
    using LanguageClient.Classes;
    using PRITANEX.Shared.Orm;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using LanvoTo.Entities;

    public partial class UserControlAddCustom : UserControl
    {
        LanvoToDataContext _db;
        private ListCollectionView _textSource;
        private string _filterText;

        public UserControlAddCustom()
        {
            InitializeComponent();
            _db = new LanvoToDataContext(new MsSqlDatabase(), Global.Instance.MasterConfiguration.DatabaseConnectionString);
            UpdateLanguageBox();
            // An unparsable color string leaves the preview rectangle unchanged instead of failing
            // construction.
            try
            {
                rectangleColor.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString(tbColor.Text));
            }
            catch (Exception)
            {

            }
        }

        private void cbFromLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Loads every row for the selected language, originals and custom ones alike.
            var entities = _db.Text.Load(t => t.LanguageId == cbFromLanguage.SelectedValue);
            var texts = SyncHelper.GetTextClonesFromDbText(entities, false).ToList();

            // Custom rows of all languages are loaded, but the removal matches only clones of the
            // selected language, so each key keeps its custom version in place of the original.
            // Example: with an original and a custom row for one domain and text id, only the
            // custom clone stays.
            var customTexts = _db.Text.Load(t => t.IsCustoom == "1");
            foreach (var customText in customTexts)
            {
                texts.RemoveAll(t => t.DomainId == customText.DomainId &&
                    t.LanguageId == customText.LanguageId &&
                    !t.IsCustom &&
                    t.TextId == customText.TextId);
            }
            _textSource = new ListCollectionView(texts);
            _textSource.Filter = FilterTexts;
            dgTranslate.ItemsSource = _textSource;
        }

        /// <summary>
        /// Saving happens when the selection moves off a row, so edits to the last selected row are
        /// kept only once another row is chosen.
        /// </summary>
        private void dgTranslate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // RemovedItems holds the row just left; first selections and changes that remove
            // several rows are skipped.
            if (e.RemovedItems.Count == 1)
            {
                TextClone textClone = e.RemovedItems[0] as TextClone;
                var validation = TranslationHelper.IsTextValid(_db, textClone);
                // Only a valid edit that differs from the original is saved; failures other than
                // missing parameters, such as empty text, pass silently.
                if (validation.IsValid)
                {
                    if (TranslationHelper.IsChangedFromOriginal(_db, textClone))
                    {
                        TranslationHelper.SaveCustom(_db, textClone, true);
                        textClone.IsCustom = true;
                        // SaveStatus is 1 for a saved override, -1 for a rejected edit and 0 after
                        // a reset.
                        textClone.SaveStatus = 1;
                    }
                }
                else if (validation.Reason == "Missing parameters")
                {
                    MessageBox.Show("Please include all params. Ex: {0}");
                    textClone.SaveStatus = -1;
                }
            }
        }

        private void tbColor_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                rectangleColor.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString(((TextBox)sender).Text));
            }
            catch (Exception)
            {

            }
        }

        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            UpdateLanguageBox();
        }

        /// <summary>
        /// Offers every language present in the stored rows; the combo shows each culture's display
        /// name and yields its Name, which the selection handler compares with LanguageId.
        /// </summary>
        private void UpdateLanguageBox()
        {
            List<CultureInfo> cultureInfos = new List<CultureInfo>();
            foreach (var lang in _db.Text.Load().Select(t => t.LanguageId).Distinct())
            {
                cultureInfos.Add(new CultureInfo(lang));
            }
            cbFromLanguage.ItemsSource = cultureInfos;
            cbFromLanguage.DisplayMemberPath = "DisplayName";
            cbFromLanguage.SelectedValuePath = "Name";
            cbFromLanguage.Items.Refresh();
        }

        /// <summary>
        /// Deletes the custom row for the selected key, reloads the original row and copies its
        /// text and flag onto the clone, so the grid shows the original again.
        /// </summary>
        private void btnResetCustom_Click(object sender, RoutedEventArgs e)
        {
            var textClone = dgTranslate.SelectedItem as TextClone;
            if (textClone == null)
                return;
            _db.Text.Delete(t => t.IsCustoom == "1" &
                    t.LanguageId == textClone.LanguageId &
                    t.TextId == textClone.TextId &
                    t.DomainId == textClone.DomainId);
            var original = _db.Text.Load(t => t.IsCustoom == "0" &
                    t.LanguageId == textClone.LanguageId &
                    t.TextId == textClone.TextId &
                    t.DomainId == textClone.DomainId).First();
            textClone.TextValue = original.TextValue;
            textClone.IsCustom = original.IsCustoom;
            textClone.SaveStatus = 0;
        }

        /// <summary>
        /// The text box gets a border and white background while edited and looks like plain text
        /// again when focus leaves.
        /// </summary>
        private void tbText_GotFocus(object sender, RoutedEventArgs e)
        {
            var tbBox = sender as TextBox;
            tbBox.BorderThickness = new Thickness(1);
            tbBox.Background = new SolidColorBrush(Colors.White);
        }

        private void tbText_LostFocus(object sender, RoutedEventArgs e)
        {
            var tbBox = sender as TextBox;
            tbBox.BorderThickness = new Thickness(0);
            tbBox.Background = new SolidColorBrush(Colors.Transparent);
        }

        /// <summary>
        /// Marking the event handled stops it routing further up, so UserControl_GotFocus does not
        /// rebuild the language list for it.
        /// </summary>
        private void control_GotFocus(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Case-insensitive substring match on the text or the domain id; an empty or null filter
        /// shows every row. Example: filter "Save" matches the text "save file".
        /// </summary>
        private bool FilterTexts(object text)
        {
            var entity = (TextClone)text;
            if (string.IsNullOrEmpty(_filterText))
                return true;
            if (entity.TextValue.ToLower().Contains(_filterText.ToLower()))
                return true;
            else if (entity.DomainId.ToLower().Contains(_filterText.ToLower()))
                return true;
            else
                return false;
        }

        private void tbSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            _filterText = tbSearch.Text;
            if (_textSource != null)
                _textSource.Refresh();
        }


}
}
