/*
 * Declares a COM-visible interface with an undo entry point and a macro callback that takes a
 * numeric data type and its payload.
 */
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel;
using Microsoft.Win32;
using Serilog;
using Timer = System.Timers.Timer;

namespace GarroZa
{
    [ComVisible(true)]
    public interface IAddInUtilities
    {
        void CalnoMex_Undo();
        void CalnoMex_MacroCallback(int dataType, object data);
    }
}
