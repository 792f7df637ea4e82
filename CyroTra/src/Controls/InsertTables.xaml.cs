/*
 * Shows a dialog body that lists tables as checkable items, each previewed from a markdown string
 * in an InsertTablesDlgContext. Window_Loaded turns each string into a selected TableViewModel and
 * copies the context's options into the view model. The Apply command writes the chosen indexes
 * and options back into that same context object, closes the hosting window and raises
 * OnApplyComplated with the context. GenTableShortMarkdownList is a separate static helper that
 * builds short markdown previews from raw cell grids.
 */
using CyroTra.Properties;
using Serilog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using CyroTra.ChatUI;

namespace CyroTra.Controls
{
    /// <summary>
    /// InsertTables.xaml 的交互逻辑
    /// </summary>
    public partial class InsertTables : UserControl
    {
        public InsertTablesDlgContext _Dlgctx { get; set; }
        public event EventHandler<InsertTablesDlgContext> OnApplyComplated;

        private readonly AppBaseCtx _AppCtx;
        private ILogger _AppLogger;

        private Window _HWin { get; set; }

        private InsertTableMainViewModel _MainVM = new InsertTableMainViewModel();

        public InsertTables(AppBaseCtx appCtx, InsertTablesDlgContext dlgCtx)
        {
            _AppCtx = appCtx;
            _AppLogger = appCtx.AppLogger;
            _Dlgctx = dlgCtx;
            InitializeComponent();

            // Sets the culture of the whole current thread, not just this control, so later
            // resource lookups and formatting on this thread also use the application language.
            var language = _AppCtx.AppLanguage;
            WPFCommon.ReloadLang(this, language);
            Thread.CurrentThread.CurrentCulture = new CultureInfo(language);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);

            _MainVM.ApplyCommand = new RelayCommand(OnApplyExecuted, OnApplyCanExecute);
        }

        /// <summary>
        /// Captures the hosting window and sets the DataContext, so Apply depends on it having run.
        /// Tables are numbered from 1 in their display names: for example, the third markdown
        /// string gets TableDisplayName formatted with 3.
        /// </summary>
        public void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _HWin = WPFCommon.GetParentWindow(this);

            int tableIndex = 0;
            foreach (var tableMarkdown in _Dlgctx.Tables)
            {
                ++tableIndex;
                var table = new TableViewModel()
                {
                    DisplayName = string.Format(Properties.Resources.TableDisplayName, tableIndex),
                    MarkdownText = tableMarkdown,
                    IsSelected = true,
                };
                _MainVM.Tables.Add(table);
            }

            _MainVM.IsAlignTableCell = _Dlgctx.IsAlignTableCell;
            _MainVM.IsApplyTableStyle = _Dlgctx.IsApplyTableStyle;
            _MainVM.IsInsertAsMultiTable = _Dlgctx.IsInsertAsMultiTable;
            _MainVM.ShowInsertAsMultiTableOpt = _Dlgctx.ShowInsertAsMultiTableOpt;
            // Set after the tables are added because the setter acts only on a change from its
            // initial false, and that change also checks every table.
            _MainVM.IsAllSelected = true;

            this.DataContext = _MainVM;
        }

        /// <summary>
        /// Indexes are positions in _MainVM.Tables, which were added in the order of
        /// _Dlgctx.Tables, so each index points back at the matching markdown string.
        /// </summary>
        private void OnApplyExecuted()
        {
            _Dlgctx.SelectedTableIndexes.Clear();

            foreach (var table in _MainVM.Tables)
            {
                if (table.IsSelected)
                {
                    _Dlgctx.SelectedTableIndexes.Add(_MainVM.Tables.IndexOf(table));
                }
            }

            // With nothing selected, the user is told, the window stays open, and the context
            // keeps the emptied index list along with its previous options.
            if (_Dlgctx.SelectedTableIndexes.Count == 0)
            {
                MessageBox.Show(Properties.Resources.InsertTablesNoSelected, Properties.Resources.AppTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            _Dlgctx.IsApplyTableStyle = _MainVM.IsApplyTableStyle;
            _Dlgctx.IsAlignTableCell = _MainVM.IsAlignTableCell;
            _Dlgctx.IsInsertAsMultiTable = _MainVM.IsInsertAsMultiTable;


            // The window closes before subscribers run, so handlers are called after the dialog is
            // gone.
            _HWin?.Close();

            OnApplyComplated?.Invoke(this, _Dlgctx);
        }

        private bool OnApplyCanExecute()
        {
            return _MainVM.Tables.Any(t => t.IsSelected);
        }


        /// <summary>
        /// Turns each table into a markdown header row, a separator and up to maxRowCount - 1 data
        /// rows, all cut to the header's first maxColCount columns. With the defaults, a 7-column,
        /// 10-row table yields 5 columns, the header and 2 data rows, and a 14-character data cell
        /// becomes its first 10 characters plus "...". Null or empty tables are skipped, so the
        /// result can be shorter than the input and its indexes need not line up with it. A table
        /// that throws yields an HTML comment in its place.
        /// </summary>
        public static List<string> GenTableShortMarkdownList(List<TableDataModel> tableList, int maxColCount = 5, int maxCellTextLength = 10, int maxRowCount = 3)
        {
            var result = new List<string>();

            foreach (var table in tableList)
            {
                try
                {
                    var tableData = table.TableData;
                    if (tableData == null || tableData.Count == 0)
                        continue;

                    int rowCount = Math.Min(tableData.Count, maxRowCount);
                    int colCount = Math.Min(tableData[0].Count, maxColCount);

                    // 生成表头
                    var headerRow = tableData[0];
                    // Header cells are trimmed but never truncated, unlike data cells.
                    string header = $"| {string.Join(" | ", headerRow.Take(colCount).Select(cell => cell.Trim()))} |";
                    string separator = GenerateSeparator(colCount);

                    var sb = new StringBuilder();
                    sb.AppendLine(header);
                    sb.AppendLine(separator);

                    // 处理数据行
                    var dataRows = rowCount > 1
                        ? tableData.Skip(1).Take(rowCount - 1).ToList()
                        : new List<List<string>>();

                    foreach (var row in dataRows)
                    {
                        // A data row shorter than the header emits fewer cells, so its line has
                        // fewer pipes than the separator.
                        var cells = row.Take(colCount).ToList();

                        foreach (var cell in cells)
                        {
                            if (string.IsNullOrEmpty(cell))
                            {
                                sb.Append("| ");
                            }
                            else if (cell.Length > maxCellTextLength)
                            {
                                string truncated = cell.Substring(0, maxCellTextLength) + "...";
                                sb.Append($"| {truncated} ");
                            }
                            else
                            {
                                sb.Append($"| {cell} ");
                            }
                        }

                        sb.AppendLine("|");
                    }

                    result.Add(sb.ToString());
                }
                catch (Exception ex)
                {
                    // 记录日志或处理异常
                    Console.WriteLine($"Table processing error: {ex.Message}");
                    result.Add($"<!-- Error processing table: {ex.Message} -->");
                }
            }

            return result;
        }

        private static string GenerateSeparator(int colCount)
        {
            // Each column gets its own three-dash segment. For 5 columns that is
            // "|---|---|---|---|---|".
            string seg = string.Join("|", Enumerable.Repeat("---", colCount));
            return $"|{seg}|";
        }

        /// <summary>
        /// Marks the wheel event as not handled, so it keeps routing to other elements.
        /// </summary>
        private void MarkdownScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = false;
        }

    }
}
