using SELVOTEC.Models.Application;

namespace SELVOTEC.Repositories.Fvci
{
    public partial class ApplicationRepository
    {
        /// <summary>
        /// The stored status of one section of an application, or null when none is stored.
        /// </summary>
        private async Task<SectionMasterStatus?> GetSectionMasterStatus(int userId, string applicationId, string sectionName)
        {
            var rows = await _dbContext.QueryAsync<SectionMasterStatus>(
                "SELECT SectionName, SectionStatus FROM [Fvci].[ApplicationSectionStatus] WHERE UserId = @userId AND ApplicationId = @applicationId AND SectionName = @sectionName;",
                new { userId, applicationId, sectionName });
            return rows.FirstOrDefault();
        }

        /// <summary>
        /// Pairs each managing official with the detail row at the same position (a new row when
        /// there are fewer detail rows) and sets the result as the form's managing official rows.
        /// </summary>
        private static void regenerateMgmtOffLst(List<ManagingOfficial> managingOfficials, List<ManagingOfficialDetails> manOffDetails, ref RegistrationForm regForm)
        {
            var rows = new List<ManagingOfficialDetails>();
            for (int i = 0; i < managingOfficials.Count; i++)
            {
                var row = i < manOffDetails.Count && manOffDetails[i] != null ? manOffDetails[i] : new ManagingOfficialDetails();
                row.details = managingOfficials[i];
                rows.Add(row);
            }
            regForm.managingOfficialRows = rows;
        }

        private static void regenerateTaxResLst(List<TaxResidency> taxResidencies, ref RegistrationForm regForm)
        {
            regForm.taxResidencyRows = taxResidencies.Where(t => t != null).ToList();
        }

        private static void regenerateSaSmApplicantLst(List<InformationOfSaSmFvciApplicant> applicants, ref Application application)
        {
            application.InformationOfSaSmFvciApplicant = applicants.Where(a => a != null).ToList();
        }

        private static void regenerateSaSmApplicantLst(List<InformationOfSaSmFvciApplicant> applicants, DeclarationAndUndertakingForm declarationForm)
        {
            declarationForm.InformationOfSaSmFvciApplicant = applicants.Where(a => a != null).ToList();
        }

        private static void regenerateMaterialShareholdersLst(List<MaterialShareholderRow> materialShareholders, DeclarationAndUndertakingForm declarationForm)
        {
            declarationForm.MaterialShareholderRows = materialShareholders.Where(m => m != null).ToList();
        }

        /// <summary>
        /// The non-null owners; unless <paramref name="keepUnnamed"/> is set, owners without a name
        /// are dropped as well.
        /// </summary>
        private static List<BeneficialOwner> regenerateBeneficialOwnerLst(List<BeneficialOwner> beneficialOwners, bool keepUnnamed)
        {
            return beneficialOwners
                .Where(b => b != null && (keepUnnamed || !string.IsNullOrWhiteSpace(b.NameOfBeneficialOwner)))
                .ToList();
        }
    }
}
