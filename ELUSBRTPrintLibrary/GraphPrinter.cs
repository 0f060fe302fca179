/*
 * Prints a graph control on one page, or shows that page in a print preview dialog. Print and
 * PrintPreview each build and dispose a fresh document through CreateDocument, whose page handler
 * draws the title, the print time and the graph. The handler draws on a bitmap three times the
 * margin size, then scales it into the margins.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Windows.Forms;
using ELUSBRTGraphControl;

namespace ELUSBRTPrintLibrary
{
    /// <summary>
    /// Prints, or shows the print preview of, a graph on one page: title, time and graph.
    /// </summary>
    public class GraphPrinter
    {
        private readonly GraphControl m_graph;
        private readonly string m_strTitle;

        public GraphPrinter(GraphControl graph, string title)
        {
            m_graph = graph;
            m_strTitle = title;
        }

        public void Print()
        {
            using (PrintDocument document = CreateDocument())
            {
                document.Print();
            }
        }

        public void PrintPreview(IWin32Window owner)
        {
            using (PrintDocument document = CreateDocument())
            using (PrintPreviewDialog dialog = new PrintPreviewDialog())
            {
                dialog.Text = m_strTitle;
                dialog.Document = document;
                dialog.ShowDialog(owner);
            }
        }

        private PrintDocument CreateDocument()
        {
            PrintDocument document = new PrintDocument();
            document.DocumentName = m_strTitle;
            // The graph is read when the page is drawn, not when the document is made, so the
            // preview shows its state at that moment.
            document.PrintPage += new PrintPageEventHandler(Document_PrintPage);
            return document;
        }

        private void Document_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Mono's printing puts the text of DrawString elsewhere than the lines: the page is
            // drawn on a bitmap at three times its size, and the bitmap printed into the margins.
            Rectangle bounds = e.MarginBounds;
            using (Bitmap page = new Bitmap(bounds.Width * 3, bounds.Height * 3))
            {
                using (Graphics g = Graphics.FromImage(page))
                using (Font titleFont = new Font(FontFamily.GenericSansSerif, 16f, FontStyle.Bold))
                using (Font font = new Font(FontFamily.GenericSansSerif, 10f))
                {
                    g.Clear(Color.White);
                    // With this scale, drawing coordinates stay in margin units while filling
                    // every pixel of the enlarged bitmap.
                    g.ScaleTransform(3f, 3f);
                    g.DrawString(m_strTitle, titleFont, Brushes.Black, 0, 0);
                    g.DrawString("Printed " + DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture), font, Brushes.Black, 0, 35);
                    // The graph is as wide as the margins and as tall as the smaller of the space
                    // below the 70-unit header and three quarters of that width. For example,
                    // margins of 650 by 900 give min(830, 487) = 487.
                    m_graph.Draw(g, new Rectangle(0, 70, bounds.Width, Math.Min(bounds.Height - 70, bounds.Width * 3 / 4)));
                }
                // Drawing into the bounds shrinks the bitmap by three, back to margin size.
                e.Graphics.DrawImage(page, bounds);
            }
            e.HasMorePages = false;
        }
    }
}
