/*
 * Exposes two COM-visible entry points that forward undo and macro-callback requests to the
 * add-in's MyExcelFuncs object; the callback call is skipped when that object is null.
 */
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;

namespace GarroZa
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class AddInUtilities : IAddInUtilities
    {
        public void CalnoMex_Undo()
        {
            Globals.ThisAddIn.MyExcelFuncs.ApplicationUndo();
        }

        public void CalnoMex_MacroCallback(int dataType, object data)
        {
            Globals.ThisAddIn.MyExcelFuncs?.HYOfficeAI_ExecuteMacroCallback(dataType, data);
        }
    }  
}
