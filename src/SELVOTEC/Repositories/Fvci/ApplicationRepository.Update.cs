/*
 * Writes an FVCI application and its nested forms to the database by calling a fixed series of
 * stored procedures through Dapper, one call per section or per row of a repeated section. The
 * main application row goes first. After it come the eKYC form and its parts, then the
 * registration form, the declaration and undertaking form, and the annexure form. A section is
 * sent only when its object is non-null, and a list section only when the list has items. Every
 * call carries the application's ApplicationId, nested country objects are reduced to their
 * short_code, and a few collections are flattened to comma-separated text. Any exception is logged
 * and rethrown as InvalidOperationException; on success the method returns the ApplicationId held
 * on the input object.
 */
using Dapper;
using Microsoft.Data.SqlClient;
using SELVOTEC.Models.Application;
using System.Data;
using SELVOTEC.Interfaces;

namespace SELVOTEC.Repositories.Fvci
{
    public partial class ApplicationRepository : IApplicationRepository
    {
        /// <summary>
        /// Returns application.ApplicationId exactly as it was on the input object; no procedure
        /// result or output parameter is read back, so the caller gets an id only if one was
        /// already set before the call.
        /// </summary>
        public async Task<string> UpdateApplicationAsync(Application application, string role_code)
        {
            // Wraps every database call and every parameter build, so any failure reaches the
            // single catch below: a procedure error, a connection error, or an out-of-range index
            // while building arguments. No transaction is started in this method, so each
            // procedure call is its own statement. An exception stops the remaining calls, and
            // nothing here undoes the calls that already ran.
            try
            {
                if (application != null)
                {
                    // Procedure for the top-level application row; it runs before every section
                    // procedure below.
                    string spName = "UpdateFvciApplication";

                    var parameters = new DynamicParameters();
                    // A null, empty or whitespace-only ApplicationId is sent as SQL NULL; for
                    // example "  " becomes NULL rather than a blank string. Only this call
                    // normalizes the id; every later call passes ApplicationId unchanged.
                    parameters.Add("@ApplicationId", string.IsNullOrWhiteSpace(application.ApplicationId) ? null : application.ApplicationId);
                    // These values are added without a DbType, so Dapper infers each SQL type from
                    // the property's CLR type.
                    parameters.Add("@UserId", application.UserId);
                    parameters.Add("@FvciRegistrationNumber", application.FvciRegistrationNumber);
                    parameters.Add("@CreatedAt", application.CreatedAt);
                    parameters.Add("@UpdatedAt", application.UpdatedAt);
                    parameters.Add("@Status", application.Status);
                    // CommandType.StoredProcedure makes spName the procedure name and turns the
                    // DynamicParameters into its named arguments.
                    await _dbContext.ExecuteAsync(spName, parameters, commandType: CommandType.StoredProcedure);
                }

                var ekycForm = application.ekycForm;

                // The whole eKYC block, the header call plus all its parts, runs only when the
                // form object is present; each part inside is then checked on its own.
                if (ekycForm != null)
                {
                    // The eKYC header fields go in one call with explicit DbTypes: String for
                    // text, DateTime for the three dates, and Boolean for SameAsAbove.
                    var ekycParameters = new DynamicParameters();
                    ekycParameters.Add("@ApplicationId", application.ApplicationId, DbType.String);
                    ekycParameters.Add("@Name", ekycForm.Name, DbType.String);
                    ekycParameters.Add("@DateOfIncorporation", ekycForm.DateOfIncorporation, DbType.DateTime);
                    ekycParameters.Add("@DateOfCommencement", ekycForm.DateOfCommencement, DbType.DateTime);
                    ekycParameters.Add("@PlaceOfIncorporation", ekycForm.PlaceOfIncorporation, DbType.String);
                    // Country values are objects, and only their short_code is sent; the ?.
                    // operator turns a missing country into NULL instead of throwing.
                    ekycParameters.Add("@CountryOfIncorporation", ekycForm.CountryOfIncorporation?.short_code, DbType.String);
                    // The country-code field is also a country object, so it is reduced to
                    // short_code in the same way.
                    ekycParameters.Add("@CountryCodeOfIncorporation", ekycForm.CountryCodeOfIncorporation?.short_code, DbType.String);
                    ekycParameters.Add("@LegalForm", ekycForm.LegalForm, DbType.String);
                    ekycParameters.Add("@LEI", ekycForm.LEI, DbType.String);
                    // SameAsAbove is the only Boolean-typed eKYC parameter; every other non-date
                    // field is declared as String.
                    ekycParameters.Add("@SameAsAbove", ekycForm.SameAsAbove, DbType.Boolean);
                    ekycParameters.Add("@CommunicationAddress", ekycForm.CommunicationAddress, DbType.String);
                    // The ownership, proof and politically-exposed answers are all declared
                    // DbType.String, so they must hold values Dapper can pass as text.
                    ekycParameters.Add("@UltimateBeneficialOwner", ekycForm.ultimateBeneficialOwner, DbType.String);
                    ekycParameters.Add("@UltimateBeneficialOwnerHolding", ekycForm.ultimateBeneficialOwnerHolding, DbType.String);
                    ekycParameters.Add("@BeneficialOwnership", ekycForm.beneficialOwnership, DbType.String);
                    ekycParameters.Add("@ProofOfIdentity", ekycForm.proofOfIdentity, DbType.String);
                    ekycParameters.Add("@ProofOfAddress", ekycForm.proofOfAddress, DbType.String);
                    ekycParameters.Add("@Date", ekycForm.Date, DbType.DateTime);
                    ekycParameters.Add("@TypeOfEntity", ekycForm.TypeOfEntity, DbType.String);
                    ekycParameters.Add("@SelectedCity", ekycForm.SelectedCity, DbType.String);
                    ekycParameters.Add("@PoliticallyExposed", ekycForm.PoliticallyExposed, DbType.String);
                    ekycParameters.Add("@RelatedToPoliticallyExposed", ekycForm.RelatedToPoliticallyExposed, DbType.String);

                    // Update_Ekyc runs before any eKYC part procedure; the part calls below then
                    // follow in a fixed order.
                    await _dbContext.ExecuteAsync("Update_Ekyc", ekycParameters, commandType: CommandType.StoredProcedure);

                    // The null check is what protects the loop, and an empty list sends nothing.
                    // Each row becomes one call carrying ApplicationId, TRCNo and the country
                    // short_code. No row index is passed, so matching repeated rows to stored rows
                    // is left to the procedure.
                    if (ekycForm.taxResidencyRows != null && ekycForm.taxResidencyRows.Any())
                    {
                        foreach (var taxResidency in ekycForm.taxResidencyRows)
                        {
                            await _dbContext.ExecuteAsync("Update_TaxResidency",
                                new { ApplicationId = application.ApplicationId, TRCNo = taxResidency.TRCNo, Country = taxResidency.Country?.short_code },
                                commandType: CommandType.StoredProcedure);
                        }
                    }

                    // Other-name answer: the radio choice and its free-text field are sent
                    // together in one call.
                    if (ekycForm.applicantOtherName != null)
                    {
                        await _dbContext.ExecuteAsync("Update_ApplicantOtherName",
                            new
                            {
                                ApplicationId = application.ApplicationId,
                                OtherNameRadio = ekycForm.applicantOtherName.OtherNameRadio,
                                OtherNameField = ekycForm.applicantOtherName.OtherNameField
                            },
                            commandType: CommandType.StoredProcedure);
                    }
                    // The registered, foreign and Indian office addresses share one shape. Each
                    // has flat, building, road, area, town, zip and state, a country reduced to
                    // short_code, and a not-applicable flag, and each is sent with the
                    // ApplicationId.
                    if (ekycForm.registeredOffice != null)
                    {
                        var registeredOffice = ekycForm.registeredOffice;

                        await _dbContext.ExecuteAsync("Update_RegisteredOffice",
                            new
                            {
                                ApplicationId = application.ApplicationId,
                                RegisteredFlatNum = registeredOffice.RegisteredFlatNum,
                                RegisteredBuildingName = registeredOffice.RegisteredBuildingName,
                                RegisteredCountryName = registeredOffice.RegisteredCountryName?.short_code,
                                RegisteredRoadName = registeredOffice.RegisteredRoadName,
                                RegisteredAreaName = registeredOffice.RegisteredAreaName,
                                RegisteredTownName = registeredOffice.RegisteredTownName,
                                RegisteredZipName = registeredOffice.RegisteredZipName,
                                RegisteredStateName = registeredOffice.RegisteredStateName,
                                NotApplicableResidence = registeredOffice.NotApplicableResidence
                            },
                            commandType: CommandType.StoredProcedure);
                    }

                    // Foreign office address, checked separately from the registered office, so
                    // either one can be written without the other.
                    if (ekycForm.foreignOffice != null)
                    {
                        var foreignOffice = ekycForm.foreignOffice;

                        await _dbContext.ExecuteAsync("Update_ForeignOffice",
                            new
                            {
                                ApplicationId = application.ApplicationId,
                                ForeignFlatNum = foreignOffice.ForeignFlatNum,
                                ForeignBuildingName = foreignOffice.ForeignBuildingName,
                                ForeignCountryName = foreignOffice.ForeignCountryName?.short_code,
                                ForeignRoadName = foreignOffice.ForeignRoadName,
                                ForeignAreaName = foreignOffice.ForeignAreaName,
                                ForeignTownName = foreignOffice.ForeignTownName,
                                ForeignZipName = foreignOffice.ForeignZipName,
                                ForeignStateName = foreignOffice.ForeignStateName,
                                NotApplicableForeignOffice = foreignOffice.NotApplicableForeignOffice
                            },
                            commandType: CommandType.StoredProcedure);
                    }

                    // Indian office address; besides the shared address fields, this call also
                    // carries OfficeInIndiaRadio.
                    if (ekycForm.officeInIndia != null)
                    {
                        var officeInIndia = ekycForm.officeInIndia;

                        await _dbContext.ExecuteAsync("Update_OfficeInIndia",
                            new
                            {
                                ApplicationId = application.ApplicationId,
                                OfficeInIndiaRadio = officeInIndia.OfficeInIndiaRadio,
                                IndianFlatNum = officeInIndia.IndianFlatNum,
                                IndianBuildingName = officeInIndia.IndianBuildingName,
                                IndianCountryName = officeInIndia.IndianCountryName?.short_code,
                                IndianRoadName = officeInIndia.IndianRoadName,
                                IndianAreaName = officeInIndia.IndianAreaName,
                                IndianTownName = officeInIndia.IndianTownName,
                                IndianZipName = officeInIndia.IndianZipName,
                                IndianStateName = officeInIndia.IndianStateName,
                                NotApplicableIndOffice = officeInIndia.NotApplicableIndOffice
                            },
                            commandType: CommandType.StoredProcedure);
                    }
                    // Once contactDetails exists, all six phone and fax entries are sent, even
                    // when some entry objects are null.
                    if (ekycForm.contactDetails != null)
                    {

                        // Each Update_ContactInfo call is keyed by a Type string. Through the ?.
                        // chain, a missing entry such as registered becomes a call with
                        // CountryCode, AreaCode and Number all NULL rather than a skipped call.
                        await _dbContext.ExecuteAsync("Update_ContactInfo",
                          new
                          {
                              ApplicationId = application.ApplicationId,
                              Type = "registered",
                              CountryCode = ekycForm.contactDetails.registered?.CountryCode?.short_code,
                              AreaCode = ekycForm.contactDetails.registered?.AreaCode,
                              Number = ekycForm.contactDetails.registered?.Number
                          },
                          commandType: CommandType.StoredProcedure);

                        // Same procedure with Type "office"; the six calls differ only in the Type
                        // literal and in which entry they read.
                        await _dbContext.ExecuteAsync("Update_ContactInfo",
                           new
                           {
                               ApplicationId = application.ApplicationId,
                               Type = "office",
                               CountryCode = ekycForm.contactDetails.office?.CountryCode?.short_code,
                               AreaCode = ekycForm.contactDetails.office?.AreaCode,
                               Number = ekycForm.contactDetails.office?.Number
                           },
                           commandType: CommandType.StoredProcedure);

                        // Same procedure with Type "indianOffice", reading the indianOffice entry.
                        await _dbContext.ExecuteAsync("Update_ContactInfo",
                          new
                          {
                              ApplicationId = application.ApplicationId,
                              Type = "indianOffice",
                              CountryCode = ekycForm.contactDetails.indianOffice?.CountryCode?.short_code,
                              AreaCode = ekycForm.contactDetails.indianOffice?.AreaCode,
                              Number = ekycForm.contactDetails.indianOffice?.Number
                          },
                          commandType: CommandType.StoredProcedure);

                        // Fax entries use the same procedure and fields as phones and are told
                        // apart only by the Type literal, here "registeredFax".
                        await _dbContext.ExecuteAsync("Update_ContactInfo",
                          new
                          {
                              ApplicationId = application.ApplicationId,
                              Type = "registeredFax",
                              CountryCode = ekycForm.contactDetails.registeredFax?.CountryCode?.short_code,
                              AreaCode = ekycForm.contactDetails.registeredFax?.AreaCode,
                              Number = ekycForm.contactDetails.registeredFax?.Number
                          },
                          commandType: CommandType.StoredProcedure);

                        // Type "officeFax", reading the officeFax entry.
                        await _dbContext.ExecuteAsync("Update_ContactInfo",
                       new
                       {
                           ApplicationId = application.ApplicationId,
                           Type = "officeFax",
                           CountryCode = ekycForm.contactDetails.officeFax?.CountryCode?.short_code,
                           AreaCode = ekycForm.contactDetails.officeFax?.AreaCode,
                           Number = ekycForm.contactDetails.officeFax?.Number
                       },
                       commandType: CommandType.StoredProcedure);

                        // Type "indianOfficeFax", the last of the six typed entries.
                        await _dbContext.ExecuteAsync("Update_ContactInfo",
                      new
                      {
                          ApplicationId = application.ApplicationId,
                          Type = "indianOfficeFax",
                          CountryCode = ekycForm.contactDetails.indianOfficeFax?.CountryCode?.short_code,
                          AreaCode = ekycForm.contactDetails.indianOfficeFax?.AreaCode,
                          Number = ekycForm.contactDetails.indianOfficeFax?.Number
                      },
                      commandType: CommandType.StoredProcedure);

                        // Mobile, email and website are sent once, in a separate procedure from
                        // the six typed phone and fax entries.
                        await _dbContext.ExecuteAsync("Update_ContactDetails",
                      new
                      {
                          ApplicationId = application.ApplicationId,
                          MobileNumber = ekycForm.contactDetails.MobileNumber,
                          EmailId = ekycForm.contactDetails.EmailId,
                          Website = ekycForm.contactDetails.Website
                      },
                      commandType: CommandType.StoredProcedure);
                    }

                    // The single investment manager on the eKYC form; the annexure Managers list
                    // further down has the same fields but goes through UpdateManagers.
                    if (ekycForm.investmentManager != null)
                    {
                        var investmentManager = ekycForm.investmentManager;

                        await _dbContext.ExecuteAsync("Update_InvestmentManager",
                            new
                            {
                                ApplicationId = application.ApplicationId,
                                NameOfEntity = investmentManager.NameOfEntity,
                                TypeOfEntity = investmentManager.TypeOfEntity,
                                Country = investmentManager.Country?.short_code,
                                TelephoneNumber = investmentManager.TelephoneNumber,
                                FaxNumber = investmentManager.FaxNumber,
                                EmailId = investmentManager.EmailId
                            },
                            commandType: CommandType.StoredProcedure);
                    }

                    // The compliance officer's name, job, mobile, fax and email are passed through
                    // as they are.
                    if (ekycForm.complianceOfficerInfo != null)
                    {
                        var ComplianceOfficerInfo = ekycForm.complianceOfficerInfo;

                        await _dbContext.ExecuteAsync("Update_ComplianceOfficerInfo",
                            new
                            {
                                ApplicationId = application.ApplicationId,
                                ComplianceOfficerInfoName = ComplianceOfficerInfo.ComplianceOfficerInfoName,
                                ComplianceOfficerInfoJob = ComplianceOfficerInfo.ComplianceOfficerInfoJob,
                                ComplianceOfficerInfoMobile = ComplianceOfficerInfo.ComplianceOfficerInfoMobile,
                                ComplianceOfficerInfoFax = ComplianceOfficerInfo.ComplianceOfficerInfoFax,
                                ComplianceOfficerInfoEmail = ComplianceOfficerInfo.ComplianceOfficerInfoEmail
                            },
                            commandType: CommandType.StoredProcedure);
                    }

                    // ApplicantTypeOtherEntity carries free text alongside the chosen type name.
                    if (ekycForm.applicantType != null)
                    {
                        var ApplicantType = ekycForm.applicantType;

                        await _dbContext.ExecuteAsync("Update_ApplicantType",
                            new
                            {
                                ApplicationId = application.ApplicationId,
                                ApplicantTypeName = ApplicantType.ApplicantTypeName,
                                ApplicantTypeOtherEntity = ApplicantType.ApplicantTypeOtherEntity
                            },
                            commandType: CommandType.StoredProcedure);
                    }

                    // Income details pass through as they are, except IncomeSource, which is
                    // flattened.
                    if (ekycForm.incomeDetails != null)
                    {
                        var IncomeDetails = ekycForm.incomeDetails;

                        // IncomeSource is joined with commas: for example ["Salary", "Dividends"]
                        // becomes "Salary,Dividends". An empty collection gives an empty string,
                        // and a null one gives NULL.
                        await _dbContext.ExecuteAsync("Update_IncomeDetails",
                            new
                            {
                                ApplicationId = application.ApplicationId,
                                BusinessCode = IncomeDetails.BusinessCode,
                                AnnualIncome = IncomeDetails.AnnualIncome,
                                AssetLess = IncomeDetails.AssetLess,
                                AsOnDate = IncomeDetails.AsOnDate,
                                IncomeSource = IncomeDetails.IncomeSource != null
                                    ? string.Join(",", IncomeDetails.IncomeSource)
                                    : null
                            },
                            commandType: CommandType.StoredProcedure);
                    }

                    // Managing officials are sent one call per row, after all the single-object
                    // eKYC parts.
                    if (ekycForm.managingOfficialRows != null && ekycForm.managingOfficialRows.Any())
                    {
                        foreach (var managingOfficial in ekycForm.managingOfficialRows)
                        {
                            // Only elements that are ManagingOfficialDetails are written; an
                            // element of any other type is skipped without error.
                            if (managingOfficial is ManagingOfficialDetails details)
                            {
                                // The fields are read from the row's inner details object, not
                                // from the row itself.
                                var managingOfficials = details.details;
                                // Tax residency jurisdiction and nationality are country objects
                                // and are reduced to short_code like the others.
                                await _dbContext.ExecuteAsync("Update_ManagingOfficial",
                                    new
                                    {
                                        ApplicationId = application.ApplicationId,
                                        GovernmentIdNumber = managingOfficials.GovernmentIdNumber,
                                        NameAndAddress = managingOfficials.NameAndAddress,
                                        DateOfBirth = managingOfficials.DateOfBirth,
                                        TaxResidencyJurisdiction = managingOfficials.TaxResidencyJurisdiction?.short_code,
                                        Nationality = managingOfficials.Nationality?.short_code,
                                        ActingAsGroupDetails = managingOfficials.ActingAsGroupDetails,
                                        BoGroupShareholding = managingOfficials.BoGroupShareholding
                                    },
                                    commandType: CommandType.StoredProcedure);
                            }
                        }
                    }
                }

                // Registration form: the form's own fields come first, then each optional
                // sub-object in its own call.
                if (application.registrationForm != null)
                {
                    var registration = application.registrationForm;
                    // This call uses a connection from _dbContext.CreateConnection in a using
                    // block, so the connection is disposed when the call completes. Dapper opens a
                    // closed connection for the call and closes it afterward.
                    using (var connection = _dbContext.CreateConnection())
                    {
                        // RegulatoryAuthorityCountry is passed straight through, with no
                        // short_code reduction in this call.
                        await connection.ExecuteAsync("Update_RegistrationForm",
                        new
                        {
                            ApplicationId = application.ApplicationId,
                            ProvidedValidForm = registration.ProvidedValidForm,
                            RegulatoryAuthorityName = registration.RegulatoryAuthorityName,
                            RegulatoryAuthorityCountry = registration.RegulatoryAuthorityCountry,
                            RegulatoryAuthorityWebsite = registration.RegulatoryAuthorityWebsite,
                            RegulatoryAuthorityRegNumber = registration.RegulatoryAuthorityRegNumber,
                            RegulatoryAuthorityCategory = registration.RegulatoryAuthorityCategory,
                            DdpRegistrationNumber = registration.DdpRegistrationNumber,
                            CustodianRegistrationNumber = registration.CustodianRegistrationNumber,
                            DpRegistrationNumber = registration.DpRegistrationNumber,
                            SelectedCity = registration.SelectedCity,
                            HasOtherEntity = registration.HasOtherEntity,
                            OtherEntityDetails = registration.OtherEntityDetails
                        },
                            commandType: CommandType.StoredProcedure);
                    }

                    // The custodian is a nested object with Name, Value and RegistrationNumber;
                    // like the form call above, it gets its own short-lived connection.
                    if (application.registrationForm.CustodianName != null)
                    {
                        var custodian = application.registrationForm.CustodianName;

                        using (var connection = _dbContext.CreateConnection())
                        {
                            await connection.ExecuteAsync("Update_CustodianInfo",
                                new
                                {
                                    ApplicationId = application.ApplicationId,
                                    Name = custodian.Name,
                                    Value = custodian.Value,
                                    RegistrationNumber = custodian.RegistrationNumber
                                },
                                commandType: CommandType.StoredProcedure);
                        }
                    }

                    // DDP details go through _dbContext directly; DdpId is sent along with the
                    // name, value and registration number.
                    if (application.registrationForm.DdpName != null)
                    {
                        var ddp = application.registrationForm.DdpName;

                        await _dbContext.ExecuteAsync("Update_DdpInfo",
                            new
                            {
                                ApplicationId = application.ApplicationId,
                                Name = ddp.Name,
                                Value = ddp.Value,
                                RegistrationNumber = ddp.RegistrationNumber,
                                DdpId = ddp.DdpId
                            },
                            commandType: CommandType.StoredProcedure);
                    }

                    // The designated bank address is sent whenever DesignatedBank exists, before
                    // its name.
                    if (application.registrationForm.DesignatedBank != null)
                    {
                        var designatedbank = application.registrationForm.DesignatedBank;

                        await _dbContext.ExecuteAsync("sp_Update_DesignatedBank",
                            new
                            {
                                ApplicationId = application.ApplicationId,
                                DesignatedBankAddress = designatedbank.DesignatedBankAddress
                            },
                            commandType: CommandType.StoredProcedure);

                        // DesignatedBankName is nested inside DesignatedBank, so it is written
                        // only when DesignatedBank is non-null and the name object itself is
                        // present.
                        if (application.registrationForm.DesignatedBank.DesignatedBankName != null)
                        {
                            var designatedbankname = application.registrationForm.DesignatedBank.DesignatedBankName;

                            await _dbContext.ExecuteAsync("sp_Update_DesignatedBankName",
                                new
                                {
                                    ApplicationId = application.ApplicationId,
                                    Name = designatedbankname.Name,
                                    Value = designatedbankname.Value,
                                    Address = designatedbankname.Address
                                },
                                commandType: CommandType.StoredProcedure);
                        }
                    }

                    // Disciplinary history: the radio answer and its explanatory text, sent
                    // together.
                    if (application.registrationForm.DisciplinaryHistory != null)
                    {
                        await _dbContext.ExecuteAsync("sp_Update_DisciplinaryHistory",
                            new
                            {
                                ApplicationId = application.ApplicationId,
                                DisciplinaryHistoryRadio = application.registrationForm.DisciplinaryHistory.DisciplinaryHistoryRadio,
                                DisciplinaryHistoryText = application.registrationForm.DisciplinaryHistory.DisciplinaryHistoryText
                            },
                            commandType: CommandType.StoredProcedure);
                    }

                    // DP info sends the same four fields as the DDP call, including a DdpId
                    // property read from the DP object.
                    if (application.registrationForm.DpName != null)
                    {
                        var dp = application.registrationForm.DpName;

                        await _dbContext.ExecuteAsync("sp_Update_DpInfo",
                            new
                            {
                                ApplicationId = application.ApplicationId,
                                Name = dp.Name,
                                Value = dp.Value,
                                RegistrationNumber = dp.RegistrationNumber,
                                DdpId = dp.DdpId
                            },
                            commandType: CommandType.StoredProcedure);
                    }

                    // PAN answer: whether a PAN is held, plus the number.
                    if (application.registrationForm.HasPan != null)
                    {
                        await _dbContext.ExecuteAsync("sp_Update_HasPan",
                            new
                            {
                                ApplicationId = application.ApplicationId,
                                HasPanRadio = application.registrationForm.HasPan.HasPanRadio,
                                HasPanNumber = application.registrationForm.HasPan.HasPanNumber
                            },
                            commandType: CommandType.StoredProcedure);
                    }

                    // The prior-association radio is written on its own; the rows below are sent
                    // whether or not this object is present.
                    if (application.registrationForm.PriorAssociation != null)
                    {
                        await _dbContext.ExecuteAsync("sp_Update_PriorAssociation",
                            new
                            {
                                ApplicationId = application.ApplicationId,
                                PriorAssociationRadio = application.registrationForm.PriorAssociation.PriorAssociationRadio
                            },
                            commandType: CommandType.StoredProcedure);
                    }

                    // Each prior-association row becomes one call.
                    if (application.registrationForm.PriorAssiciationRows != null && application.registrationForm.PriorAssiciationRows.Any())
                    {
                        foreach (var item in application.registrationForm.PriorAssiciationRows)
                        {
                            // RegistrationPeriod must hold at least two entries: index 0 is sent
                            // as RegDateFrom and index 1 as RegDateTo. A period with fewer entries
                            // throws here, and the catch wraps that exception.
                            await _dbContext.ExecuteAsync("sp_Update_PriorAssociationRow",
                                new
                                {
                                    ApplicationId = application.ApplicationId,
                                    SebiRegNumber = item.SebiRegNumber,
                                    EntityName = item.EntityName,
                                    RegistrationType = item.RegistrationType,
                                    RegDateFrom = item.RegistrationPeriod[0],
                                    RegDateTo = item.RegistrationPeriod[1]
                                },
                                commandType: CommandType.StoredProcedure);

                        }
                    }

                    // Global custodian answer: radio, name, address and registration, with the
                    // country reduced to short_code.
                    if (application.registrationForm.ThroughGlobalCustodian != null)
                    {

                        await _dbContext.ExecuteAsync("sp_Update_ThroughGlobalCustodian",
                            new
                            {
                                ApplicationId = application.ApplicationId,
                                ThroughGlobalCustodianRadio = application.registrationForm.ThroughGlobalCustodian.ThroughGlobalCustodianRadio,
                                ThroughGlobalCustodianName = application.registrationForm.ThroughGlobalCustodian.ThroughGlobalCustodianName,
                                ThroughGlobalCustodianAddress = application.registrationForm.ThroughGlobalCustodian.ThroughGlobalCustodianAddress,
                                ThroughGlobalCustodianRegistration = application.registrationForm.ThroughGlobalCustodian.ThroughGlobalCustodianRegistration,
                                ThroughGlobalCustodianCountry = application.registrationForm.ThroughGlobalCustodian.ThroughGlobalCustodianCountry?.short_code
                            },
                            commandType: CommandType.StoredProcedure);
                    }
                }

                // The declaration and undertaking form is written in one call on its own
                // short-lived connection.
                if (application.declarationAndUndertakingForm != null)
                {
                    var decUnd = application.declarationAndUndertakingForm;
                    using (var connection = _dbContext.CreateConnection())
                    {
                        // The dates and Signature pass through as they are; Dapper infers their
                        // SQL types from the property types.
                        await connection.ExecuteAsync("sp_UpdateDeclarationAndUndertaking", new
                        {
                            ApplicationId = application.ApplicationId,
                            Name = decUnd.Name,
                            Capacity = decUnd.Capacity,
                            Place = decUnd.Place,
                            Date = decUnd.Date,
                            NameOfSignatory = decUnd.NameOfSignatory,
                            DesignationOfSignatory = decUnd.DesignationOfSignatory,
                            DateOfSignature = decUnd.DateOfSignature,
                            Signature = decUnd.Signature
                        }, commandType: CommandType.StoredProcedure);
                    }
                }

                // Annexure: the base annexure row is sent first whenever anextureForm exists, then
                // each optional part.
                if (application.anextureForm != null)
                {
                    // The four top-level annexure fields go together in one call.
                    await _dbContext.ExecuteAsync("UpdateDraftAnextureForm", new
                    {
                        ApplicationId = application.ApplicationId,
                        IntermediateMaterial = application.anextureForm.IntermediateMaterial,
                        EntityHolding = application.anextureForm.EntityHolding,
                        NoEntityHolding = application.anextureForm.NoEntityHolding,
                        BeneficialOwnership = application.anextureForm.BeneficialOwnership
                    },
                     commandType: CommandType.StoredProcedure);

                    // Segregated portfolio: radio answer and text.
                    if (application.anextureForm.SeggregatedPortfolio != null)
                    {
                        await _dbContext.ExecuteAsync("UpdateSegregatedPortfolio",
                            new
                            {
                                ApplicationId = application.ApplicationId,
                                SeggregatedPortfolioRadio = application.anextureForm.SeggregatedPortfolio.SeggregatedPortfolioRadio,
                                SeggregatedPortfolioText = application.anextureForm.SeggregatedPortfolio.SeggregatedPortfolioText,
                            },
                            commandType: CommandType.StoredProcedure);
                    }

                    // Bank declaration: radio answer and text.
                    if (application.anextureForm.BankDeclaration != null)
                    {
                        await _dbContext.ExecuteAsync("UpdateBankDeclaration",
                            new
                            {
                                ApplicationId = application.ApplicationId,
                                BankDeclarationRadio = application.anextureForm.BankDeclaration.BankDeclarationRadio,
                                BankDeclarationText = application.anextureForm.BankDeclaration.BankDeclarationText
                            },
                            commandType: CommandType.StoredProcedure);
                    }

                    // Consent intermediary: name, three email fields and a mobile number, each
                    // sent even when null.
                    if (application.anextureForm.ConsentIntermediary != null)
                    {
                        await _dbContext.ExecuteAsync("UpdateConsentIntermediary",
                            new
                            {
                                ApplicationId = application.ApplicationId,
                                ConsentIntermediaryRadio = application.anextureForm.ConsentIntermediary.ConsentIntermediaryRadio,
                                ConsentIntermediaryName = application.anextureForm.ConsentIntermediary.ConsentIntermediaryName,
                                ConsentIntermediaryEmail1 = application.anextureForm.ConsentIntermediary.ConsentIntermediaryEmail1,
                                ConsentIntermediaryEmail2 = application.anextureForm.ConsentIntermediary.ConsentIntermediaryEmail2,
                                ConsentIntermediaryEmail3 = application.anextureForm.ConsentIntermediary.ConsentIntermediaryEmail3,
                                ConsentIntermediaryMobile = application.anextureForm.ConsentIntermediary.ConsentIntermediaryMobile
                            },
                            commandType: CommandType.StoredProcedure);
                    }

                    // One call per entry in this list; Nationatlity is a country object reduced to
                    // short_code.
                    if (application.anextureForm.InformationOfSaSmFvciApplicant != null && application.anextureForm.InformationOfSaSmFvciApplicant.Any())
                    {
                        foreach (var item in application.anextureForm.InformationOfSaSmFvciApplicant)
                        {
                            await _dbContext.ExecuteAsync("UpdateInformationOfSaSmFvciApplicant",
                                new
                                {
                                    ApplicationId = application.ApplicationId,
                                    Name = item.Name,
                                    RelationWithApplicant = item.RelationWithApplicant,
                                    Pan = item.Pan,
                                    Nationatlity = item.Nationatlity?.short_code,
                                    DateOfBirth = item.DateOfBirth,
                                    ResidentialAddress = item.ResidentialAddress,
                                    IdentityDocNumber = item.IdentityDocNumber
                                },
                                commandType: CommandType.StoredProcedure);
                        }
                    }

                    // Each signatory produces one UpdateSignatory call, followed by one call per
                    // owner detail.
                    if (application.anextureForm.SignatoryRows != null && application.anextureForm.SignatoryRows.Any())
                    {
                        foreach (var signatory in application.anextureForm.SignatoryRows)
                        {
                            // Parameter names are given without "@"; Dapper accepts either form.
                            var parameters = new DynamicParameters();
                            parameters.Add("ApplicationId", application.ApplicationId);
                            // Details is joined with commas, so ["A", "B"] is sent as the single
                            // value "A,B".
                            parameters.Add("Details", string.Join(",",signatory.Details));

                            // The signatory row is sent before its owners, so for each signatory
                            // the order is its row, then its owners.
                            await _dbContext.ExecuteAsync("UpdateSignatory", parameters, commandType: CommandType.StoredProcedure);

                            // OwnerDetails is enumerated without a null check, so it must be
                            // non-null for every signatory; a null here throws, and the catch
                            // wraps that exception.
                            foreach (var ownerDetail in signatory.OwnerDetails)
                            {
                                // Each owner call carries the ApplicationId and the owner's
                                // fields; tax residency and nationality are reduced to short_code.
                                await _dbContext.ExecuteAsync("UpdateOwnerDetailsBySignatoryId",                                    
                                        new
                                        {
                                            ApplicationId = application.ApplicationId,
                                            DateOfBirthOfBo = ownerDetail.DateOfBirthOfBo,
                                            TaxResidencyJuridiction = ownerDetail.TaxResidencyJuridiction?.short_code,
                                            Nationality = ownerDetail.Nationality?.short_code,
                                            ActingAloneOrMoreNaturalPerson = ownerDetail.ActingAloneOrMoreNaturalPerson,
                                            BoGroupPercentageShareHolding = ownerDetail.BoGroupPercentageShareHolding,
                                            IdentityDocument = ownerDetail.IdentityDocument
                                        },
                                        commandType: CommandType.StoredProcedure);
                            }
                        }
                    }

                    // Material shareholder rows, one call each; the country of incorporation or
                    // nationality is reduced to short_code.
                    if (application.anextureForm.MaterialShareholderRows != null && application.anextureForm.MaterialShareholderRows.Any())
                    {
                        foreach (var item in application.anextureForm.MaterialShareholderRows)
                        {
                            await _dbContext.ExecuteAsync("UpdateMaterialShareholder",
                                new
                                {
                                    ApplicationId = application.ApplicationId,
                                    NameOfBeneficialOwner = item.NameOfBeneficialOwner,
                                    DirectIndirectStake = item.DirectIndirectStake,
                                    NameOfEntities = item.NameOfEntities,
                                    CountryOfIncorporationOrNationality = item.CountryOfIncorporationOrNationality?.short_code,
                                    PercentageStakeHeld = item.PercentageStakeHeld,
                                    IndividualOrNonIndividual = item.IndividualOrNonIndividual
                                },
                                commandType: CommandType.StoredProcedure);
                        }
                    }

                    // Beneficial owner rows, one call each; CountryOfIncorporation is reduced to
                    // short_code.
                    if (application.anextureForm.BeneficialOwners != null && application.anextureForm.BeneficialOwners.Any())
                    {
                        foreach (var item in application.anextureForm.BeneficialOwners)
                        {
                            await _dbContext.ExecuteAsync("UpdateBeneficialOwners",
                                new
                                {
                                    ApplicationId = application.ApplicationId,
                                    NameOfBeneficialOwner = item.NameOfBeneficialOwner,
                                    MethodOfControl = item.MethodOfControl,
                                    CountryOfIncorporation = item.CountryOfIncorporation?.short_code,
                                    PercentageStakeHeld = item.PercentageStakeHeld,
                                    IndividualOrNonIndividual = item.IndividualOrNonIndividual
                                },
                                commandType: CommandType.StoredProcedure);
                        }
                    }

                    // Managers list, one call per entry, with the same fields as the eKYC
                    // investment manager.
                    if (application.anextureForm.Managers != null && application.anextureForm.Managers.Any())
                    {
                        foreach (var item in application.anextureForm.Managers)
                        {
                            await _dbContext.ExecuteAsync("UpdateManagers",
                                new
                                {
                                    ApplicationId = application.ApplicationId,
                                    NameOfEntity = item.NameOfEntity,
                                    TypeOfEntity = item.TypeOfEntity,
                                    Country = item.Country?.short_code,
                                    TelephoneNumber = item.TelephoneNumber,
                                    FaxNumber = item.FaxNumber,
                                    EmailId = item.EmailId
                                },
                                commandType: CommandType.StoredProcedure);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the original exception object, so its type and stack trace are kept in the
                // log.
                _logger.LogError(ex, "Error updating FVCI Application");
                // Callers receive InvalidOperationException whose message is "Error saving or
                // updating: " followed by the original message; the original type and stack are
                // found in the log entry above.
                throw new InvalidOperationException("Error saving or updating: " + ex.Message);
            }

            // Returns the id held on the input object; a blank id that was sent as NULL to the
            // first procedure is returned still blank.
            return application.ApplicationId;
        }
    }
}
