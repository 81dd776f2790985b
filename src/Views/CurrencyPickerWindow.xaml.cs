/*
 * Lets the user choose one currency from a given list, filtered by a search box. The Loaded
 * handler runs the first Refresh, and each later text change runs it again: the list is rebuilt
 * and the currency whose Id matches the one passed in is selected again. Selected follows the list
 * selection, but Pick returns it only when a double-click or the select button closes the dialog
 * with a true result; cancelling or closing the window returns null.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DaltaRen.Desktop.Core;
using DaltaRen.Desktop.Services;

namespace DaltaRen.Desktop.Views
{
    public partial class CurrencyPickerWindow : DaltaRenWindow
    {
        private readonly IReadOnlyList<CurrencyOption> _options;
        /// <summary>
        /// Id to preselect; when it is null, no Refresh call preselects anything.
        /// </summary>
        private readonly string _initialId;

        public CurrencyOption Selected { get; private set; }

        public CurrencyPickerWindow(IReadOnlyList<CurrencyOption> options, string selectedId)
        {
            _options = options;
            _initialId = selectedId;
            InitializeComponent();
            Loaded += (_, _) =>
            {
                Refresh();
                SearchBox.Focus();
            };
        }

        protected override void ApplyTexts()
        {
            Title = T("selectedCurrency");
            TitleText.Text = T("selectedCurrency");
            CancelButton.Content = T("cancel");
            SelectButton.Content = T("change");
            EmptyText.Text = T("noCurrency");
            SearchLabel.Text = T("searchCurrencies");
        }

        /// <summary>
        /// Each call selects the initial Id again when it is among the matches, so typing resets
        /// the selection to it and scrolls it into view, even if the user had picked another entry;
        /// if the search hides it, nothing is reselected.
        /// </summary>
        private void Refresh()
        {
            var matches = CurrencyCatalog.Filter(_options, SearchBox.Text);
            List.ItemsSource = matches;
            EmptyText.Visibility = matches.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            if (_initialId != null)
                foreach (CurrencyOption match in matches)
                    if (match.Id == _initialId)
                    {
                        List.SelectedItem = match;
                        List.ScrollIntoView(match);
                        break;
                    }
        }

        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // TextChanged can arrive before the window has loaded; filtering waits, and the Loaded
            // handler performs the first Refresh.
            if (IsLoaded) Refresh();
        }

        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (List.SelectedItem is CurrencyOption option) Selected = option;
        }

        private void List_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (List.SelectedItem is CurrencyOption option)
            {
                Selected = option;
                DialogResult = true;
                Close();
            }
        }

        private void Select_Click(object sender, RoutedEventArgs e)
        {
            if (List.SelectedItem is not CurrencyOption option) return;
            Selected = option;
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e) => Close();

        public static CurrencyOption Pick(Window owner, IReadOnlyList<CurrencyOption> options, string selectedId)
        {
            var window = new CurrencyPickerWindow(options, selectedId) { Owner = owner };
            return window.ShowDialog() == true ? window.Selected : null;
        }
    }
}
