// Host example for the Word add-in (PellaRia): it does the part of Word and the VSTO runtime
// and no more. It opens a document in the stand-in Word (stubs/OfficeHost), creates the add-in's
// ThisAddIn with it, runs its startup (which builds the ribbon), selects a range, clicks ribbon
// controls by name (an exception in a handler is printed and the host goes on, as Word does), and
// prints the paragraphs afterwards with their formats.
//
// Usage: WordHost <document file> <start>-<end> <ribbon control name>...
// The document file is the stand-in's text form: one paragraph a line. start and end are character
// positions (0-0 is the cursor at the start).
using System;
using System.Linq;
using Microsoft.Office.Tools.Ribbon;
using Word = Microsoft.Office.Interop.Word;

namespace WordHost
{
    class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: WordHost <document file> <start>-<end> <ribbon control name>...");
                return 2;
            }
            var app = new Word.Application();
            Word.Document doc = app.Documents.Open(args[0]);
            var addIn = new PellaRia.ThisAddIn(new Microsoft.Office.Tools.Word.ApplicationFactory(), app);
            addIn.RunStartup();
            var ribbon = (RibbonBase)addIn.Ribbons.Single();

            int[] span = args[1].Split('-').Select(int.Parse).ToArray();
            doc.Range(span[0], span[1]).Select();
            if (!RibbonClicks.Run(ribbon, args.Skip(2)))
            {
                return 1;
            }
            doc = app.ActiveDocument;
            Console.WriteLine("#document " + doc.FullName + ", selection " + app.Selection.Start + "-" + app.Selection.End);
            foreach (Word.Paragraph paragraph in doc.Paragraphs)
            {
                Word.Range r = paragraph.Range;
                Console.WriteLine(r.Text.TrimEnd('\r') + "\t[" + ((Word.Style)paragraph.get_Style()).NameLocal + "; " + r.Font.Name + " " + r.Font.Size
                    + (r.Font.Bold != 0 ? " bold" : "") + "; " + r.ParagraphFormat.Alignment + "]");
            }
            addIn.RunShutdown();
            return 0;
        }
    }
}
