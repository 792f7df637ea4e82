// Part of the host examples (ExcelHost, and WordHost, which links this file): the clicks on the
// ribbon that the user would make in Excel or Word.
using System;
using System.Collections.Generic;
using Microsoft.Office.Tools.Ribbon;

static class RibbonClicks
{
    /// <summary>
    /// Clicks the named controls in turn; false when a name is not on the ribbon. An exception in
    /// a handler is printed and the host goes on, as the Office host does, and while windows the
    /// add-in opened modelessly are open the host keeps running.
    /// </summary>
    public static bool Run(RibbonBase ribbon, IEnumerable<string> names)
    {
        foreach (string name in names)
        {
            RibbonControl control = ribbon.FindControl(name);
            if (control == null)
            {
                Console.Error.WriteLine("no ribbon control named " + name);
                return false;
            }
            Console.WriteLine("click " + name);
            try
            {
                control.PerformClick();
            }
            catch (Exception ex)
            {
                Console.WriteLine("error in " + name + ": " + ex);
            }
            while (System.Windows.Forms.Application.OpenForms.Count > 0)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }
        return true;
    }
}
