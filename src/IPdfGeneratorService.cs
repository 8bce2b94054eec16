/*
 * Declares how an application, its annexure, and a certificate built from PdfData are each
 * rendered to PDF bytes.
 */
using SELVOTEC.Models.Application;
using SELVOTEC.Models.Fvci;

public interface IPdfGeneratorService
{
    byte[] GeneratePdf(SELVOTEC.Models.Application.Application data);
    byte[] GenerateAnnexurePdf(SELVOTEC.Models.Application.Application data);
    byte[] GenerateCertificatePdf(SELVOTEC.Models.Fvci.PdfData pdfData);
}
