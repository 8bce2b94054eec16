/*
 * Builds a registration certificate as PDF bytes by opening a template PDF and stamping text at
 * fixed coordinates on its first page. GenerateCertificatePdf finds the template through
 * configuration and wraps it in a PdfStamper that writes to a memory stream. It then calls
 * AddDetailsToTemplate, which draws the fixed wording and the investor values through AddText and
 * passes the date, place and signer lines to AddSignatureBlockToTemplate. SaveCertificatePdf can
 * later write the returned bytes to a folder for each application. The static fonts and the
 * paragraph and line helpers serve layout through Document and PdfWriter, not the stamped canvas.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using Microsoft.Extensions.Configuration;
using SELVOTEC.Models.Fvci;
public partial class PdfGeneratorService : IPdfGeneratorService
{
    /// <summary>
    /// These fonts are created once when the type initializes and are shared by every instance.
    /// </summary>
    private static readonly Font arialFont = FontFactory.GetFont("Arial", 12, Font.NORMAL);
    private static readonly Font arialBoldFont = FontFactory.GetFont("Arial", 12, Font.BOLD);
    private static readonly Font arialFont10 = FontFactory.GetFont("Arial", 10, Font.NORMAL);
    /// <summary>
    /// This is 10% of the A4 width, so with A4 at 595 points wide the margin is about 59.5 points.
    /// </summary>
    private static readonly float leftMargin = PageSize.A4.Width * 0.1f;
    private static object countrymaster = null, typeofentity = null, identitymaster = null, addressmaster = null;


    /// <summary>
    /// Appends the text as a right-aligned paragraph at the document's current flow position, so
    /// the document must already be open.
    /// </summary>
    private static void AddFooterParagraph(Document document, string text, Font font, float indentation)
    {
        Paragraph paragraph = new Paragraph(text, font);
        paragraph.Alignment = Element.ALIGN_RIGHT;
        document.Add(paragraph);
    }

    private static bool isFontInitialized = false;
    private static string tick = "✓ ";

    /// <summary>
    /// Coordinates are PDF points from the bottom-left corner. DirectContent draws above the page
    /// flow and ignores document margins.
    /// </summary>
    private static void DrawLine(PdfWriter writer, float startX, float startY, float endX, float endY)
    {
        PdfContentByte canvas = writer.DirectContent;
        canvas.SetLineWidth(0.5f); // Set line width
        canvas.MoveTo(startX, startY); // Set start point
        canvas.LineTo(endX, endY); // Set end point
        canvas.Stroke(); // Draw line
    }

    /// <summary>
    /// The stamper writes into the memory stream, and the bytes are complete only after the stamper
    /// is disposed. That is why the return comes after its using block.
    /// </summary>
    public byte[] GenerateCertificatePdf(PdfData pdfData)
    {
        using (MemoryStream memoryStream = new MemoryStream())
        {
            // If the content root key is missing, "" makes the template path relative to the
            // working directory. An absolute configured path is returned unchanged by
            // Path.Combine, and a missing template key makes it throw.
            string templatePath = Path.Combine(_configuration[Microsoft.AspNetCore.Hosting.WebHostDefaults.ContentRootKey] ?? "", _configuration["CertificateTemaplatePath"]);

            // The template path comes from configuration and is resolved against the content root.
            using PdfReader pdfReader = new PdfReader(templatePath);
            using (PdfStamper pdfStamper = new PdfStamper(pdfReader, memoryStream))
            {
                // Over-content is a layer above page 1's existing template graphics. Only the
                // first page is stamped.
                PdfContentByte canvas = pdfStamper.GetOverContent(1);
                // Add content to the template
                AddDetailsToTemplate(canvas, pdfData.Username, pdfData.FvciRegNo, pdfData.Address, pdfData.Date, pdfData.Place, pdfData.CertName, pdfData.CertSignedDate, pdfData.Reason);
            }

            // MemoryStream.ToArray still returns the data when the stamper has closed the stream.
            return memoryStream.ToArray();
        }
    }


    /// <summary>
    /// Add investor details in certificate
    /// </summary>
    private void AddDetailsToTemplate(PdfContentByte canvas, string? investorName, string? registrationNumber, string? investorAddress, string? date, string? place, string? signName, string? signDate, string? signReason)
    {
        // This dark red marks the headings and the registration number and address values.
        // Everything else is black.
        BaseColor color = new BaseColor(128, 0, 0);

        // Positions are in points with y measured up from the bottom. With ALIGN_CENTER, x=300 is
        // close to the middle of a 595-point page. The Times fonts use WinAnsi encoding and are
        // not embedded, so the viewer supplies the glyphs.
        AddText(canvas, "SECURITIES AND EXCHANGE BOARD OF INDIA", BaseFont.CreateFont(BaseFont.TIMES_BOLD, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED), 12, color, Element.ALIGN_CENTER, 300, 750);
        AddText(canvas, "(FOREIGN VENTURE CAPITAL INVESTORS) REGULATIONS, 2000", BaseFont.CreateFont(BaseFont.TIMES_ROMAN, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED), 12, color, Element.ALIGN_CENTER, 300, 700);
        AddText(canvas, "[See regulation 7(3)]", BaseFont.CreateFont(BaseFont.TIMES_ROMAN, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED), 12, color, Element.ALIGN_CENTER, 300, 685);
        AddText(canvas, "CERTIFICATE OF REGISTRATION AS", BaseFont.CreateFont(BaseFont.TIMES_BOLD, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED), 20, color, Element.ALIGN_CENTER, 300, 640);
        AddText(canvas, "FOREIGN VENTURE CAPITAL INVESTOR\n\n", BaseFont.CreateFont(BaseFont.TIMES_BOLD, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED), 20, color, Element.ALIGN_CENTER, 300, 620);
        // Bullets sit at x=45, 10 points left of the x=55 text column, on the baseline of each
        // item's first line.
        AddText(canvas, "•", unicodeBaseFont, 12, BaseColor.Black, Element.ALIGN_LEFT, 45, 580);
        AddText(canvas, "In exercise of the powers conferred by sub-section (1A) of section 12 of the Securities and Exchange", BaseFont.CreateFont(BaseFont.TIMES_ROMAN, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED), 12, BaseColor.Black, Element.ALIGN_LEFT, 55, 580);
        AddText(canvas, "Board of India Act, 1992 (the Act), (15 of 1992) read with the regulations made thereunder, the Board", BaseFont.CreateFont(BaseFont.TIMES_ROMAN, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED), 12, BaseColor.Black, Element.ALIGN_LEFT, 55, 565);
        AddText(canvas, "hereby grants a certificate of registration to ", BaseFont.CreateFont(BaseFont.TIMES_ROMAN, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED), 12, BaseColor.Black, Element.ALIGN_LEFT, 55, 550);
        // The name's x=270 is fixed, so it does not move with the width of the preceding phrase. A
        // null name concatenates to an empty pair of quotes.
        AddText(canvas, "\"" + investorName + "\"", BaseFont.CreateFont(BaseFont.TIMES_BOLD, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED), 12, BaseColor.Black, Element.ALIGN_LEFT, 270, 550);
        AddText(canvas, "as a Foreign Venture Capital Investor subject to the conditiond specified in the Act and in the regulations", BaseFont.CreateFont(BaseFont.TIMES_ROMAN, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED), 12, BaseColor.Black, Element.ALIGN_LEFT, 55, 535);
        AddText(canvas, "made thereunder.", BaseFont.CreateFont(BaseFont.TIMES_ROMAN, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED), 12, BaseColor.Black, Element.ALIGN_LEFT, 55, 520);
        AddText(canvas, "•", unicodeBaseFont, 12, BaseColor.Black, Element.ALIGN_LEFT, 45, 480);
        AddText(canvas, "The Registration Number of the foreign venture capital investor is ", BaseFont.CreateFont(BaseFont.TIMES_ROMAN, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED), 12, BaseColor.Black, Element.ALIGN_LEFT, 55, 480);
        AddText(canvas, registrationNumber, BaseFont.CreateFont(BaseFont.TIMES_BOLD, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED), 12, color, Element.ALIGN_LEFT, 380, 480);
        AddText(canvas, "•", unicodeBaseFont, 12, BaseColor.Black, Element.ALIGN_LEFT, 45, 440);
        AddText(canvas, "The address of the foreign venture capital investor is", BaseFont.CreateFont(BaseFont.TIMES_ROMAN, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED), 12, BaseColor.Black, Element.ALIGN_LEFT, 55, 440);
        // The address is drawn as a single line with no wrapping, so its length is not limited by
        // this code.
        AddText(canvas, investorAddress, BaseFont.CreateFont(BaseFont.TIMES_BOLD, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED), 12, color, Element.ALIGN_LEFT, 55, 425);
        AddText(canvas, "This certificate shall be valid till it is suspended, cancelled or surrendered in accordance with the", BaseFont.CreateFont(BaseFont.TIMES_ROMAN, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED), 12, BaseColor.Black, Element.ALIGN_LEFT, 55, 365);
        AddText(canvas, "Securities and Exchange Board of India (Foreign Venture Capital Investors) Regulations, 2000.", BaseFont.CreateFont(BaseFont.TIMES_ROMAN, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED), 12, BaseColor.Black, Element.ALIGN_LEFT, 55, 350);
        AddText(canvas, "By Order", BaseFont.CreateFont(BaseFont.TIMES_BOLD, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED), 12, BaseColor.Black, Element.ALIGN_LEFT, 380, 310);
        AddText(canvas, "Digitally signed by", BaseFont.CreateFont(BaseFont.TIMES_ROMAN, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED), 12, BaseColor.Black, Element.ALIGN_LEFT, 380, 295);
        // The signer's name, date and reason fall at y=280, 265 and 250, just below "Digitally
        // signed by" at y=295. Date and place go at y=192 and 170 in the left column.
        AddSignatureBlockToTemplate(canvas, date, place, signName, signDate, signReason);
        AddText(canvas, "Issued on behalf of Securities and Exchange Board of India", BaseFont.CreateFont(BaseFont.TIMES_ROMAN, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED), 12, BaseColor.Black, Element.ALIGN_CENTER, 300, 125);
        AddText(canvas, "The registration certificate is granted by the Designated Depository Participant on behalf of SEBI.", BaseFont.CreateFont(BaseFont.TIMES_ROMAN, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED), 12, BaseColor.Black, Element.ALIGN_CENTER, 300, 90);
        AddText(canvas, "The FVCI certificate details can be verified at https://www.sebi.gov.in Or https://www.depository.example", BaseFont.CreateFont(BaseFont.TIMES_ROMAN, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED), 12, BaseColor.Black, Element.ALIGN_CENTER, 300, 75);
    }

    /// <summary>
    /// Method to add text in certificate
    /// </summary>
    private void AddText(PdfContentByte canvas, string? text, BaseFont font, int fontSize, BaseColor color, int alignment, float x, float y)
    {
        // Each call opens and closes its own text object on the shared canvas.
        canvas.BeginText();
        canvas.SetColorFill(color);
        canvas.SetFontAndSize(font, fontSize);
        // For centred text (ALIGN_CENTER), x is the midpoint of the line. Otherwise x is the left
        // edge. Rotation is always 0.
        canvas.ShowTextAligned(alignment, text, x, y, 0);
        canvas.EndText();
        // The fill is reset to black so later drawing on the canvas does not inherit this call's
        // colour.
        canvas.SetColorFill(BaseColor.Black);
    }

    /// <summary>
    /// There are two text blocks: bold date and place in the left column at x=55, and regular
    /// signer details in the right column at x=380. A null value concatenates as empty, so only the
    /// label is shown.
    /// </summary>
    private void AddSignatureBlockToTemplate(PdfContentByte canvas, string? date, string? place, string? signName, string? signDate, string? signReason)
    {
        BaseFont font = BaseFont.CreateFont(BaseFont.TIMES_BOLD, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED);

        canvas.BeginText();
        canvas.SetFontAndSize(font, 12);
        canvas.SetTextMatrix(100, 200);
        canvas.ShowTextAligned(Element.ALIGN_LEFT, "Date : " + date, 55, 192, 0);
        canvas.ShowTextAligned(Element.ALIGN_LEFT, "Place : " + place, 55, 170, 0);
        canvas.EndText();

        font = BaseFont.CreateFont(BaseFont.TIMES_ROMAN, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED);
        canvas.BeginText();
        canvas.SetFontAndSize(font, 12);
        canvas.SetTextMatrix(400, 200);
        canvas.ShowTextAligned(Element.ALIGN_LEFT, "Name : " + signName, 380, 280, 0);
        canvas.ShowTextAligned(Element.ALIGN_LEFT, "Date : " + signDate, 380, 265, 0);
        canvas.ShowTextAligned(Element.ALIGN_LEFT, "Reason: " + signReason, 380, 250, 0);
        canvas.EndText();
    }

    /// <summary>
    /// Method to create certificate pdf and save 
    /// </summary>
    private string SaveCertificatePdf(string applicationId, byte[] pdfBytes)
    {
        // For example, applicationId "A1" gives "/documents/A1/certificate/certificate.pdf",
        // rooted at the filesystem root.
        string outputPath = "/documents/" + applicationId + "/certificate";
        string filePath = Path.Combine(outputPath, "certificate.pdf");

        if (!Directory.Exists(outputPath))
        {
            // CreateDirectory also creates any missing parent folders.
            Directory.CreateDirectory(outputPath);
        }

        // An existing certificate file at this path is overwritten.
        File.WriteAllBytes(filePath, pdfBytes);
        return filePath;
    }
}
