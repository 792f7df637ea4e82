// Stands in for Microsoft.Vbe.Interop (the VBA editor's object model): the editor with its main
// window and command bars, and a workbook's or document's VBA project with its components and
// code modules. Code modules hold their lines in memory. Only the members the add-ins call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Vbe.Interop
{
    public enum vbext_ProjectProtection
    {
        vbext_pp_none = 0,
        vbext_pp_locked = 1
    }

    public enum vbext_ComponentType
    {
        vbext_ct_StdModule = 1,
        vbext_ct_ClassModule = 2,
        vbext_ct_MSForm = 3,
        vbext_ct_ActiveXDesigner = 11,
        vbext_ct_Document = 100
    }

    /// <summary>The VBA editor of one host application.</summary>
    public class VBE
    {
        public VBE(string hostCaption)
        {
            MainWindow = new Window { Caption = "Microsoft Visual Basic for Applications - " + hostCaption };
        }

        public Window MainWindow { get; }
        public CommandBars CommandBars { get; } = new CommandBars();
    }

    /// <summary>A window of the VBA editor.</summary>
    public class Window
    {
        public string Caption { get; set; }
        public int Width { get; set; } = 800;
        public int Height { get; set; } = 600;
        public bool Visible { get; set; }
    }

    public class VBProject
    {
        public VBProject()
        {
            VBComponents = new VBComponents();
        }

        public vbext_ProjectProtection Protection { get; set; } = vbext_ProjectProtection.vbext_pp_none;
        public VBComponents VBComponents { get; }
    }

    public class VBComponents : IEnumerable
    {
        private readonly List<VBComponent> _items = new List<VBComponent>();

        public int Count => _items.Count;

        /// <summary>By 1-based position or by name; an unknown item throws, as in the host.</summary>
        public VBComponent Item(object index)
        {
            VBComponent found = index is string name
                ? _items.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase))
                : (Convert.ToInt32(index) >= 1 && Convert.ToInt32(index) <= _items.Count ? _items[Convert.ToInt32(index) - 1] : null);
            if (found == null)
            {
                throw new COMException("Subscript out of range", unchecked((int)0x8002000B));
            }
            return found;
        }

        /// <summary>Adds a component named after its type and number, as the editor does.</summary>
        public VBComponent Add(vbext_ComponentType ComponentType)
        {
            string prefix = ComponentType == vbext_ComponentType.vbext_ct_ClassModule ? "Class"
                : ComponentType == vbext_ComponentType.vbext_ct_MSForm ? "UserForm" : "Module";
            int n = 1;
            while (_items.Any(c => string.Equals(c.Name, prefix + n, StringComparison.OrdinalIgnoreCase)))
            {
                n++;
            }
            var component = new VBComponent(prefix + n, ComponentType);
            _items.Add(component);
            return component;
        }

        /// <summary>The document modules a new workbook or document has.</summary>
        internal VBComponent AddDocument(string name)
        {
            var component = new VBComponent(name, vbext_ComponentType.vbext_ct_Document);
            _items.Add(component);
            return component;
        }

        public void Remove(VBComponent VBComponent)
        {
            if (VBComponent.Type == vbext_ComponentType.vbext_ct_Document)
            {
                throw new COMException("Document modules cannot be removed");
            }
            _items.Remove(VBComponent);
        }

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class VBComponent
    {
        public VBComponent(string name, vbext_ComponentType type)
        {
            Name = name;
            Type = type;
            CodeModule = new CodeModule();
        }

        public string Name { get; set; }
        public vbext_ComponentType Type { get; }
        public CodeModule CodeModule { get; }
    }

    /// <summary>The code of one component, held as lines; line numbers start at 1.</summary>
    public class CodeModule
    {
        private readonly List<string> _lines = new List<string>();

        public int CountOfLines => _lines.Count;

        public string get_Lines(int StartLine, int Count)
        {
            return string.Join("\r\n", _lines.Skip(StartLine - 1).Take(Count));
        }

        public void InsertLines(int Line, string String)
        {
            int at = Math.Max(0, Math.Min(Line - 1, _lines.Count));
            _lines.InsertRange(at, Split(String));
        }

        public void AddFromString(string String)
        {
            _lines.AddRange(Split(String));
        }

        public void DeleteLines(int StartLine, int Count = 1)
        {
            if (StartLine < 1 || StartLine - 1 + Count > _lines.Count)
            {
                throw new COMException("Invalid line range");
            }
            _lines.RemoveRange(StartLine - 1, Count);
        }

        public void ReplaceLine(int Line, string Code)
        {
            if (Line < 1 || Line > _lines.Count)
            {
                throw new COMException("Invalid line number");
            }
            _lines.RemoveAt(Line - 1);
            _lines.InsertRange(Line - 1, Split(Code));
        }

        private static string[] Split(string text)
        {
            return (text ?? "").Replace("\r\n", "\n").Replace('\r', '\n').TrimEnd('\n').Split('\n');
        }
    }
}
