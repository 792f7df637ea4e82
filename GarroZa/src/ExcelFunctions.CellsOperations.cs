/*
 * Applies an arithmetic operation or a result-to-value conversion to each cell of a source range
 * in the running Excel application. Both methods get the range from
 * _RangeHelper.GetValidSourceRange and call SaveLastRangeData before writing any cell. Cells are
 * visited row by row with 1-based indexes. Their finally blocks call UpdateActualChangeRecord and
 * then RegisterAppUndoEvent on every path, including early returns and exceptions. Exceptions are
 * logged and reported as a false result.
 */
using Microsoft.Office.Interop.Excel;
using Serilog;
using System;
using Excel = Microsoft.Office.Interop.Excel;

namespace GarroZa {
    public partial class ExcelFunctions {

        /// <summary>
        /// Returns true only after every cell has been visited; returns false if there is no range,
        /// if the prompt is cancelled or its input is not a number, or if an exception is thrown.
        /// An operationValue of 0.0 means the user is asked for the operand.
        /// </summary>
        public bool CellsOperation(EnumCellsOperationType operation, double operationValue, string srcRangeAddress = null) {
            bool success = false;

            try {
                Excel.Range dataRange = _RangeHelper.GetValidSourceRange(_thisExcelApp, srcRangeAddress);

                if (dataRange == null) {
                    _AppLogger.Error("Rounding source range is null.");
                    return success;
                }

                if (dataRange == null || dataRange.Cells.Count <= 0) {
                    System.Windows.Forms.MessageBox.Show(Properties.Resources.NoCellsSelected);
                    return success;
                }

                // Because zero triggers the prompt, a caller cannot pass 0 as the operand
                // directly.
                if (operationValue == 0.0) {
                    string prompt = "";
                    switch (operation) {
                        case EnumCellsOperationType.Add:
                            prompt = Properties.Resources.OperationAdd;
                            break;

                        case EnumCellsOperationType.Subtract:
                            prompt = Properties.Resources.OperationSubtract;
                            break;

                        case EnumCellsOperationType.Multiply:
                            prompt = Properties.Resources.OperationMultiply;
                            break;

                        case EnumCellsOperationType.Divide:
                            prompt = Properties.Resources.OperationDivide;
                            break;
                    }

                    // Type 1 limits Excel's input box to numbers; on cancel Excel returns the
                    // boolean false, which the next check catches.
                    var input = _thisExcelApp.InputBox(prompt, Properties.Resources.CellsOperationInputPrompt, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, 1);

                    if (input is bool) {
                        return success;
                    }
                    else {
                        // The operand typed by the user replaces the zero operationValue.
                        if (!double.TryParse(input.ToString(), out operationValue)) {
                            return success;
                        }
                    }
                }

                // The range snapshot is taken after all early returns and before the first cell
                // write.
                SaveLastRangeData();

                int rowCount = dataRange.Rows.Count;
                int columnCount = dataRange.Columns.Count;

                for (int i = 1; i <= rowCount; i++) {
                    for (int j = 1; j <= columnCount; j++) {
                        // For example, a cell holding 12.5 becomes 25 with Multiply and an operand
                        // of 2; text that does not parse as a double is left unchanged.
                        var cellValue = dataRange.Cells[i, j].Value;
                        double sourceValue = 0.0;

                        // 数値可否チェックして無理ならスキップ
                        if (string.IsNullOrEmpty(cellValue?.ToString()) || !double.TryParse(cellValue.ToString(), out sourceValue)) {
                            continue;
                        }

                        // Cells holding zero stay unchanged; adding 5 to a 0 cell leaves it 0.
                        if (sourceValue == 0.0) continue;

                        switch (operation) {
                            case EnumCellsOperationType.Add:
                                dataRange.Cells[i, j].Value = sourceValue + operationValue;
                                break;

                            case EnumCellsOperationType.Subtract:
                                dataRange.Cells[i, j].Value = sourceValue - operationValue;
                                break;

                            case EnumCellsOperationType.Multiply:
                                dataRange.Cells[i, j].Value = sourceValue * operationValue;
                                break;

                            case EnumCellsOperationType.Divide:
                                dataRange.Cells[i, j].Value = sourceValue / operationValue;
                                break;
                        }
                    }
                }

                success = true;
            } catch (Exception ex) {
                _AppLogger.Error(ex, "cells operation failed.");
            } finally {
                // This also runs after the early returns above, including those that happen before
                // SaveLastRangeData is called.
                UpdateActualChangeRecord();
                RegisterAppUndoEvent();
            }
            return success;
        }

        /// <summary>
        /// Replaces each non-empty cell with its current value, which drops any formula, and
        /// applies a number format: "@" for Text, "0.00" for Decimal, and the cleared format for
        /// any other value.
        /// </summary>
        public bool FormulaResultConvertFormat(EnumFormulaResultFormat formatType, string srcRangeAddress = null) {
            bool success = false;

            try {
                Excel.Range dataRange = _RangeHelper.GetValidSourceRange(_thisExcelApp, srcRangeAddress);

                if (dataRange == null) {
                    return success;
                }

                SaveLastRangeData();

                int rowCount = dataRange.Rows.Count;
                int columnCount = dataRange.Columns.Count;

                for (int i = 1; i <= rowCount; i++) {
                    for (int j = 1; j <= columnCount; j++) {
                        var sourceCell = (dataRange.Cells[i, j] as Excel.Range);
                        // The displayed result is read before the format and formula are cleared,
                        // so the computed value survives.
                        var value = sourceCell?.Value;

                        if (string.IsNullOrEmpty(value?.ToString())) {
                            continue;
                        }

                        var format = "";
                        switch (formatType) {
                            case EnumFormulaResultFormat.Text:
                                format = "@";
                                break;
                            case EnumFormulaResultFormat.Decimal:
                                format = "0.00";
                                break;
                            default:
                                format = "";
                                break;
                        }

                        // クリア
                        sourceCell.NumberFormat = "";

                        if (!string.IsNullOrEmpty(format)) {
                            // Setting "@" before the value is written back makes Excel store that
                            // value as text.
                            sourceCell.NumberFormat = format;
                        }

                        // FormulaクリアしてからValueで上書き
                        sourceCell.FormulaR1C1 = "";
                        // For example, a cell with formula =A1*2 showing 4 becomes the constant 4,
                        // displayed as 4.00 under Decimal.
                        sourceCell.Value = value;
                    }
                }

                // Reached only after every cell has been visited without an exception.
                success = true;
            } catch (Exception ex) {
                _AppLogger.Error(ex, "cells operation failed.");
            } finally {
                UpdateActualChangeRecord();
                RegisterAppUndoEvent();
            }
            return success;
        }
    }
}
