// Stand-in for Adobe Acrobat's COM interop (namespace Acrobat), which these machines lack.
// It reads the PDF with PdfPig and writes each export in its plainest form: the text of the pages
// for the text formats, a blank page-sized image for the image formats, a bare EPS for eps.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;

namespace Acrobat
{
    public interface CAcroPDDoc
    {
        bool Open(string path);
        int GetNumPages();
        bool DeletePages(int first, int last);
        object GetJSObject();
        bool Close();
    }

    public class AcroPDDocClass : CAcroPDDoc
    {
        private PdfDocument document;
        private List<Page> pages = new List<Page>();

        public bool Open(string path)
        {
            try
            {
                document = PdfDocument.Open(path);
                pages.AddRange(document.GetPages());
                return true;
            }
            catch (Exception)
            {
                // Not readable as a PDF.
                Close();
                return false;
            }
        }

        public int GetNumPages()
        {
            return pages.Count;
        }

        /// <summary>
        /// Drops the pages from first to last, zero-based and inclusive. A range outside the
        /// document drops nothing.
        /// </summary>
        public bool DeletePages(int first, int last)
        {
            if (first < 0 || first > last || last >= pages.Count)
                return false;

            pages.RemoveRange(first, last - first + 1);
            return true;
        }

        /// <summary>
        /// The document's JavaScript object; its saveAs is called late-bound by name.
        /// </summary>
        public object GetJSObject()
        {
            return this;
        }

        public void saveAs(string path, string conversionId)
        {
            switch (conversionId)
            {
                case "com.adobe.acrobat.doc":
                case "com.adobe.acrobat.html-4-01-css-1-00":
                case "com.adobe.acrobat.rtf":
                case "com.adobe.acrobat.plain-text":
                case "com.adobe.acrobat.xml-1-00":
                    StringBuilder text = new StringBuilder();
                    foreach (Page page in pages)
                        text.AppendLine(page.Text);
                    File.WriteAllText(path, text.ToString());
                    break;
                case "com.adobe.acrobat.jpeg":
                    saveImage(path, ImageFormat.Jpeg);
                    break;
                case "com.adobe.acrobat.png":
                    saveImage(path, ImageFormat.Png);
                    break;
                case "com.adobe.acrobat.tiff":
                    saveImage(path, ImageFormat.Tiff);
                    break;
                case "com.adobe.acrobat.eps":
                    File.WriteAllText(path, "%!PS-Adobe-3.0 EPSF-3.0\n%%BoundingBox: 0 0 " + pageWidth() + " " + pageHeight() +
                        "\nshowpage\n%%EOF\n");
                    break;
                default:
                    throw new ArgumentException("Unknown conversion ID: " + conversionId);
            }
        }

        private int pageWidth()
        {
            return (int)Math.Ceiling(pages[0].Width);
        }

        private int pageHeight()
        {
            return (int)Math.Ceiling(pages[0].Height);
        }

        private void saveImage(string path, ImageFormat format)
        {
            // Saved through a stream, so that the path goes through the runtime's file mapping.
            using (Bitmap image = new Bitmap(pageWidth(), pageHeight()))
            using (FileStream file = File.Create(path))
            {
                using (Graphics graphics = Graphics.FromImage(image))
                    graphics.Clear(Color.White);
                image.Save(file, format);
            }
        }

        public bool Close()
        {
            if (document != null)
                document.Dispose();
            document = null;
            pages.Clear();
            return true;
        }
    }
}
