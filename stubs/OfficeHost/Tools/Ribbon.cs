// Stands in for the VSTO runtime's ribbon designer types (Microsoft.Office.Tools.Ribbon): the
// factory that creates ribbon components, the ribbon, its tabs, groups and controls with their
// events. Only the members the add-ins' ribbons use, plus PerformClick and FindControl, the
// host's part for clicking a control by name.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    public class RibbonControlEventArgs : EventArgs
    {
        public RibbonControlEventArgs(RibbonControl control)
        {
            Control = control;
        }

        public RibbonControl Control { get; }
    }

    public class RibbonUIEventArgs : EventArgs
    {
    }

    public enum RibbonButtonType
    {
        Button = 0,
        ToggleButton = 1
    }

    public interface IRibbonExtension
    {
    }

    /// <summary>Creates ribbon components, as the designer code asks for them.</summary>
    public class RibbonFactory
    {
        public RibbonTab CreateRibbonTab() => new RibbonTab();
        public RibbonGroup CreateRibbonGroup() => new RibbonGroup();
        public RibbonButton CreateRibbonButton() => new RibbonButton();
        public RibbonMenu CreateRibbonMenu() => new RibbonMenu();
        public RibbonSplitButton CreateRibbonSplitButton() => new RibbonSplitButton();
        public RibbonGallery CreateRibbonGallery() => new RibbonGallery();
        public RibbonBox CreateRibbonBox() => new RibbonBox();
        public RibbonCheckBox CreateRibbonCheckBox() => new RibbonCheckBox();
    }

    /// <summary>A ribbon, built by its designer code from the factory it is given.</summary>
    public class RibbonBase : Component, IRibbonExtension
    {
        public RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
        }

        public RibbonFactory Factory { get; }
        public string Name { get; set; }
        public string RibbonType { get; set; }
        public IList<RibbonTab> Tabs { get; } = new List<RibbonTab>();

        public event RibbonUIEventHandler Load;

        public void SuspendLayout()
        {
        }

        public void ResumeLayout(bool performLayout)
        {
        }

        /// <summary>
        /// Host's part: the control of this name shown on the ribbon (in a tab's group, a menu, a
        /// split button, a box or a gallery), or null.
        /// </summary>
        public RibbonControl FindControl(string name)
        {
            var pending = new Stack<RibbonControl>(Tabs.SelectMany(t => t.Groups).SelectMany(g => g.Items));
            while (pending.Count > 0)
            {
                RibbonControl control = pending.Pop();
                if (control.Name == name)
                {
                    return control;
                }
                foreach (RibbonControl child in control.Children)
                {
                    pending.Push(child);
                }
            }
            return null;
        }

        internal void RaiseLoad()
        {
            Load?.Invoke(this, new RibbonUIEventArgs());
        }
    }

    /// <summary>Base of tabs, groups and controls.</summary>
    public abstract class RibbonComponent
    {
        public string Name { get; set; }
        public object Tag { get; set; }

        public void SuspendLayout()
        {
        }

        public void ResumeLayout(bool performLayout)
        {
        }

        public void PerformLayout()
        {
        }
    }

    public class RibbonTab : RibbonComponent
    {
        public string Label { get; set; }
        public IList<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
    }

    public class RibbonGroup : RibbonComponent
    {
        public string Label { get; set; }
        public bool Visible { get; set; } = true;
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
    }

    public abstract class RibbonControl : RibbonComponent
    {
        private static int _lastId;

        protected RibbonControl()
        {
            // Office names a designer-made control by an id of its own, not by its Name.
            Id = "__id" + System.Threading.Interlocked.Increment(ref _lastId);
        }

        public string Id { get; }
        public string Label { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;

        internal virtual IEnumerable<RibbonControl> Children => Enumerable.Empty<RibbonControl>();

        public event RibbonControlEventHandler Click;

        /// <summary>
        /// Host's part: clicks the control as a user would. A disabled or hidden control does not
        /// respond, as on the ribbon.
        /// </summary>
        public void PerformClick()
        {
            if (!Enabled || !Visible)
            {
                return;
            }
            OnClick();
        }

        protected virtual void OnClick()
        {
            Click?.Invoke(this, new RibbonControlEventArgs(this));
        }
    }

    public class RibbonButton : RibbonControl
    {
        public Image Image { get; set; }
        public bool ShowImage { get; set; }
        public bool ShowLabel { get; set; } = true;
        public RibbonControlSize ControlSize { get; set; }
    }

    public class RibbonCheckBox : RibbonControl
    {
        public bool Checked { get; set; }

        protected override void OnClick()
        {
            Checked = !Checked;
            base.OnClick();
        }
    }

    public class RibbonMenu : RibbonControl
    {
        public Image Image { get; set; }
        public bool ShowImage { get; set; }
        public RibbonControlSize ControlSize { get; set; }
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();

        internal override IEnumerable<RibbonControl> Children => Items;
    }

    public class RibbonSplitButton : RibbonControl
    {
        public Image Image { get; set; }
        public bool ShowImage { get; set; }
        public bool ShowLabel { get; set; } = true;
        public RibbonControlSize ControlSize { get; set; }
        public RibbonButtonType ButtonType { get; set; }
        public bool Checked { get; set; }
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();

        internal override IEnumerable<RibbonControl> Children => Items;

        protected override void OnClick()
        {
            if (ButtonType == RibbonButtonType.ToggleButton)
            {
                Checked = !Checked;
            }
            base.OnClick();
        }
    }

    public class RibbonBox : RibbonControl
    {
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();

        internal override IEnumerable<RibbonControl> Children => Items;
    }

    public class RibbonGallery : RibbonControl
    {
        public Image Image { get; set; }
        public bool ShowImage { get; set; }
    }
}
