/*
 * Edits the list of border type names held in a Settings object. All editing happens on a copy of
 * the list that is bound to lstItems. Add, remove, reorder and import change only that copy,
 * although import also replaces the Settings list in memory. Save copies the list back, writes it
 * through SettingsProvider and asks an owning frmVertexData to refresh. Export writes the current
 * copy to a JSON file the user chooses.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using UTMPlusArrow.Configuration;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.IO;
using System.Text;
using System.Linq;

namespace UTMPlusArrow
{
    // window for managing border type items
    public partial class frmVertexItems : Window
    {
        private Settings _settings;
        /// <summary>
        /// This is the working copy shown in the list box. Closing the window without Save leaves
        /// the Settings list unchanged, unless an import has already replaced it.
        /// </summary>
        private ObservableCollection<string> _borderTypes;

        public frmVertexItems(Settings settings)
        {
            InitializeComponent();
            _settings = settings;
            _borderTypes = new ObservableCollection<string>(_settings.BorderTypes);
            lstItems.ItemsSource = _borderTypes;
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // Surrounding spaces are removed, so "  A " is added as "A".
            string newItem = txtNewItem.Text?.Trim();
            // Empty input and exact, case-sensitive duplicates are ignored, and the text box keeps
            // its content.
            if (!string.IsNullOrEmpty(newItem) && !_borderTypes.Contains(newItem))
            {
                _borderTypes.Add(newItem);
                txtNewItem.Clear();
            }
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens if no item is selected.
            if (lstItems.SelectedItem is string selectedItem)
            {
                _borderTypes.Remove(selectedItem);
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Assigning a new collection keeps Settings from sharing the list that the window
            // keeps editing.
            _settings.BorderTypes = new ObservableCollection<string>(_borderTypes);
            SettingsProvider.Save(_settings);

            // Notify the main data window
            if (Owner is frmVertexData parent)
                parent.RefreshBorderTypesFromSettings();

            this.Close();
        }

        private void BtnUp_Click(object sender, RoutedEventArgs e)
        {
            // Index 0 (already at the top) and -1 (no selection) leave the list unchanged.
            int index = lstItems.SelectedIndex;
            if (index > 0)
            {
                var item = lstItems.SelectedItem;
                // ItemsSource is _borderTypes, so the move edits the working copy directly. For
                // example, [A,B,C] with C selected becomes [A,C,B], with index 1 selected.
                if (lstItems.ItemsSource is IList<string> list)
                {
                    list.RemoveAt(index);
                    list.Insert(index - 1, item.ToString());
                    // Resetting ItemsSource rebinds the list box before the moved item is selected
                    // again.
                    lstItems.ItemsSource = null;
                    lstItems.ItemsSource = list;
                    lstItems.SelectedIndex = index - 1;
                }
            }
        }

        private void BtnDown_Click(object sender, RoutedEventArgs e)
        {
            int index = lstItems.SelectedIndex;
            // The last item, or no selection, leaves the list unchanged.
            if (lstItems.ItemsSource is IList<string> list && index >= 0 && index < list.Count - 1)
            {
                var item = lstItems.SelectedItem;
                list.RemoveAt(index);
                list.Insert(index + 1, item.ToString());
                lstItems.ItemsSource = null;
                lstItems.ItemsSource = list;
                lstItems.SelectedIndex = index + 1;
            }
        }

        private void BtnImport_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog
            {
                Filter = "JSON Files (*.json)|*.json",
                Title = "بارگذاری لیست از فایل JSON"
            };

            if (dlg.ShowDialog() == true)
            {
                try
                {
                    string json = File.ReadAllText(dlg.FileName);
                    // The file must hold a JSON array of strings. Any other shape throws and is
                    // reported by the catch below.
                    var items = JsonConvert.DeserializeObject<List<string>>(json);

                    // A null result reports an error and leaves the current list intact.
                    if (items == null)
                    {
                        MessageBox.Show("فایل انتخاب‌شده شامل لیست معتبری نیست.", "خطا", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // Import replaces the list instead of merging it. Duplicates in the file are
                    // kept, because the check in Add_Click is not applied here.
                    _borderTypes.Clear();
                    foreach (var item in items)
                        _borderTypes.Add(item);

                    // This updates Settings in memory only. The file is written only by
                    // Save_Click.
                    _settings.BorderTypes = new ObservableCollection<string>(_borderTypes);
                }
                catch (Exception ex)
                {
                    // A read or parse failure happens before Clear, so the list stays as it was.
                    MessageBox.Show("خطا در بارگذاری فایل:\n" + ex.Message, "خطا", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void BtnExport_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new SaveFileDialog
            {
                Filter = "JSON Files (*.json)|*.json",
                Title = "خروجی لیست به فایل JSON",
                FileName = "GTM.json"
            };

            if (dlg.ShowDialog() == true)
            {
                try
                {
                    // A plain List serializes as a bare JSON array, which is the shape the import
                    // code reads.
                    List<string> items = _borderTypes.ToList();
                    string json = JsonConvert.SerializeObject(items, Formatting.Indented);
                    File.WriteAllText(dlg.FileName, json, Encoding.UTF8);
                    MessageBox.Show("لیست با موفقیت در فایل ذخیره شد.", "خروجی موفق", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("خطا در ذخیره‌سازی فایل:\n" + ex.Message, "خطا", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
    }
}
