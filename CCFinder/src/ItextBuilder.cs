using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Media.Imaging;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace CCFinder
{
    /// <summary>
    /// Writes a picture with its title, licence, attribution and web address into a PDF in the
    /// download folder and opens it.
    /// </summary>
    public static class ItextBuilder
    {
        public static void SavePDF(ImageModel model)
        {
            model.CalculateDownloadFileName();
            var pdfPath = Path.ChangeExtension(model.LocalPath, ".pdf");

            Image image;
            if (model.BigImage != null && !model.BigImage.IsDownloading)
            {
                var ms = new MemoryStream();
                var je = new JpegBitmapEncoder();
                je.Frames.Add(BitmapFrame.Create(model.BigImage));
                je.Save(ms);
                image = Image.GetInstance(ms.ToArray());
            }
            else
            {
                image = Image.GetInstance(new Uri(model.BiggestVersionUrl()));
            }

            var doc = new Document(PageSize.A4);
            using (var f = new FileStream(pdfPath, FileMode.Create))
            {
                PdfWriter.GetInstance(doc, f);
                doc.Open();
                image.ScaleToFit(doc.PageSize.Width - doc.LeftMargin - doc.RightMargin, doc.PageSize.Height / 2);
                doc.Add(image);
                doc.Add(new Paragraph(model.Photo.Title));
                doc.Add(new Paragraph(model.CCText));
                doc.Add(new Paragraph(model.AttributionText));
                doc.Add(new Paragraph(model.Photo.WebUrl));
                doc.Close();
            }
            Process.Start(pdfPath);
        }
    }
}
