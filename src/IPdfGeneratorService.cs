using iText.IO.Font;
using iText.IO.Font.Constants;
using iText.IO.Image;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;
using SELVOTEC.Models.Application;
using SELVOTEC.Models.Fvci;

/// <summary>
/// Each method returns the finished PDF as a byte array for the caller to send or store.
/// </summary>
public interface IPdfGeneratorService
{
    byte[] GeneratePdf(SELVOTEC.Models.Application.Application data);
    byte[] GenerateAnnexurePdf(SELVOTEC.Models.Application.Application data);
    byte[] GenerateCertificatePdf(SELVOTEC.Models.Fvci.PdfData pdfData);
}
