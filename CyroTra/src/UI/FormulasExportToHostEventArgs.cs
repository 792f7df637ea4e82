/*
 * Event data that hands a FormulasVBACodesContext to whoever handles the export to the host.
 */
using System;

namespace CyroTra.UI
{
    public class FormulasExportToHostEventArgs : EventArgs
    {
        public FormulasVBACodesContext FormulasVBAContext { get; set; }
    }
}
