// Stands in for the VSTO runtime's add-in base (Microsoft.Office.Tools: AddInBase and the custom
// task panes). The host creates the add-in's ThisAddIn, which derives from AddInBase, and starts
// it through the members marked "host's part".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Tools
{
    public abstract class AddInBase
    {
        public CustomTaskPaneCollection CustomTaskPanes { get; } = new CustomTaskPaneCollection();

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        /// <summary>The add-in's ribbons; called by the host before Startup.</summary>
        protected virtual IRibbonExtension[] CreateRibbonObjects() => new IRibbonExtension[0];

        /// <summary>The object the add-in exposes to VBA and other COM clients.</summary>
        protected virtual object RequestComAddInAutomationService() => null;

        /// <summary>Host's part: the ribbons made by CreateRibbonObjects.</summary>
        public IRibbonExtension[] Ribbons { get; private set; } = new IRibbonExtension[0];

        /// <summary>Host's part: the object from RequestComAddInAutomationService.</summary>
        public object AutomationObject { get; private set; }

        /// <summary>
        /// Host's part: loads the add-in as the host does. Asks for its automation object and its
        /// ribbons, raises Startup, then raises each ribbon's Load.
        /// </summary>
        public void RunStartup()
        {
            AutomationObject = RequestComAddInAutomationService();
            Ribbons = CreateRibbonObjects() ?? new IRibbonExtension[0];
            Startup?.Invoke(this, EventArgs.Empty);
            foreach (IRibbonExtension ribbon in Ribbons)
            {
                (ribbon as RibbonBase)?.RaiseLoad();
            }
        }

        /// <summary>Host's part: unloads the add-in.</summary>
        public void RunShutdown()
        {
            Shutdown?.Invoke(this, EventArgs.Empty);
        }
    }

    public class CustomTaskPaneCollection : IEnumerable<CustomTaskPane>
    {
        private readonly List<CustomTaskPane> _panes = new List<CustomTaskPane>();

        public int Count => _panes.Count;

        public CustomTaskPane this[int index] => _panes[index];

        public CustomTaskPane Add(UserControl control, string title)
        {
            return Add(control, title, null);
        }

        /// <summary>A pane for one document window of the host.</summary>
        public CustomTaskPane Add(UserControl control, string title, object window)
        {
            var pane = new CustomTaskPane(control, title, window);
            _panes.Add(pane);
            return pane;
        }

        public bool Remove(CustomTaskPane customTaskPane)
        {
            customTaskPane.Visible = false;
            return _panes.Remove(customTaskPane);
        }

        public IEnumerator<CustomTaskPane> GetEnumerator() => _panes.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _panes.GetEnumerator();
    }

    /// <summary>
    /// A task pane hosting a WinForms user control beside a document window. Showing it shows the
    /// control in a form of its own docked at the given side (a plain window under the stand-in).
    /// </summary>
    public class CustomTaskPane : IDisposable
    {
        private Form _frame;
        private bool _visible;

        internal CustomTaskPane(UserControl control, string title, object window)
        {
            Control = control;
            Title = title;
            Window = window;
        }

        public UserControl Control { get; }
        public string Title { get; }
        public object Window { get; }
        public MsoCTPDockPosition DockPosition { get; set; } = MsoCTPDockPosition.msoCTPDockPositionRight;
        public int Width { get; set; } = 300;
        public int Height { get; set; } = 600;

        public event EventHandler VisibleChanged;

        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value)
                {
                    return;
                }
                _visible = value;
                if (value)
                {
                    if (_frame == null || _frame.IsDisposed)
                    {
                        _frame = new Form { Text = Title, Width = Width, Height = Height, ShowInTaskbar = false };
                        Control.Dock = DockStyle.Fill;
                        _frame.Controls.Add(Control);
                        _frame.FormClosing += (s, e) =>
                        {
                            // Closing the pane hides it, as the host's close button does.
                            e.Cancel = true;
                            Visible = false;
                        };
                    }
                    _frame.Show();
                }
                else
                {
                    _frame?.Hide();
                }
                VisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            if (_frame != null)
            {
                _frame.Controls.Remove(Control);
                _frame.Dispose();
            }
        }
    }
}
