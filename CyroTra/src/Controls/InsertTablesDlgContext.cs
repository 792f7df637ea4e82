/*
 * Data types for the insert-tables dialog. InsertTablesDlgContext carries the markdown and options
 * into the dialog and carries the selected indexes and options back out. The two view models are
 * the XAML binding targets that InsertTables fills from the context and copies back into it.
 * TableDataModel holds a raw grid of cells, row by column, for the preview helper.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace CyroTra.Controls
{
    public class InsertTablesDlgContext
    {
        /// <summary>
        /// Zero-based positions into Tables; the dialog clears and refills this list on each Apply.
        /// </summary>
        public List<int> SelectedTableIndexes { get; set; } = new List<int>();

        public List<string> Tables { get; set; }

        public bool IsApplyTableStyle { get; set; }
        public bool IsAlignTableCell { get; set; }
        public bool IsInsertAsMultiTable { get; set; }
        /// <summary>
        /// Read only when the dialog loads; Apply never writes it back.
        /// </summary>
        public bool ShowInsertAsMultiTableOpt { get; set; }
    }

    // 用于Xaml绑定的表格实例模型
    public class TableViewModel : MyNotifyPropertyChanged
    {
        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            // Raises the change notification on every assignment, even when the value is
            // unchanged.
            set
            {
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        public string DisplayName { get; set; }
        public string MarkdownText { get; set; }
    }

    // 用于Xaml的Main视图模型
    public class InsertTableMainViewModel : MyNotifyPropertyChanged
    {
        // 绑定数据
        public ObservableCollection<TableViewModel> Tables { get; set; } = new ObservableCollection<TableViewModel>();

        public ICommand ApplyCommand { get; set; }

        private bool _isAllSelected;
        /// <summary>
        /// Setting this pushes the value into every table, but only when the value actually
        /// changes. Toggling a single table does not change this flag, so it can read true while
        /// some tables are unchecked.
        /// </summary>
        public bool IsAllSelected
        {
            get => _isAllSelected;
            set
            {
                if (_isAllSelected != value)
                {
                    _isAllSelected = value;
                    OnPropertyChanged(nameof(IsAllSelected));

                    foreach (var table in Tables)
                        table.IsSelected = value;
                }
            }
        }

        private bool _isApplyTableStyle;
        public bool IsApplyTableStyle
        {
            get => _isApplyTableStyle;
            set
            {
                if (_isApplyTableStyle != value)
                {
                    _isApplyTableStyle = value;
                    OnPropertyChanged(nameof(IsApplyTableStyle));
                }
            }
        }

        private bool _isAlignTableCell;
        public bool IsAlignTableCell
        {
            get => _isAlignTableCell;
            set
            {
                if (_isAlignTableCell != value)
                {
                    _isAlignTableCell = value;
                    OnPropertyChanged(nameof(IsAlignTableCell));
                }
            }
        }

        private bool _IsInsertAsMultiTable;
        public bool IsInsertAsMultiTable
        {
            get => _IsInsertAsMultiTable;
            set
            {
                if (_IsInsertAsMultiTable != value)
                {
                    _IsInsertAsMultiTable = value;
                    OnPropertyChanged(nameof(IsInsertAsMultiTable));
                }
            }
        }

        /// <summary>
        /// Private auto-property that serves as the backing storage for ShowInsertAsMultiTableOpt.
        /// </summary>
        private bool _ShowInsertAsMultiTableOpt { get; set; }
        public bool ShowInsertAsMultiTableOpt
        {
            get => _ShowInsertAsMultiTableOpt;
            set
            {
                if (_ShowInsertAsMultiTableOpt != value)
                {
                    _ShowInsertAsMultiTableOpt = value;
                    OnPropertyChanged(nameof(ShowInsertAsMultiTableOpt));
                }
            }
        }

    }

    public class TableDataModel
    {
        /// <summary>
        /// The outer list holds the rows and each inner list holds one row's cells. Row 0 is read
        /// as the header and fixes the column count.
        /// </summary>
        public List<List<string>> TableData { get; set; }
    }
}
