using System;

namespace GarroZa
{
    public partial class ExcelFunctions
    {
        /// <summary>
        /// Compares the saved snapshot with the active sheet's used range and rebuilds
        /// _currentChanges. It returns true only when the scan finishes; a missing snapshot, a
        /// missing range or an exception gives false.
        /// </summary>
        public bool UpdateActualChangeRecord()
        {
            bool result = false;
            try
            {
                // The list is cleared first, so any early return or failure leaves it empty rather
                // than stale.
                this._currentChanges.Clear();
                if (this._originalValues == null)
                {
                    return result;
                }
                dynamic usedRange = this._thisExcelApp?.ActiveWorkbook?.ActiveSheet?.UsedRange;
                if (usedRange == null)
                {
                    return result;
                }
                int rowIndex = 1;
                while (rowIndex <= usedRange.Rows.Count)
                {
                    int colIndex = 1;
                    while (colIndex <= usedRange.Columns.Count)
                    {
                        // Converts range-relative indexes to sheet coordinates: for a range
                        // starting at C5 (Row 5, Column 3), rowIndex 2 and colIndex 1 give row 6,
                        // column 3.
                        int row = (int)(usedRange.Row + rowIndex - 1);
                        int column = (int)(usedRange.Column + colIndex - 1);
                        object oldValue = null;
                        // Cells beyond the snapshot's dimensions, where the range has grown, have
                        // no old value and count as changed only if they now hold something.
                        bool inOriginal = rowIndex <= this._originalRows && colIndex <= this._originalCols;
                        if (inOriginal)
                        {
                            // A one-element snapshot is read at [0,0]; larger ones use the same
                            // 1-based indexes as the used range.
                            if (this._originalValues.Length == 1)
                                oldValue = this._originalValues[0,0];
                            else
                                oldValue = this._originalValues[rowIndex, colIndex];
                            // DBNull is turned into null so an empty old cell and an empty new
                            // cell compare equal.
                            if (oldValue is System.DBNull)
                                oldValue = null;
                        }
                        object newValue = usedRange.Cells[rowIndex, colIndex].Value2;
                        if (newValue is System.DBNull)
                            newValue = null;
                        bool changed = false;
                        if (inOriginal)
                            changed = !object.Equals(oldValue, newValue);
                        else
                            changed = newValue != null;
                        if (changed)
                            this._currentChanges.Add(new CellChange()
                            {
                                Row = row,
                                Column = column,
                                OldValue = oldValue,
                                NewValue = newValue
                            });
                        ++colIndex;
                    }
                    ++rowIndex;
                }
                Console.WriteLine(string.Format("UpdateActualChangeRecord, changes count:{0}", this._currentChanges.Count));
                return true;
            }
            catch (Exception)
            {
                Console.WriteLine("UpdateActualChangeRecord failed.");
            }
            finally
            {
                // The snapshot is dropped on every exit, so each one is compared once; later calls
                // return false until a new snapshot is stored.
                this._originalValues = null;
            }
            return result;
        }
    }
}
