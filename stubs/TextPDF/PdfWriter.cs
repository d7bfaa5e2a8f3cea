// Stand-in for the outside TextPDF library: only PdfWriter.Write, which the validation report calls.
using System.Diagnostics;
using System.IO;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace TextPDF
{
    public class PdfWriter
    {
        /// <summary>
        /// Writes the text file as a PDF of the same name beside it, one line of text per report line,
        /// and opens it with the system's viewer when show is true.
        /// </summary>
        public void Write(string textPath, string title, bool show)
        {
            const double size = 9, lead = 11, margin = 40;
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Courier);
            PdfPageBuilder page = null;
            double y = 0;
            if (!string.IsNullOrEmpty(title))
                y = AddLine(builder, ref page, y, title, font, size, lead, margin);
            foreach (string line in File.ReadAllLines(textPath))
                y = AddLine(builder, ref page, y, line, font, size, lead, margin);
            if (page == null)
                builder.AddPage(PageSize.A4);
            string pdfPath = Path.ChangeExtension(textPath, ".pdf");
            File.WriteAllBytes(pdfPath, builder.Build());
            if (show)
            {
                try { Process.Start(pdfPath); }
                catch { }
            }
        }

        static double AddLine(PdfDocumentBuilder builder, ref PdfPageBuilder page, double y, string text,
            PdfDocumentBuilder.AddedFont font, double size, double lead, double margin)
        {
            if (page == null || y < margin)
            {
                page = builder.AddPage(PageSize.A4);
                y = page.PageSize.Height - margin;
            }
            if (text.Length > 0)
                page.AddText(text.Replace('\t', ' '), size, new PdfPoint(margin, y), font);
            return y - lead;
        }
    }
}
