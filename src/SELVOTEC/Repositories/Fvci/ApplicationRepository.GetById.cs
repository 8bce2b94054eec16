/*
 * Loads one FVCI application for a user and assembles it section by section: the base application
 * row, then personal, address, identity and proof, debit account, nominee and final-document
 * sections, each followed by its section status. Each section found is stored both as an object
 * and as a JSON string, and a section with no data is set to null. The form fields come from
 * GetApplicationByIdAsync and the KYC documents from a stored procedure. The two private country
 * helpers turn the address short codes into country master records.
 */
using Microsoft.Data.SqlClient;
using SELVOTEC.Base_Repo;
using SELVOTEC.Common;
using SELVOTEC.Data;
using SELVOTEC.Interfaces;
using SELVOTEC.Models.Application;
using SELVOTEC.Models.Fvci;
using SELVOTEC.Models.Common;

namespace SELVOTEC.Repositories.Fvci
{
    public partial class ApplicationRepository : SELVOTEC.Interfaces.IApplicationRepository
    {
        /// <summary>
        /// Returns null for a blank id or when no application row matches both userId and
        /// applicationId; any database or serialization exception is logged and rethrown.
        /// </summary>
        public async Task<Models.Application.Application?> GetFvciApplicationByIdAsync(int userId, string applicationId)
        {
            Models.Application.Application appInfo = new Models.Application.Application();
            Response response = new Response();
            try
            {
                // A null, empty or whitespace-only id skips every query and falls through to the
                // final return null.
                if (!string.IsNullOrWhiteSpace(applicationId))
                {
                    string safeApplicationId = applicationId.Replace("'", "''");
                    BaseRepo baseRepo = new BaseRepo(_dbContext);
                    appInfo.UserId = userId;
                    // The base row must match both the user and the application, so one user
                    // cannot load another user's application by id.
                    appInfo = await baseRepo.GetAsync<Models.Application.Application>($"SELECT * FROM [Fvci].[UserApplication] WHERE UserId = {userId} and ApplicationId = '{safeApplicationId}';");
                    // Without a base row none of the section queries run, so a caller never
                    // receives a partly filled application.
                    if (appInfo == null)
                    {
                        return null;
                    }
                    var personalDetail = await baseRepo.SelectAsync<PersonalDetail>($"SELECT * FROM [Fvci].[PersonalDetail] WHERE UserId = {userId} and ApplicationId = '{safeApplicationId}';");
                    // When a section has data, its object and its JSON form are set together, so
                    // the two always describe the same query result.
                    if (!ObjectHelper.IsNullOrEmpty(personalDetail))
                    {
                        appInfo.PersonalDetail = personalDetail;
                        appInfo.PersonalDetailJsonfile = new JsonServices().SerializeJson<PersonalDetail>(personalDetail);
                    }
                    else
                    {
                        appInfo.PersonalDetail = null;
                        appInfo.PersonalDetailJsonfile = null;
                    }
                    // The null-conditional leaves the status null when GetSectionMasterStatus
                    // returns no record for this section; each section below uses the same
                    // pattern.
                    appInfo.PersonalInformationStatus = (await GetSectionMasterStatus(userId, applicationId, ApplicationSectionMaster.Personal_Information.GetEnumDescription()))?.SectionStatus;
                    // A missing address row is replaced by a new instance, so
                    // ObjectHelper.IsNullOrEmpty alone decides the branch below.
                    var addressDetail = await baseRepo.GetAsync<FvciAddressDetails>($"SELECT * FROM [Fvci].[AddressDetails] WHERE UserId = {userId} and ApplicationId = '{safeApplicationId}';") ?? new FvciAddressDetails();
                    // Get Address Master Details on the behalf of short code/short name ..
                    if (!ObjectHelper.IsNullOrEmpty(addressDetail))
                    {
                        // A null short code is looked up as an empty string, and any lookup may
                        // leave its field null because the helpers return the first match or null.
                        addressDetail.Country_Data = await GetCountryMaster(addressDetail.Country ?? string.Empty);
                        addressDetail.PermAddrCountry_Data = await GetCountryMaster(addressDetail.PermAddrCountry ?? string.Empty);
                        // Nationality is resolved through the PAN country lookup, not the address
                        // country lookup used for the two address fields.
                        addressDetail.Nationality_Data = await GetPanCountryMaster(addressDetail.Nationality ?? string.Empty);
                        // The address is serialized only after the three country fields are
                        // filled, so the JSON includes the resolved country records.
                        appInfo.AddressDetails = addressDetail;
                        appInfo.AddressDetailJsonfile = new JsonServices().SerializeJson<FvciAddressDetails>(addressDetail);
                    }
                    else
                    {
                        appInfo.AddressDetails = null;
                        appInfo.AddressDetailJsonfile = null;
                    }
                    appInfo.AddressInformationStatus = (await GetSectionMasterStatus(userId, applicationId, ApplicationSectionMaster.Address_Information.GetEnumDescription()))?.SectionStatus;
                    // Only rows with IsActive = 1 are loaded, so deactivated identity and proof
                    // entries are left out of both the object and its JSON.
                    var identityDetails = await baseRepo.SelectAsync<FvciIdentityAndProofDetails>($"SELECT * FROM [Fvci].[IdentityAndProofDetails] WHERE UserId = {userId} and ApplicationId = '{safeApplicationId}' and IsActive = 1;");
                    if (!ObjectHelper.IsNullOrEmpty(identityDetails))
                    {
                        appInfo.IdentityAndProofDetails = identityDetails;
                        appInfo.IdentityAndProofDetailsJsonfile = new JsonServices().SerializeJson<List<FvciIdentityAndProofDetails>>(identityDetails);
                    }
                    else
                    {
                        appInfo.IdentityAndProofDetails = null;
                        appInfo.IdentityAndProofDetailsJsonfile = null;
                    }
                    appInfo.IdentityAndProofDetailsInformationStatus = (await GetSectionMasterStatus(userId, applicationId, ApplicationSectionMaster.Identity_Information.GetEnumDescription()))?.SectionStatus;


                    var debitDetails = await baseRepo.GetAsync<FvciDematDebitAccountDetails>($"SELECT * FROM Fvci.DematDebitAccountDetail WHERE userid={userId} and applicationid = '{safeApplicationId}';");
                    if (!ObjectHelper.IsNullOrEmpty(debitDetails))
                    {
                        appInfo.DebitAccountDetails = debitDetails;
                        appInfo.DebitAccountDetailsJsonfile = new JsonServices().SerializeJson<FvciDematDebitAccountDetails>(debitDetails);
                    }
                    else
                    {
                        appInfo.DebitAccountDetails = null;
                    }
                    appInfo.DebitAccountDetailsInformationStatus = (await GetSectionMasterStatus(userId, applicationId, ApplicationSectionMaster.Debit_Account.GetEnumDescription()))?.SectionStatus;


                    // As with identity details, only active nominee rows are loaded.
                    var nomineeDetails = await baseRepo.SelectAsync<FvciNomineeDetails>($"SELECT * FROM [Fvci].[NomineeDetails] Where UserId = {userId} and ApplicationId = '{safeApplicationId}' and IsActive=1;");
                    if (!ObjectHelper.IsNullOrEmpty(nomineeDetails))
                    {
                        appInfo.NomineeDetails = nomineeDetails;
                        appInfo.NomineeDetailsJsonfile = new JsonServices().SerializeJson<List<FvciNomineeDetails>>(nomineeDetails);
                    }
                    else
                    {
                        appInfo.NomineeDetails = null;
                        appInfo.NomineeDetailsJsonfile = null;
                    }
                    appInfo.NomineeDetailsInformationStatus = (await GetSectionMasterStatus(userId, applicationId, ApplicationSectionMaster.Nominee_Details.GetEnumDescription()))?.SectionStatus;

                    // Only active final-submission document rows are loaded; their status is read
                    // from the Documents section.
                    var documentDetail = await baseRepo.SelectAsync<FvciFinalSubmitDeclaration>($"SELECT * FROM [Fvci].[FinalSubmitDocuments] WHERE UserId = {userId} and ApplicationId = '{safeApplicationId}' and IsActive = 1;");
                    if (!ObjectHelper.IsNullOrEmpty(documentDetail))
                    {
                        appInfo.Document = documentDetail;
                        appInfo.DocumentJsonfile = new JsonServices().SerializeJson<List<FvciFinalSubmitDeclaration>>(documentDetail);
                    }
                    else
                    {
                        appInfo.Document = null;
                        appInfo.DocumentJsonfile = null;
                    }
                    appInfo.DocumentInformationStatus = (await GetSectionMasterStatus(userId, applicationId, ApplicationSectionMaster.Documents.GetEnumDescription()))?.SectionStatus;
                    // The four form fields are copied from the application record that
                    // GetApplicationByIdAsync loads by applicationId alone, without the userId
                    // filter.
                    var form = await GetApplicationByIdAsync(applicationId);
                    (appInfo.ekycForm, appInfo.registrationForm, appInfo.declarationAndUndertakingForm, appInfo.anextureForm) = (form.ekycForm, form.registrationForm, form.declarationAndUndertakingForm, form.anextureForm);
                    // The unescaped applicationId is sent here as the @ApplicationId parameter
                    // rather than placed in the SQL text.
                    appInfo.fvciKycDocument = (await _dbContext.QueryAsync<FvciKycDocument>("exec sp_GetKycDocuments @ApplicationId", new { ApplicationId = applicationId })).ToList();
                    return appInfo;
                }
                else
                {
                    response.Status = false;
                    response.Message = ApplicationConstants.NoResponseFound;
                }
            }
            catch (Exception ex)
            {
                // A failure is not a missing application: it goes to the caller, which answers 500.
                _logger.LogError(ex, "Error fetching application {ApplicationId} for user {UserId}", applicationId, userId);
                throw;
            }
            // Reached only for a blank applicationId, so the caller gets the same null as for an
            // application that does not exist.
            return null;
        }

        /// <summary>
        /// Get Country Master on the behalf of Short Code.
        /// </summary>
        /// <param name="short_code"></param>
        /// <returns></returns>
        private async Task<CountryMaster?> GetCountryMaster(string short_code)
        {
            // Looks up a country by its short code and returns the first matching row, or null
            // when none matches, for example for the empty code used when an address field is
            // null.
            var countryMaster = (await _dbContext.QueryAsync<CountryMaster>("sp_GetCountryByShortCode", new { short_code })).FirstOrDefault();
            return countryMaster;
        }
        /// <summary>
        /// Get Country Master at Pancard level.
        /// </summary>
        /// <param name="short_code"></param>
        /// <returns></returns>
        private async Task<CountryMaster?> GetPanCountryMaster(string short_code)
        {
            // Same lookup shape as GetCountryMaster, but through the PAN-level country procedure,
            // which is used only for nationality.
            var countryMaster = (await _dbContext.QueryAsync<CountryMaster>("sp_GetCountryPanByShortCode", new { short_code })).FirstOrDefault();
            return countryMaster;
        }
    }
}
