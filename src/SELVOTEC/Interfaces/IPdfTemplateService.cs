/*
 * Declares rendering of an FvciApplication into PDF bytes.
 */
using SELVOTEC;
using SELVOTEC.Models.Fvci;

namespace SELVOTEC.Interfaces
{
    public interface IPdfTemplateService
    {
        byte[] GeneratePdfFromFvciApplication(FvciApplication application);
    }
}
