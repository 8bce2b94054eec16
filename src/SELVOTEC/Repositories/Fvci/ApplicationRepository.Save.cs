/*
 * Saves one FVCI application, made of nested form sections, through a series of stored-procedure
 * calls and returns the id it was stored under. The master record is written first, and the id
 * read back from its output parameter keys every later call. The eKYC, registration, declaration
 * and annexure sections, and most of their sub-parts, are sent only when they are non-null, one
 * awaited call at a time. Repeating rows mostly get one upsert per row; the SaSm applicant list is
 * cleared and rewritten, and each signatory's generated id keys its owner rows. Any exception is
 * logged and rethrown as InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using SELVOTEC.Interfaces;
using SELVOTEC.Models;
using SELVOTEC.Models.Application;
using SELVOTEC.Models.Fvci;

namespace SELVOTEC.Repositories.Fvci
{
    public partial class ApplicationRepository : IApplicationRepository
    {
        /// <summary>
        /// The userId and permissions arguments are used only for the one-application check. The
        /// master record takes its own user from the application object, and the return value is
        /// application.ApplicationId as it stands after the master save.
        /// </summary>
        public async Task<string> SaveFvciApplicationAsync(Models.Application.Application application, int userId, List<string> permissions)
        {
            // All of the work, the permission check included, sits inside this try. Any exception
            // raised here leaves through the catch at the end as an InvalidOperationException
            // carrying the original message.
            try
            {
                // The one-application limit applies only to callers who hold this permission name.
                // For anyone else the lookup below never runs, and the save goes ahead however
                // many applications the user already has.
                if (permissions.Contains("create_one_fvci_application"))
                {
                    // Loads the applications already stored for the userId argument. Only their
                    // ApplicationId values are compared below, and an empty result passes the
                    // check.
                    var applications = (await _dbContext.QueryAsync<FvciApplicationMaster>(
                    "sp_GetFvciApplicationsByUserId",
                    new
                    {
                        UserId = userId
                    }
                    )).ToList();
                    // Saving the user's own existing application again is an update, not another one.
                    if (applications.Any(existing => existing.ApplicationId != application?.ApplicationId))
                    {
                        // Trace: a user who owns only A1 may resave A1, but a submission with no
                        // id or with id B2 reaches this throw. A user who owns A1 and A2 is
                        // refused even when resaving A1, because A2 differs. The catch below
                        // rewraps the message with the "Error saving or updating: " prefix.
                        throw new InvalidOperationException("Already Form Exist you can't create another");
                    }
                }





                // The master record must be saved before any section. Every later call is keyed on
                // the ApplicationId that this block writes back onto the application.
                if (application != null)
                {


                    // The procedure is named without a schema and runs as a stored procedure. The
                    // DynamicParameters bag is used here instead of an anonymous object because
                    // the call needs an output parameter.
                    var sp = "SaveFvciApplication";
                    var parameters = new DynamicParameters();
                    // A null, empty or whitespace-only id is sent as null, so "   " and "" are
                    // treated the same as no id. The procedure then reports the id through the
                    // output parameter.
                    parameters.Add("@ApplicationId", string.IsNullOrWhiteSpace(application.ApplicationId) ? null : application.ApplicationId);
                    // The user stored on the master record comes from application.UserId, not from
                    // the userId argument used for the lookup above.
                    parameters.Add("@UserId", application.UserId);
                    parameters.Add("@FvciRegistrationNumber", application.FvciRegistrationNumber);
                    // Both timestamps are passed exactly as the caller supplied them. This method
                    // sets neither of them.
                    parameters.Add("@CreatedAt", application.CreatedAt);
                    parameters.Add("@UpdatedAt", application.UpdatedAt);
                    parameters.Add("@Status", application.Status);
                    // The output parameter is declared as a string of at most 255 characters, so
                    // the id the procedure returns must fit in that size.
                    parameters.Add("@GeneratedApplicationId", dbType: DbType.String, direction: ParameterDirection.Output, size: 255);
                    // Output parameters are filled only after this awaited call completes, which
                    // is why the id is read on the next step and not earlier.
                    await _dbContext.ExecuteAsync(sp, parameters, commandType: CommandType.StoredProcedure);

                    // The id read back replaces whatever the caller sent, even for an existing
                    // application. This value is what every section below sends and what the
                    // method finally returns.
                    application.ApplicationId = parameters.Get<string>("@GeneratedApplicationId");

                }


                // eKYC block: the main eKYC row goes first, then each sub-part that is non-null,
                // all keyed on the same ApplicationId.
                if (application.ekycForm != null)
                {
                    var ekyc = application.ekycForm;
                    // Every parameter in this bag is given an explicit DbType, so the values are
                    // sent as strings, dates or a boolean rather than with types inferred from the
                    // model.
                    var ekycParameters = new DynamicParameters();
                    ekycParameters.Add("@ApplicationId", application.ApplicationId, DbType.String);
                    ekycParameters.Add("@Name", ekyc.Name, DbType.String);
                    ekycParameters.Add("@DateOfIncorporation", ekyc.DateOfIncorporation, DbType.DateTime);
                    ekycParameters.Add("@DateOfCommencement", ekyc.DateOfCommencement, DbType.DateTime);
                    ekycParameters.Add("@PlaceOfIncorporation", ekyc.PlaceOfIncorporation, DbType.String);
                    // For country fields only the short_code of the selected country object is
                    // sent. A missing country object sends null rather than failing.
                    ekycParameters.Add("@CountryOfIncorporation", ekyc.CountryOfIncorporation?.short_code, DbType.String);
                    ekycParameters.Add("@CountryCodeOfIncorporation", ekyc.CountryCodeOfIncorporation?.short_code, DbType.String);
                    ekycParameters.Add("@LegalForm", ekyc.LegalForm, DbType.String);
                    ekycParameters.Add("@LEI", ekyc.LEI, DbType.String);
                    ekycParameters.Add("@SameAsAbove", ekyc.SameAsAbove, DbType.Boolean);
                    ekycParameters.Add("@CommunicationAddress", ekyc.CommunicationAddress, DbType.String);
                    ekycParameters.Add("@UltimateBeneficialOwner", ekyc.ultimateBeneficialOwner, DbType.String);
                    ekycParameters.Add("@UltimateBeneficialOwnerHolding", ekyc.ultimateBeneficialOwnerHolding, DbType.String);
                    ekycParameters.Add("@BeneficialOwnership", ekyc.beneficialOwnership, DbType.String);
                    ekycParameters.Add("@ProofOfIdentity", ekyc.proofOfIdentity, DbType.String);
                    ekycParameters.Add("@ProofOfAddress", ekyc.proofOfAddress, DbType.String);
                    ekycParameters.Add("@Date", ekyc.Date, DbType.DateTime);
                    ekycParameters.Add("@TypeOfEntity", ekyc.TypeOfEntity, DbType.String);
                    ekycParameters.Add("@SelectedCity", ekyc.SelectedCity, DbType.String);
                    ekycParameters.Add("@PoliticallyExposed", ekyc.PoliticallyExposed, DbType.String);
                    ekycParameters.Add("@RelatedToPoliticallyExposed", ekyc.RelatedToPoliticallyExposed, DbType.String);

                    // Writes the flat eKYC fields in a single call. The sub-sections below are
                    // separate procedure calls and are skipped individually when absent.
                    await _dbContext.ExecuteAsync("Upsert_Ekyc", ekycParameters, commandType: CommandType.StoredProcedure);

                    // Tax residency rows are upserted one call per row. No delete is issued, so
                    // this method never removes a stored row that has dropped out of the list.
                    if (ekyc.taxResidencyRows != null && ekyc.taxResidencyRows.Any())
                    {
                        foreach (var tax in ekyc.taxResidencyRows)
                        {
                            // With an anonymous object, each property name becomes the name of the
                            // procedure parameter, so renaming a property here changes which
                            // parameter receives the value.
                            var p = new
                            {
                                ApplicationId = application.ApplicationId,
                                TrcNo = tax.TRCNo,
                                Country = tax.Country?.short_code
                            };

                            await _dbContext.ExecuteAsync("Upsert_TaxResidency", p, commandType: CommandType.StoredProcedure);
                        }
                    }

                    // The other-name radio choice and its text field are sent together in one call
                    // whenever the sub-object exists.
                    if (ekyc.applicantOtherName != null)
                    {
                        var p = new
                        {
                            ApplicationId = application.ApplicationId,
                            OtherNameRadio = ekyc.applicantOtherName.OtherNameRadio,
                            OtherNameField = ekyc.applicantOtherName.OtherNameField
                        };

                        await _dbContext.ExecuteAsync("Upsert_ApplicantOtherName", p, commandType: CommandType.StoredProcedure);
                    }

                    // Registered office address, keyed on ApplicationId. Only the country is
                    // reduced to its short code; the other address parts are sent as they are.
                    if (ekyc.registeredOffice != null)
                    {
                        var ro = ekyc.registeredOffice;
                        var p = new
                        {
                            ApplicationId = application.ApplicationId,
                            RegisteredFlatNum = ro.RegisteredFlatNum,
                            RegisteredBuildingName = ro.RegisteredBuildingName,
                            RegisteredCountryName = ro.RegisteredCountryName?.short_code,
                            RegisteredRoadName = ro.RegisteredRoadName,
                            RegisteredAreaName = ro.RegisteredAreaName,
                            RegisteredTownName = ro.RegisteredTownName,
                            RegisteredZipName = ro.RegisteredZipName,
                            RegisteredStateName = ro.RegisteredStateName,
                            NotApplicableResidence = ro.NotApplicableResidence
                        };

                        await _dbContext.ExecuteAsync("Upsert_RegisteredOffice", p, commandType: CommandType.StoredProcedure);
                    }

                    // Foreign office address, following the same shape and country handling as the
                    // registered office above.
                    if (ekyc.foreignOffice != null)
                    {
                        var fo = ekyc.foreignOffice;
                        var p = new
                        {
                            ApplicationId = application.ApplicationId,
                            ForeignFlatNum = fo.ForeignFlatNum,
                            ForeignBuildingName = fo.ForeignBuildingName,
                            ForeignCountryName = fo.ForeignCountryName?.short_code,
                            ForeignRoadName = fo.ForeignRoadName,
                            ForeignAreaName = fo.ForeignAreaName,
                            ForeignTownName = fo.ForeignTownName,
                            ForeignZipName = fo.ForeignZipName,
                            ForeignStateName = fo.ForeignStateName,
                            NotApplicableForeignOffice = fo.NotApplicableForeignOffice
                        };

                        await _dbContext.ExecuteAsync("Upsert_ForeignOffice", p, commandType: CommandType.StoredProcedure);
                    }

                    // Office-in-India block. It sends the radio choice alongside the address
                    // fields and the not-applicable flag.
                    if (ekyc.officeInIndia != null)
                    {
                        var oi = ekyc.officeInIndia;
                        var p = new
                        {
                            ApplicationId = application.ApplicationId,
                            OfficeInIndiaRadio = oi.OfficeInIndiaRadio,
                            IndianFlatNum = oi.IndianFlatNum,
                            IndianBuildingName = oi.IndianBuildingName,
                            IndianCountryName = oi.IndianCountryName?.short_code,
                            IndianRoadName = oi.IndianRoadName,
                            IndianAreaName = oi.IndianAreaName,
                            IndianTownName = oi.IndianTownName,
                            IndianZipName = oi.IndianZipName,
                            IndianStateName = oi.IndianStateName,
                            NotApplicableIndOffice = oi.NotApplicableIndOffice
                        };

                        await _dbContext.ExecuteAsync("Upsert_OfficeInIndia", p, commandType: CommandType.StoredProcedure);
                    }

                    // When contactDetails exists, all six phone and fax calls are made even if
                    // some of their sub-objects are null. A missing sub-object sends null country
                    // code, area code and number through the ?. chains.
                    if (ekyc.contactDetails != null)
                    {
                        // All six phone and fax entries go through the same procedure. The type
                        // string ("registered", "office", "indianOffice" and the three fax
                        // variants) is the only thing that tells the rows apart.
                        var registeredPhone = new
                        {
                            ApplicationId = application.ApplicationId,
                            type = "registered",
                            CountryCode = ekyc.contactDetails.registered?.CountryCode?.short_code,
                            AreaCode = ekyc.contactDetails.registered?.AreaCode,
                            Number = ekyc.contactDetails.registered?.Number
                        };

                        var officePhone = new
                        {
                            ApplicationId = application.ApplicationId,
                            type = "office",
                            CountryCode = ekyc.contactDetails.office?.CountryCode?.short_code,
                            AreaCode = ekyc.contactDetails.office?.AreaCode,
                            Number = ekyc.contactDetails.office?.Number
                        };

                        var indianOfficePhone = new
                        {
                            ApplicationId = application.ApplicationId,
                            type = "indianOffice",
                            CountryCode = ekyc.contactDetails.indianOffice?.CountryCode?.short_code,
                            AreaCode = ekyc.contactDetails.indianOffice?.AreaCode,
                            Number = ekyc.contactDetails.indianOffice?.Number
                        };

                        var registeredFax = new
                        {
                            ApplicationId = application.ApplicationId,
                            type = "registeredFax",
                            CountryCode = ekyc.contactDetails.registeredFax?.CountryCode?.short_code,
                            AreaCode = ekyc.contactDetails.registeredFax?.AreaCode,
                            Number = ekyc.contactDetails.registeredFax?.Number
                        };

                        var officeFax = new
                        {
                            ApplicationId = application.ApplicationId,
                            type = "officeFax",
                            CountryCode = ekyc.contactDetails.officeFax?.CountryCode?.short_code,
                            AreaCode = ekyc.contactDetails.officeFax?.AreaCode,
                            Number = ekyc.contactDetails.officeFax?.Number
                        };

                        var indianOfficeFax = new
                        {
                            ApplicationId = application.ApplicationId,
                            type = "indianOfficeFax",
                            CountryCode = ekyc.contactDetails.indianOfficeFax?.CountryCode?.short_code,
                            AreaCode = ekyc.contactDetails.indianOfficeFax?.AreaCode,
                            Number = ekyc.contactDetails.indianOfficeFax?.Number
                        };

                        // Mobile, email and website are single values that are not tied to any
                        // type tag, so they go to a separate procedure.
                        var contactInfo = new
                        {
                            ApplicationId = application.ApplicationId,
                            MobileNumber = ekyc.contactDetails.MobileNumber,
                            EmailId = ekyc.contactDetails.EmailId,
                            Website = ekyc.contactDetails.Website
                        };

                        // The six typed entries are sent one after another in a fixed order, and
                        // the mobile, email and website call comes last.
                        await _dbContext.ExecuteAsync("Upsert_ContactInfo", registeredPhone, commandType: CommandType.StoredProcedure);
                        await _dbContext.ExecuteAsync("Upsert_ContactInfo", officePhone, commandType: CommandType.StoredProcedure);
                        await _dbContext.ExecuteAsync("Upsert_ContactInfo", indianOfficePhone, commandType: CommandType.StoredProcedure);
                        await _dbContext.ExecuteAsync("Upsert_ContactInfo", registeredFax, commandType: CommandType.StoredProcedure);
                        await _dbContext.ExecuteAsync("Upsert_ContactInfo", officeFax, commandType: CommandType.StoredProcedure);
                        await _dbContext.ExecuteAsync("Upsert_ContactInfo", indianOfficeFax, commandType: CommandType.StoredProcedure);
                        await _dbContext.ExecuteAsync("Upsert_ContactDetails", contactInfo, commandType: CommandType.StoredProcedure);
                    }

                    // Single investment manager stored under the eKYC section. The annexure's
                    // Managers list below has the same fields but goes to a different procedure.
                    if (ekyc.investmentManager != null)
                    {
                        var im = ekyc.investmentManager;
                        var p = new
                        {
                            ApplicationId = application.ApplicationId,
                            NameOfEntity = im.NameOfEntity,
                            TypeOfEntity = im.TypeOfEntity,
                            Country = im.Country?.short_code,
                            TelephoneNumber = im.TelephoneNumber,
                            FaxNumber = im.FaxNumber,
                            EmailId = im.EmailId
                        };

                        await _dbContext.ExecuteAsync("Upsert_InvestmentManager", p, commandType: CommandType.StoredProcedure);
                    }

                    // Compliance officer contact fields, sent in one call keyed on ApplicationId.
                    if (ekyc.complianceOfficerInfo != null)
                    {
                        var co = ekyc.complianceOfficerInfo;
                        var p = new
                        {
                            ApplicationId = application.ApplicationId,
                            ComplianceOfficerInfoName = co.ComplianceOfficerInfoName,
                            ComplianceOfficerInfoJob = co.ComplianceOfficerInfoJob,
                            ComplianceOfficerInfoMobile = co.ComplianceOfficerInfoMobile,
                            ComplianceOfficerInfoFax = co.ComplianceOfficerInfoFax,
                            ComplianceOfficerInfoEmail = co.ComplianceOfficerInfoEmail
                        };

                        await _dbContext.ExecuteAsync("Upsert_ComplianceOfficerInfo", p, commandType: CommandType.StoredProcedure);
                    }

                    // Applicant type name plus the free-text other-entity value, sent together.
                    if (ekyc.applicantType != null)
                    {
                        var at = ekyc.applicantType;
                        var p = new
                        {
                            ApplicationId = application.ApplicationId,
                            ApplicantTypeName = at.ApplicantTypeName,
                            ApplicantTypeOtherEntity = at.ApplicantTypeOtherEntity
                        };

                        await _dbContext.ExecuteAsync("Upsert_ApplicantType", p, commandType: CommandType.StoredProcedure);
                    }

                    // Income details. IncomeSource is a collection in the model, but the procedure
                    // receives it as one string.
                    if (ekyc.incomeDetails != null)
                    {
                        var inc = ekyc.incomeDetails;
                        // IncomeSource is joined with commas: ["Salary","Business"] becomes
                        // "Salary,Business", and a null collection is sent as null.
                        var p = new
                        {
                            ApplicationId = application.ApplicationId,
                            BusinessCode = inc.BusinessCode,
                            AnnualIncome = inc.AnnualIncome,
                            AssetLess = inc.AssetLess,
                            AsOnDate = inc.AsOnDate,
                            IncomeSource = inc.IncomeSource != null ? string.Join(",", inc.IncomeSource) : null
                        };

                        await _dbContext.ExecuteAsync("Upsert_IncomeDetails", p, commandType: CommandType.StoredProcedure);
                    }

                    // Managing officials are upserted one call per row, keyed only on
                    // ApplicationId. No delete is issued for rows that have left the list.
                    if (ekyc.managingOfficialRows != null && ekyc.managingOfficialRows.Any())
                    {
                        foreach (var mo in ekyc.managingOfficialRows)
                        {
                            // Null entries in the list are skipped, so one empty slot does not
                            // stop the remaining rows from being saved.
                            if (mo == null) continue;

                            // Each non-null row must carry its details object, because the
                            // parameters below are read from it directly.
                            var d = mo.details;

                            var p = new
                            {
                                ApplicationId = application.ApplicationId,
                                GovernmentIdNumber = d.GovernmentIdNumber,
                                NameAndAddress = d.NameAndAddress,
                                DateOfBirth = d.DateOfBirth,
                                TaxResidencyJurisdiction = d.TaxResidencyJurisdiction?.short_code,
                                Nationality = d.Nationality?.short_code,
                                ActingAsGroupDetails = d.ActingAsGroupDetails,
                                BoGroupShareholding = d.BoGroupShareholding
                            };

                            await _dbContext.ExecuteAsync("Upsert_ManagingOfficial", p, commandType: CommandType.StoredProcedure);
                        }
                    }
                }


                // Registration form block: the main row first, then each sub-object that is
                // present, all keyed on ApplicationId.
                if (application.registrationForm != null)
                {


                    var rf = application.registrationForm;

                    // RegulatoryAuthorityCountry is passed as it stands on the form, unlike the
                    // other country fields in this method, which send only short_code.
                    var p = new
                    {
                        ApplicationId = application.ApplicationId,
                        ProvidedValidForm = rf.ProvidedValidForm,
                        RegulatoryAuthorityName = rf.RegulatoryAuthorityName,
                        RegulatoryAuthorityCountry = rf.RegulatoryAuthorityCountry,
                        RegulatoryAuthorityWebsite = rf.RegulatoryAuthorityWebsite,
                        RegulatoryAuthorityRegNumber = rf.RegulatoryAuthorityRegNumber,
                        RegulatoryAuthorityCategory = rf.RegulatoryAuthorityCategory,
                        DdpRegistrationNumber = rf.DdpRegistrationNumber,
                        CustodianRegistrationNumber = rf.CustodianRegistrationNumber,
                        DpRegistrationNumber = rf.DpRegistrationNumber,
                        SelectedCity = rf.SelectedCity,
                        HasOtherEntity = rf.HasOtherEntity,
                        OtherEntityDetails = rf.OtherEntityDetails
                    };

                    // This call runs on its own connection from CreateConnection. The using block
                    // disposes that connection once the awaited call finishes, whereas most other
                    // calls go through _dbContext.ExecuteAsync.
                    using (var connection = _dbContext.CreateConnection())
                    {
                        await connection.ExecuteAsync("Upsert_RegistrationForm", p, commandType: CommandType.StoredProcedure);
                    }

                    // Custodian name, value and registration number are sent on a separately
                    // created and disposed connection, like the main registration row.
                    if (application.registrationForm.CustodianName != null)
                    {
                        var cn = application.registrationForm.CustodianName;

                        var p2 = new
                        {
                            ApplicationId = application.ApplicationId,
                            Name = cn.Name,
                            Value = cn.Value,
                            RegistrationNumber = cn.RegistrationNumber
                        };

                        using (var connection = _dbContext.CreateConnection())
                        {
                            await connection.ExecuteAsync("sp_Upsert_CustodianInfo", p2, commandType: CommandType.StoredProcedure);
                        }
                    }

                    // DDP selection: name, value, registration number and DdpId are sent together.
                    if (application.registrationForm.DdpName != null)
                    {
                        var p2 = new
                        {
                            ApplicationId = application.ApplicationId,
                            Name = application.registrationForm.DdpName.Name,
                            Value = application.registrationForm.DdpName.Value,
                            RegistrationNumber = application.registrationForm.DdpName.RegistrationNumber,
                            DdpId = application.registrationForm.DdpName.DdpId
                        };

                        await _dbContext.ExecuteAsync("sp_Upsert_DdpInfo", p2, commandType: CommandType.StoredProcedure);
                    }

                    // The designated bank address is written first. Its bank-name sub-object is
                    // written only when present, through a second procedure.
                    if (application.registrationForm.DesignatedBank != null)
                    {
                        var p2 = new
                        {
                            ApplicationId = application.ApplicationId,
                            DesignatedBankAddress = application.registrationForm.DesignatedBank.DesignatedBankAddress,
                        };

                        await _dbContext.ExecuteAsync("sp_Upsert_DesignatedBank", p2, commandType: CommandType.StoredProcedure);

                        // The bank name row carries its own address field, separate from
                        // DesignatedBankAddress above.
                        if (application.registrationForm.DesignatedBank.DesignatedBankName != null)
                        {
                            var p3 = new
                            {
                                ApplicationId = application.ApplicationId,
                                Name = application.registrationForm.DesignatedBank.DesignatedBankName.Name,
                                Value = application.registrationForm.DesignatedBank.DesignatedBankName.Value,
                                Address = application.registrationForm.DesignatedBank.DesignatedBankName.Address,
                            };

                            await _dbContext.ExecuteAsync("sp_Upsert_DesignatedBankName", p3, commandType: CommandType.StoredProcedure);
                        }
                    }

                    // Disciplinary history radio choice plus its explanatory text.
                    if (application.registrationForm.DisciplinaryHistory != null)
                    {
                        var p3 = new
                        {
                            ApplicationId = application.ApplicationId,
                            DisciplinaryHistoryRadio = application.registrationForm.DisciplinaryHistory.DisciplinaryHistoryRadio,
                            DisciplinaryHistoryText = application.registrationForm.DisciplinaryHistory.DisciplinaryHistoryText,
                        };

                        await _dbContext.ExecuteAsync("sp_Upsert_DisciplinaryHistory", p3, commandType: CommandType.StoredProcedure);
                    }

                    // DP selection. It has the same shape as the DDP call, including a DdpId
                    // field, but goes to a different procedure.
                    if (application.registrationForm.DpName != null)
                    {
                        var p2 = new
                        {
                            ApplicationId = application.ApplicationId,
                            Name = application.registrationForm.DpName.Name,
                            Value = application.registrationForm.DpName.Value,
                            RegistrationNumber = application.registrationForm.DpName.RegistrationNumber,
                            DdpId = application.registrationForm.DpName.DdpId,
                        };

                        await _dbContext.ExecuteAsync("sp_Upsert_DpInfo", p2, commandType: CommandType.StoredProcedure);
                    }

                    // PAN radio choice and number are sent together when the sub-object exists.
                    if (application.registrationForm.HasPan != null)
                    {
                        var p2 = new
                        {
                            ApplicationId = application.ApplicationId,
                            HasPanRadio = application.registrationForm.HasPan.HasPanRadio,
                            HasPanNumber = application.registrationForm.HasPan.HasPanNumber,
                        };

                        await _dbContext.ExecuteAsync("sp_Upsert_HasPan", p2, commandType: CommandType.StoredProcedure);
                    }

                    // Only the radio choice is sent here; the individual prior-association rows
                    // follow in their own loop.
                    if (application.registrationForm.PriorAssociation != null)
                    {
                        var p2 = new
                        {
                            ApplicationId = application.ApplicationId,
                            PriorAssociationRadio = application.registrationForm.PriorAssociation.PriorAssociationRadio,
                        };

                        await _dbContext.ExecuteAsync("sp_Upsert_PriorAssociation", p2, commandType: CommandType.StoredProcedure);
                    }

                    // Prior-association rows are upserted one by one. Rows without a
                    // RegistrationPeriod are skipped entirely, and no delete is issued.
                    if (application.registrationForm.PriorAssiciationRows != null && application.registrationForm.PriorAssiciationRows.Any())
                    {
                        foreach (var row in application.registrationForm.PriorAssiciationRows)
                        {
                            // RegistrationPeriod must hold at least two entries when present.
                            // Index 0 becomes FromDate and index 1 becomes ToDate, so a period
                            // [start, end] maps to FromDate = start and ToDate = end.
                            if (row.RegistrationPeriod != null)
                            {
                                var p2 = new
                                {
                                    ApplicationId = application.ApplicationId,
                                    SebiRegNumber = row.SebiRegNumber,
                                    EntityName = row.EntityName,
                                    RegistrationType = row.RegistrationType,
                                    FromDate = row.RegistrationPeriod[0],
                                    ToDate = row.RegistrationPeriod[1],
                                };

                                await _dbContext.ExecuteAsync("sp_Upsert_PriorAssociationRow", p2, commandType: CommandType.StoredProcedure);
                            }
                        }
                    }

                    // Global custodian details. Only the country field is reduced to short_code.
                    if (application.registrationForm.ThroughGlobalCustodian != null)
                    {
                        var p3 = new
                        {
                            ApplicationId = application.ApplicationId,
                            ThroughGlobalCustodianRadio = application.registrationForm.ThroughGlobalCustodian.ThroughGlobalCustodianRadio,
                            ThroughGlobalCustodianName = application.registrationForm.ThroughGlobalCustodian.ThroughGlobalCustodianName,
                            ThroughGlobalCustodianAddress = application.registrationForm.ThroughGlobalCustodian.ThroughGlobalCustodianAddress,
                            ThroughGlobalCustodianRegistration = application.registrationForm.ThroughGlobalCustodian.ThroughGlobalCustodianRegistration,
                            ThroughGlobalCustodianCountry = application.registrationForm.ThroughGlobalCustodian.ThroughGlobalCustodianCountry?.short_code,
                        };

                        await _dbContext.ExecuteAsync("sp_Upsert_ThroughGlobalCustodian", p3, commandType: CommandType.StoredProcedure);
                    }
                }


                // Declaration and undertaking fields, signature included, are sent in one call.
                if (application.declarationAndUndertakingForm != null)
                {
                    var p = new
                    {
                        ApplicationId = application.ApplicationId,
                        Name = application.declarationAndUndertakingForm.Name,
                        Capacity = application.declarationAndUndertakingForm.Capacity,
                        Place = application.declarationAndUndertakingForm.Place,
                        Date = application.declarationAndUndertakingForm.Date,
                        NameOfSignatory = application.declarationAndUndertakingForm.NameOfSignatory,
                        DesignationOfSignatory = application.declarationAndUndertakingForm.DesignationOfSignatory,
                        DateOfSignature = application.declarationAndUndertakingForm.DateOfSignature,
                        Signature = application.declarationAndUndertakingForm.Signature,
                    };

                    // Like the main registration row, this call uses a connection created here and
                    // disposed when the using block ends.
                    using (var connection = _dbContext.CreateConnection())
                    {
                        await connection.ExecuteAsync("sp_UpsertDeclarationAndUndertaking", p, commandType: CommandType.StoredProcedure);
                    }
                }


                // Annexure block: the flat fields first, then each optional sub-part and row list,
                // all keyed on ApplicationId.
                if (application.anextureForm != null)
                {
                    var p = new
                    {
                        ApplicationId = application.ApplicationId,
                        IntermediateMaterial = application.anextureForm.IntermediateMaterial,
                        EntityHolding = application.anextureForm.EntityHolding,
                        NoEntityHolding = application.anextureForm.NoEntityHolding,
                        BeneficialOwnership = application.anextureForm.BeneficialOwnership
                    };


                    // The procedure name marks this as the draft annexure upsert. It covers only
                    // the four flat fields above.
                    await _dbContext.ExecuteAsync("UpsertDraftAnextureForm", p, commandType: CommandType.StoredProcedure);

                    // Segregated portfolio radio choice and text.
                    if (application.anextureForm.SeggregatedPortfolio != null)
                    {
                        var p2 = new
                        {
                            ApplicationId = application.ApplicationId,
                            SeggregatedPortfolioRadio = application.anextureForm.SeggregatedPortfolio.SeggregatedPortfolioRadio,
                            SeggregatedPortfolioText = application.anextureForm.SeggregatedPortfolio.SeggregatedPortfolioText,
                        };

                        await _dbContext.ExecuteAsync("UpsertSegregatedPortfolio", p2, commandType: CommandType.StoredProcedure);
                    }

                    // Bank declaration radio choice and text.
                    if (application.anextureForm.BankDeclaration != null)
                    {
                        var p2 = new
                        {
                            ApplicationId = application.ApplicationId,
                            BankDeclarationRadio = application.anextureForm.BankDeclaration.BankDeclarationRadio,
                            BankDeclarationText = application.anextureForm.BankDeclaration.BankDeclarationText,
                        };

                        await _dbContext.ExecuteAsync("UpsertBankDeclaration", p2, commandType: CommandType.StoredProcedure);
                    }

                    // Consent intermediary contact fields: a name, up to three emails and a mobile
                    // number.
                    if (application.anextureForm.ConsentIntermediary != null)
                    {
                        var p3 = new
                        {
                            ApplicationId = application.ApplicationId,
                            ConsentIntermediaryRadio = application.anextureForm.ConsentIntermediary.ConsentIntermediaryRadio,
                            ConsentIntermediaryName = application.anextureForm.ConsentIntermediary.ConsentIntermediaryName,
                            ConsentIntermediaryEmail1 = application.anextureForm.ConsentIntermediary.ConsentIntermediaryEmail1,
                            ConsentIntermediaryEmail2 = application.anextureForm.ConsentIntermediary.ConsentIntermediaryEmail2,
                            ConsentIntermediaryEmail3 = application.anextureForm.ConsentIntermediary.ConsentIntermediaryEmail3,
                            ConsentIntermediaryMobile = application.anextureForm.ConsentIntermediary.ConsentIntermediaryMobile,
                        };

                        await _dbContext.ExecuteAsync("UpsertConsentIntermediary", p3, commandType: CommandType.StoredProcedure);
                    }
                    
                    // This list is replaced as a whole, but only when it has at least one row. A
                    // null or empty list issues no delete, so the rows already stored stay as they
                    // are.
                    if (application.anextureForm.InformationOfSaSmFvciApplicant != null && application.anextureForm.InformationOfSaSmFvciApplicant.Any())
                    {
                        // Clears every stored row for this application before the inserts below.
                        // Without this step, resaving the same list would add duplicate rows for
                        // each entry.
                        await _dbContext.ExecuteAsync("DeleteFvciInformationOfSaSmFvciApplicant", new { ApplicationId = application.ApplicationId }, commandType: CommandType.StoredProcedure);
                        // After the delete, each row is written fresh, so the stored set ends up
                        // matching this list exactly.
                        foreach (var row in application.anextureForm.InformationOfSaSmFvciApplicant)
                        {
                            var p2 = new
                            {
                                ApplicationId = application.ApplicationId,
                                Name = row.Name,
                                RelationWithApplicant = row.RelationWithApplicant,
                                Pan = row.Pan,
                                Nationatlity = row.Nationatlity?.short_code,
                                DateOfBirth = row.DateOfBirth,
                                ResidentialAddress = row.ResidentialAddress,
                                IdentityDocNumber = row.IdentityDocNumber,
                            };

                            await _dbContext.ExecuteAsync("UpsertInformationOfSaSmFvciApplicant", p2, commandType: CommandType.StoredProcedure);
                        }
                    }
                    
                    // Each signatory is saved first and then owner rows are attached to it. Both
                    // loops are needed because owner rows reference the signatory, not the
                    // application.
                    if (application.anextureForm.SignatoryRows != null && application.anextureForm.SignatoryRows.Any())
                    {
                        foreach (var signatory in application.anextureForm.SignatoryRows)
                        {
                            // A new parameter bag is built for every signatory, so the output
                            // SignatoryId from one row never carries over into the next.
                            var parameters = new DynamicParameters();
                            parameters.Add("ApplicationId", application.ApplicationId);
                            // The signatory's Details entries are stored as one comma-joined
                            // string: ["A","B"] becomes "A,B".
                            parameters.Add("Details", string.Join(",", signatory.Details));
                            // The procedure returns the signatory's id through this Int32 output
                            // parameter.
                            parameters.Add("SignatoryId", dbType: DbType.Int32, direction: ParameterDirection.Output);

                            await _dbContext.ExecuteAsync("UpsertSignatory", parameters, commandType: CommandType.StoredProcedure);
                            // Read only after the awaited call has completed. This id is the sole
                            // key that links the owner rows below to their signatory.
                            int signatoryId = parameters.Get<int>("SignatoryId");

                            // OwnerDetails must be non-null, since it is iterated directly. An
                            // empty list simply saves the signatory with no owners.
                            foreach (var owner in signatory.OwnerDetails)
                            {
                                // Owner rows carry SignatoryId rather than ApplicationId. Tax
                                // residency and nationality are both reduced to short_code.
                                var ownerParam = new
                                {
                                    SignatoryId = signatoryId,
                                    NameAddressOfBo = owner.NameAddressOfBo,
                                    DateOfBirthOfBo = owner.DateOfBirthOfBo,
                                    TaxResidencyJuridiction = owner.TaxResidencyJuridiction?.short_code,
                                    Nationality = owner.Nationality?.short_code,
                                    ActingAloneOrMoreNaturalPerson = owner.ActingAloneOrMoreNaturalPerson,
                                    BoGroupPercentageShareHolding = owner.BoGroupPercentageShareHolding,
                                    IdentityDocument = owner.IdentityDocument
                                };

                                await _dbContext.ExecuteAsync("UpsertOwnerDetails", ownerParam, commandType: CommandType.StoredProcedure);
                            }
                        }

                    }

                    // Material shareholders are upserted one call per row. No delete precedes
                    // this, so rows removed from the list are not removed by this method.
                    if (application.anextureForm.MaterialShareholderRows != null && application.anextureForm.MaterialShareholderRows.Any())
                    {
                        foreach (var row in application.anextureForm.MaterialShareholderRows)
                        {


                            var parameters = new
                            {
                                ApplicationId = application.ApplicationId,
                                NameOfBeneficialOwner = row.NameOfBeneficialOwner,
                                DirectIndirectStake = row.DirectIndirectStake,
                                NameOfEntities = row.NameOfEntities,
                                CountryOfIncorporationOrNationality = row.CountryOfIncorporationOrNationality?.short_code,
                                PercentageStakeHeld = row.PercentageStakeHeld,
                                IndividualOrNonIndividual = row.IndividualOrNonIndividual
                            };

                            await _dbContext.ExecuteAsync("UpsertMaterialShareholder", parameters, commandType: CommandType.StoredProcedure);

                        }

                    }

                    // Beneficial owners are upserted one call per row, with the country reduced to
                    // short_code.
                    if (application.anextureForm.BeneficialOwners != null && application.anextureForm.BeneficialOwners.Any())
                    {
                        foreach (var row in application.anextureForm.BeneficialOwners)
                        {


                            var parameters = new
                            {
                                ApplicationId = application.ApplicationId,
                                NameOfBeneficialOwner = row.NameOfBeneficialOwner,
                                MethodOfControl = row.MethodOfControl,
                                CountryOfIncorporation = row.CountryOfIncorporation?.short_code,
                                PercentageStakeHeld = row.PercentageStakeHeld,
                                IndividualOrNonIndividual = row.IndividualOrNonIndividual
                            };

                            await _dbContext.ExecuteAsync("UpsertBeneficialOwners", parameters, commandType: CommandType.StoredProcedure);

                        }

                    }

                    // Annexure manager rows use the same fields as the eKYC investment manager,
                    // but each row goes to UpsertManagers.
                    if (application.anextureForm.Managers != null && application.anextureForm.Managers.Any())
                    {
                        foreach (var row in application.anextureForm.Managers)
                        {


                            var parameters = new
                            {
                                ApplicationId = application.ApplicationId,
                                NameOfEntity = row.NameOfEntity,
                                TypeOfEntity = row.TypeOfEntity,
                                Country = row.Country?.short_code,
                                TelephoneNumber = row.TelephoneNumber,
                                FaxNumber = row.FaxNumber,
                                EmailId = row.EmailId
                            };

                            await _dbContext.ExecuteAsync("UpsertManagers", parameters, commandType: CommandType.StoredProcedure);

                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // The full exception, stack included, is logged here before it is rewrapped below.
                _logger.LogError(ex, "Error saving or updating FVCI Application");
                // For example, the duplicate check above surfaces to callers as "Error saving or
                // updating: Already Form Exist you can't create another".
                throw new InvalidOperationException("Error saving or updating: " + ex.Message);
            }

            // Returns the id produced by the master save, so callers receive the stored id even
            // when they sent a blank one.
            return application.ApplicationId;
        }
    }
}
