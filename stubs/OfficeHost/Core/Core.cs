// Stands in for Microsoft.Office.Core (the Office shared type library, office.dll): the ribbon
// and task pane enums, IRibbonControl, the tri-state enum and the command bars of the VBA editor.
// Only the members the add-ins (GarroZa, PellaRia, CyroTra) call.
using System.Collections;

namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0,
        msoCTrue = 1,
        msoTriStateToggle = -3,
        msoTriStateMixed = -2
    }

    public enum RibbonControlSize
    {
        RibbonControlSizeRegular = 0,
        RibbonControlSizeLarge = 1
    }

    public enum MsoCTPDockPosition
    {
        msoCTPDockPositionLeft = 0,
        msoCTPDockPositionTop = 1,
        msoCTPDockPositionRight = 2,
        msoCTPDockPositionBottom = 3,
        msoCTPDockPositionFloating = 4
    }

    /// <summary>A ribbon control as ribbon XML callbacks see it.</summary>
    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
        string Tag { get; }
    }

    /// <summary>A command bar control; Execute runs it as a click in the host's UI would.</summary>
    public interface CommandBarControl
    {
        void Execute();
    }

    public interface _CommandBars : IEnumerable
    {
        /// <summary>Returns null when no control matches.</summary>
        CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null);
    }

    /// <summary>
    /// The command bars of the stand-in's VBA editor. The stand-in runs no VBA, so its editor has
    /// no command bar controls: FindControl finds none.
    /// </summary>
    public class CommandBars : _CommandBars
    {
        public CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null)
        {
            return null;
        }

        public IEnumerator GetEnumerator() => new object[0].GetEnumerator();
    }
}
