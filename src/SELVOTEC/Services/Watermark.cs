/*
 * Draws a large grey diagonal text watermark on each page of an iTextSharp document it is
 * registered with as a page event, once per page as the page ends.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace SELVOTEC.Services
{
    public class Watermark : PdfPageEventHelper
    {
        private string _watermarkText;

        public Watermark(string watermarkText)
        {
            _watermarkText = watermarkText;
        }

        public override void OnEndPage(PdfWriter writer, Document document)
        {
            base.OnEndPage(writer, document);
            // DirectContentUnder draws beneath the page's own content, so the text stays behind
            // it.
            PdfContentByte cb = writer.DirectContentUnder;
            Phrase p = new Phrase(_watermarkText, FontFactory.GetFont("Helvetica-Bold", 60, BaseColor.LightGray));
            float x = 297f; // Center of A4 width (595px / 2)
            float y = 421f; // Middle of A4 height (842px / 2)
            ColumnText.ShowTextAligned(cb, Element.ALIGN_CENTER, p, x, y, 45f); // 45-degree rotation in text
        }
    }
}
