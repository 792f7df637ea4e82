// Stands in for the VSTO runtime's per-host factories (Microsoft.Office.Tools.Excel and
// Microsoft.Office.Tools.Word: ApplicationFactory, what an add-in's Globals.Factory is) and for
// the runtime namespace the generated add-in code names
// (Microsoft.VisualStudio.Tools.Applications.Runtime).
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Tools.Excel
{
    public class ApplicationFactory
    {
        private readonly RibbonFactory _ribbonFactory = new RibbonFactory();

        public RibbonFactory GetRibbonFactory() => _ribbonFactory;
    }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    /// <summary>Marks the class the runtime starts (the add-in's generated ThisAddIn).</summary>
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : System.Attribute
    {
        public StartupObjectAttribute(int number)
        {
            Number = number;
        }

        public int Number { get; }
    }
}

namespace Microsoft.Office.Tools.Word
{
    public class ApplicationFactory
    {
        private readonly RibbonFactory _ribbonFactory = new RibbonFactory();

        public RibbonFactory GetRibbonFactory() => _ribbonFactory;
    }
}
