/*
 * Fills the interactive form fields of a PDF template with the values of an FvciApplication and
 * returns the finished document as bytes. The constructor fixes the template location once. Each
 * GeneratePdfFromFvciApplication call opens the template afresh and copies it through a
 * PdfDocument in stamping mode into an in-memory stream. It then writes the application one
 * section at a time into fields looked up by name, and flattens the form and closes the document
 * before reading the bytes. Null sections and fields the template does not define are skipped, so
 * templates that carry only some of the fields still work.
 */
using System;
using System.IO;
using System.Linq;
using iText.Forms;
using iText.Kernel.Pdf;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using SELVOTEC.Interfaces;
using SELVOTEC.Models.Fvci;

namespace SELVOTEC.Services
{
    public class PdfTemplateService : IPdfTemplateService
    {
        /// <summary>
        /// Full path of the template, resolved once in the constructor and opened on every
        /// generation call; the file contents are not cached, so replacing the file on disk changes
        /// later output.
        /// </summary>
        private readonly string _templatePath;

        public PdfTemplateService(IConfiguration configuration, IHostEnvironment env)
        {
            // Path.Combine returns the configured value unchanged when it is already absolute;
            // otherwise the value is resolved under the content root, so "Templates/fvci.pdf" ends
            // up inside the content root folder. A missing "PdfTemplatePath" key makes the
            // configuration indexer return null, and Path.Combine then throws
            // ArgumentNullException, so the service cannot be constructed without that key.
            _templatePath = Path.Combine(env.ContentRootPath, configuration["PdfTemplatePath"]);
        }

        /// <summary>
        /// The template is only read, never modified. What appears in the result depends on two
        /// things: which field names the template defines and which parts of the application are
        /// non-null.
        /// </summary>
        public byte[] GeneratePdfFromFvciApplication(FvciApplication application)
    {
        // Collects every byte the writer produces; it is read only after the document has been
        // closed at the end of the method.
        using var output = new MemoryStream();
        using var pdfReader = new PdfReader(_templatePath);
        using var pdfWriter = new PdfWriter(output);
        // Giving the document both a reader and a writer puts it in stamping mode: the template's
        // pages and form are carried over, and the changes made below are written to output.
        using var pdfDoc = new PdfDocument(pdfReader, pdfWriter);

        // Passing true creates an empty AcroForm when the template has none. In that case the
        // field dictionary is empty, every ContainsKey check below fails, and the result is a
        // plain copy of the template.
        var form = PdfAcroForm.GetAcroForm(pdfDoc, true);
        // Keys are the fields' full names, so the flat names used below match only fields whose
        // full name is exactly that string.
        var fields = form.GetAllFormFields();

        // Top-level fields
        if (fields.ContainsKey("ApplicationId"))
            fields["ApplicationId"].SetValue(application.ApplicationId ?? string.Empty);
        // Every assignment follows the same pattern: write the field only if the template defines
        // it, and turn null strings into empty text. A misspelt or absent field name is skipped
        // without error and simply leaves that value out of the PDF.
        if (fields.ContainsKey("FvciRegistrationNumber"))
            fields["FvciRegistrationNumber"].SetValue(application.FvciRegistrationNumber ?? string.Empty);
        // CreatedAt and UpdatedAt are printed day first (dd-MM-yyyy), while the other dates in
        // this method use yyyy-MM-dd.
        if (fields.ContainsKey("CreatedAt"))
            fields["CreatedAt"].SetValue(application.CreatedAt.ToString("dd-MM-yyyy"));
        if (fields.ContainsKey("UpdatedAt"))
            fields["UpdatedAt"].SetValue(application.UpdatedAt.ToString("dd-MM-yyyy"));
        // A null Status gives an empty field; otherwise the text of its ToString is written.
        if (fields.ContainsKey("Status"))
            fields["Status"].SetValue(application.Status?.ToString() ?? string.Empty);

        // KycDetails
        if (application.KycDetails != null)
        {
            // When KycDetails is null this whole block is skipped, and these four fields keep
            // whatever the template holds.
            if (fields.ContainsKey("Kyc_Name"))
                fields["Kyc_Name"].SetValue(application.KycDetails.Name ?? string.Empty);
            // Booleans are written as the text "Yes" or "No", not as a checked state.
            if (fields.ContainsKey("Kyc_HasOtherName"))
                fields["Kyc_HasOtherName"].SetValue(application.KycDetails.HasOtherName ? "Yes" : "No");
            if (fields.ContainsKey("Kyc_OtherName"))
                fields["Kyc_OtherName"].SetValue(application.KycDetails.OtherName ?? string.Empty);
            // A null DateOfIncorporation leaves the field empty instead of printing a default
            // date.
            if (fields.ContainsKey("Kyc_DateOfIncorporation"))
                fields["Kyc_DateOfIncorporation"].SetValue(
                    application.KycDetails.DateOfIncorporation.HasValue
                        ? application.KycDetails.DateOfIncorporation.Value.ToString("yyyy-MM-dd")
                        : string.Empty
                );
        }

        // KycLeiDetails (list, concatenate values)
        if (application.KycLeiDetails != null && application.KycLeiDetails.Any())
        {
            // Each column becomes one comma-separated string kept in list order, and the two
            // fields line up only by position. For example, entries with TRC numbers A and B and
            // countries X and Y give "A, B" and "X, Y". A null entry still takes a slot, so a null
            // between A and B gives "A, , B".
            string trcList = string.Join(", ", application.KycLeiDetails.Select(x => x?.TrcNumber));
            if (fields.ContainsKey("KycLei_TrcNumbers"))
                fields["KycLei_TrcNumbers"].SetValue(trcList);
            string countryList = string.Join(", ", application.KycLeiDetails.Select(x => x?.CountryOfTaxResidence));
            if (fields.ContainsKey("KycLei_CountryOfTaxResidence"))
                fields["KycLei_CountryOfTaxResidence"].SetValue(countryList);
        }

        // AddressDetails (concatenate all addresses)
        if (application.AddressDetails != null && application.AddressDetails.Any())
        {
            // Each address becomes one line, and the lines are joined with a newline, which shows
            // as separate lines only in a multiline field. For example, flat "12", building "Rose
            // House", road "MG Road", town "Pune" and zip "411001" give "12 Rose House, MG Road,
            // Pune, 411001". A null entry still adds a line of bare separators, " , , , ".
            string allAddresses = string.Join("\n", application.AddressDetails.Select(x =>
                $"{x?.FlatBlockNo} {x?.BuildingPremisesVillageName}, {x?.RoadStreetLaneName}, {x?.TownCityDistrict}, {x?.ZipCode}"));
            if (fields.ContainsKey("Addresses"))
                fields["Addresses"].SetValue(allAddresses);
        }

        // TelephoneNumberDetails (concatenate all)
        if (application.TelephoneNumberDetails != null && application.TelephoneNumberDetails.Any())
        {
            // Each number is country code, STD code and number joined by dashes, such as
            // "91-22-12345678", and numbers are separated by ", ". A null part keeps its dash, so
            // a missing STD code gives "91--12345678".
            string phoneNums = string.Join(", ", application.TelephoneNumberDetails.Select(x =>
                $"{x?.CountryCode}-{x?.StdCode}-{x?.PhoneNumber}"));
            if (fields.ContainsKey("PhoneNumbers"))
                fields["PhoneNumbers"].SetValue(phoneNums);
        }

        // ContactDetails
        if (application.ContactDetails != null)
        {
            // Contact values are copied as given, each left blank when null.
            if (fields.ContainsKey("Contact_FaxNumber"))
                fields["Contact_FaxNumber"].SetValue(application.ContactDetails.FaxNumber ?? string.Empty);
            if (fields.ContainsKey("Contact_Website"))
                fields["Contact_Website"].SetValue(application.ContactDetails.Website ?? string.Empty);
            if (fields.ContainsKey("Contact_MobileNumber"))
                fields["Contact_MobileNumber"].SetValue(application.ContactDetails.MobileNumber ?? string.Empty);
            if (fields.ContainsKey("Contact_EmailId"))
                fields["Contact_EmailId"].SetValue(application.ContactDetails.EmailId ?? string.Empty);
        }

        // ComplianceOfficerDetails
        if (application.ComplianceOfficerDetails != null)
        {
            if (fields.ContainsKey("ComplianceOfficer_Name"))
                fields["ComplianceOfficer_Name"].SetValue(application.ComplianceOfficerDetails.Name ?? string.Empty);
            if (fields.ContainsKey("ComplianceOfficer_JobTitle"))
                fields["ComplianceOfficer_JobTitle"].SetValue(application.ComplianceOfficerDetails.JobTitle ?? string.Empty);
            if (fields.ContainsKey("ComplianceOfficer_PhoneNumber"))
                fields["ComplianceOfficer_PhoneNumber"].SetValue(application.ComplianceOfficerDetails.PhoneNumber ?? string.Empty);
            // The officer's Status follows the same rule as the application Status: null gives
            // empty, otherwise ToString text.
            if (fields.ContainsKey("ComplianceOfficer_Status"))
                fields["ComplianceOfficer_Status"].SetValue(application.ComplianceOfficerDetails.Status?.ToString() ?? string.Empty);
        }

        // ComplianceOfficerEmail
        if (application.ComplianceOfficerEmail != null)
        {
            // ComplianceOfficerEmail is checked separately from ComplianceOfficerDetails, so these
            // two fields can be filled when the officer details are null, and the other way round.
            if (fields.ContainsKey("ComplianceOfficer_Email"))
                fields["ComplianceOfficer_Email"].SetValue(application.ComplianceOfficerEmail.Email ?? string.Empty);
            if (fields.ContainsKey("ComplianceOfficer_Email_Status"))
                fields["ComplianceOfficer_Email_Status"].SetValue(application.ComplianceOfficerEmail.Status?.ToString() ?? string.Empty);
        }

        // KycDocuments (array)
        if (application.KycDocuments != null && application.KycDocuments.Any())
        {
            // One line per document, such as "Type: Passport, Identifier: X1234567"; each value's
            // text comes from interpolation, so a null value or null entry prints as nothing after
            // its label.
            string allDocs = string.Join("\n", application.KycDocuments.Select(x =>
                $"Type: {x?.DocumentType}, Identifier: {x?.DocumentIdentifier}"));
            if (fields.ContainsKey("KycDocuments"))
                fields["KycDocuments"].SetValue(allDocs);
        }

        // RegulatoryAuthorityDetails
        if (application.RegulatoryAuthorityDetails != null)
        {
            // Authority values are copied straight across, and each field is left blank when its
            // value is null.
            if (fields.ContainsKey("RegulatoryAuthority_Name"))
                fields["RegulatoryAuthority_Name"].SetValue(application.RegulatoryAuthorityDetails.RegulatoryAuthorityName ?? string.Empty);
            if (fields.ContainsKey("RegulatoryAuthority_Country"))
                fields["RegulatoryAuthority_Country"].SetValue(application.RegulatoryAuthorityDetails.RegulatoryAuthorityCountry ?? string.Empty);
            if (fields.ContainsKey("RegulatoryAuthority_Website"))
                fields["RegulatoryAuthority_Website"].SetValue(application.RegulatoryAuthorityDetails.RegulatoryAuthorityWebsite ?? string.Empty);
            if (fields.ContainsKey("RegulatoryAuthority_RegNumber"))
                fields["RegulatoryAuthority_RegNumber"].SetValue(application.RegulatoryAuthorityDetails.RegulatoryAuthorityRegNumber ?? string.Empty);
            if (fields.ContainsKey("RegulatoryAuthority_Category"))
                fields["RegulatoryAuthority_Category"].SetValue(application.RegulatoryAuthorityDetails.RegulatoryAuthorityCategory ?? string.Empty);
        }

        // GlobalCustodianDetails
        if (application.GlobalCustodianDetails != null)
        {
            // Custodian values are copied the same way, independent of the Registration_Custodian
            // fields further down.
            if (fields.ContainsKey("GlobalCustodian_Name"))
                fields["GlobalCustodian_Name"].SetValue(application.GlobalCustodianDetails.Name ?? string.Empty);
            if (fields.ContainsKey("GlobalCustodian_Country"))
                fields["GlobalCustodian_Country"].SetValue(application.GlobalCustodianDetails.Country ?? string.Empty);
            if (fields.ContainsKey("GlobalCustodian_RegistrationNumber"))
                fields["GlobalCustodian_RegistrationNumber"].SetValue(application.GlobalCustodianDetails.RegistrationNumber ?? string.Empty);
            if (fields.ContainsKey("GlobalCustodian_Address"))
                fields["GlobalCustodian_Address"].SetValue(application.GlobalCustodianDetails.Address ?? string.Empty);
        }

        // DeclarationUndertakingDetails
        if (application.DeclarationUndertakingDetails != null)
        {
            if (fields.ContainsKey("Declaration_Name"))
                fields["Declaration_Name"].SetValue(application.DeclarationUndertakingDetails.Name ?? string.Empty);
            if (fields.ContainsKey("Declaration_Capacity"))
                fields["Declaration_Capacity"].SetValue(application.DeclarationUndertakingDetails.Capacity ?? string.Empty);
            // Date and DateOfSignature are formatted directly with no HasValue check, unlike
            // DateOfIncorporation above, so both are written whenever this section exists.
            if (fields.ContainsKey("Declaration_Date"))
                fields["Declaration_Date"].SetValue(application.DeclarationUndertakingDetails.Date.ToString("yyyy-MM-dd"));
            if (fields.ContainsKey("Declaration_Place"))
                fields["Declaration_Place"].SetValue(application.DeclarationUndertakingDetails.Place ?? string.Empty);
            if (fields.ContainsKey("Declaration_SignatoryName"))
                fields["Declaration_SignatoryName"].SetValue(application.DeclarationUndertakingDetails.NameOfSignatory ?? string.Empty);
            if (fields.ContainsKey("Declaration_SignatoryDesignation"))
                fields["Declaration_SignatoryDesignation"].SetValue(application.DeclarationUndertakingDetails.DesignationOfSignatory ?? string.Empty);
            if (fields.ContainsKey("Declaration_SignatureDate"))
                fields["Declaration_SignatureDate"].SetValue(application.DeclarationUndertakingDetails.DateOfSignature.ToString("yyyy-MM-dd"));
            // Signature is written into the field as text; no image is placed on the page.
            if (fields.ContainsKey("Declaration_Signature"))
                fields["Declaration_Signature"].SetValue(application.DeclarationUndertakingDetails.Signature ?? string.Empty);
        }

        // IsBank
        if (application.IsBank != null)
        {
            // NameOfBank is written even when IsBank is false, so the two fields are not checked
            // against each other.
            if (fields.ContainsKey("IsBank_IsBank"))
                fields["IsBank_IsBank"].SetValue(application.IsBank.IsBank ? "Yes" : "No");
            if (fields.ContainsKey("IsBank_NameOfBank"))
                fields["IsBank_NameOfBank"].SetValue(application.IsBank.NameOfBank ?? string.Empty);
            if (fields.ContainsKey("IsBank_HaveOfficeInIndia"))
                fields["IsBank_HaveOfficeInIndia"].SetValue(application.IsBank.HaveOfficeInIndia ? "Yes" : "No");
        }

        // KraPermission
        if (application.kraPermission != null)
        {
            // The == true comparison prints "Yes" only for true; false, and null if the member is
            // nullable, both print "No".
            if (fields.ContainsKey("KraPermission_IsKraRequired"))
                fields["KraPermission_IsKraRequired"].SetValue(application.kraPermission.IsKraRequired == true ? "Yes" : "No");
            if (fields.ContainsKey("KraPermission_NameOfFvciRepresentative"))
                fields["KraPermission_NameOfFvciRepresentative"].SetValue(application.kraPermission.NameOfFvciRepresentative ?? string.Empty);
            // The three email fields are filled independently, so an unused slot is simply blank.
            if (fields.ContainsKey("KraPermission_Email1"))
                fields["KraPermission_Email1"].SetValue(application.kraPermission.Email1 ?? string.Empty);
            if (fields.ContainsKey("KraPermission_Email2"))
                fields["KraPermission_Email2"].SetValue(application.kraPermission.Email2 ?? string.Empty);
            if (fields.ContainsKey("KraPermission_Email3"))
                fields["KraPermission_Email3"].SetValue(application.kraPermission.Email3 ?? string.Empty);
            if (fields.ContainsKey("KraPermission_PhoneNumber"))
                fields["KraPermission_PhoneNumber"].SetValue(application.kraPermission.PhoneNumber ?? string.Empty);
        }

        // OwnershipDetails
        if (application.OwnershipDetails != null)
        {
            if (fields.ContainsKey("Ownership_IsNoEntityHoldingGt"))
                fields["Ownership_IsNoEntityHoldingGt"].SetValue(application.OwnershipDetails.IsNoEntityHoldingGt ? "Yes" : "No");
            // EntityHolding uses its default ToString, so if it is numeric, the decimal separator
            // follows the current culture.
            if (fields.ContainsKey("Ownership_EntityHolding"))
                fields["Ownership_EntityHolding"].SetValue(application.OwnershipDetails.EntityHolding.ToString());
        }

        // IncomeDetails
        if (application.IncomeDetails != null)
        {
            var incomeDetails = application.IncomeDetails;
            // A null or empty SourceOfIncome leaves "Source: " with nothing after it; otherwise
            // its values are joined with ", ", the same separator used between the parts of the
            // detail string.
            string sourceOfIncome = incomeDetails.SourceOfIncome != null && incomeDetails.SourceOfIncome.Length > 0
                ? string.Join(", ", incomeDetails.SourceOfIncome)
                : string.Empty;
            // All income data goes into one field. For example, sources Salary and Dividends, code
            // B01, gross 500000 and net 2000000 give "Source: Salary, Dividends, Code: B01, Gross:
            // 500000, Net: 2000000, AsOn: " followed by the date as yyyy-MM-dd.
            string detail = $"Source: {sourceOfIncome}, Code: {incomeDetails.CodeOfBusiness}, Gross: {incomeDetails.GrossAnnualIncome}, Net: {incomeDetails.NetWorth}, AsOn: {incomeDetails.AsOnDate:yyyy-MM-dd}";
            if (fields.ContainsKey("IncomeDetails"))
                fields["IncomeDetails"].SetValue(detail);
        }

        // RegistrationDetails
        if (application.RegistrationDetails != null)
        {
            // TypeOfApplicant and TypeOfEntity are written through ToString, so if they are enums,
            // the member name is printed rather than its number.
            if (fields.ContainsKey("Registration_TypeOfApplicant"))
                fields["Registration_TypeOfApplicant"].SetValue(application.RegistrationDetails.TypeOfApplicant.ToString());
            if (fields.ContainsKey("Registration_OtherTypeOfApplicant"))
                fields["Registration_OtherTypeOfApplicant"].SetValue(application.RegistrationDetails.OtherTypeOfApplicant ?? string.Empty);
            if (fields.ContainsKey("Registration_TypeOfEntity"))
                fields["Registration_TypeOfEntity"].SetValue(application.RegistrationDetails.TypeOfEntity.ToString());
            if (fields.ContainsKey("Registration_IsProvidedFactaCrsProvided"))
                fields["Registration_IsProvidedFactaCrsProvided"].SetValue(application.RegistrationDetails.IsProvidedFactaCrsProvided ? "Yes" : "No");
            if (fields.ContainsKey("Registration_IsComingFromGlobalCustodian"))
                fields["Registration_IsComingFromGlobalCustodian"].SetValue(application.RegistrationDetails.IsComingFromGlobalCustodian ? "Yes" : "No");
            // The DDP, custodian, DP and bank name/number pairs are copied as given, blank when
            // null.
            if (fields.ContainsKey("Registration_DdpName"))
                fields["Registration_DdpName"].SetValue(application.RegistrationDetails.DdpName ?? string.Empty);
            if (fields.ContainsKey("Registration_DdpRegistrationNumber"))
                fields["Registration_DdpRegistrationNumber"].SetValue(application.RegistrationDetails.DdpRegistrationNumber ?? string.Empty);
            if (fields.ContainsKey("Registration_CustodianName"))
                fields["Registration_CustodianName"].SetValue(application.RegistrationDetails.CustodianName ?? string.Empty);
            if (fields.ContainsKey("Registration_CustodianRegistrationNumber"))
                fields["Registration_CustodianRegistrationNumber"].SetValue(application.RegistrationDetails.CustodianRegistrationNumber ?? string.Empty);
            if (fields.ContainsKey("Registration_DpName"))
                fields["Registration_DpName"].SetValue(application.RegistrationDetails.DpName ?? string.Empty);
            if (fields.ContainsKey("Registration_DpRegistrationNumber"))
                fields["Registration_DpRegistrationNumber"].SetValue(application.RegistrationDetails.DpRegistrationNumber ?? string.Empty);
            if (fields.ContainsKey("Registration_BankName"))
                fields["Registration_BankName"].SetValue(application.RegistrationDetails.BankName ?? string.Empty);
            if (fields.ContainsKey("Registration_BankAddress"))
                fields["Registration_BankAddress"].SetValue(application.RegistrationDetails.BankAddress ?? string.Empty);
            if (fields.ContainsKey("Registration_IsAssociatedWithSecuritiesMarket"))
                fields["Registration_IsAssociatedWithSecuritiesMarket"].SetValue(application.RegistrationDetails.IsAssociatedWithSecuritiesMarket ? "Yes" : "No");
            if (fields.ContainsKey("Registration_DoesHoldPan"))
                fields["Registration_DoesHoldPan"].SetValue(application.RegistrationDetails.DoesHoldPan ? "Yes" : "No");
            // PanNumber is written whatever DoesHoldPan says.
            if (fields.ContainsKey("Registration_PanNumber"))
                fields["Registration_PanNumber"].SetValue(application.RegistrationDetails.PanNumber ?? string.Empty);
            if (fields.ContainsKey("Registration_IsViolatedLaw"))
                fields["Registration_IsViolatedLaw"].SetValue(application.RegistrationDetails.IsViolatedLaw ? "Yes" : "No");
        }

        // BenificialOwnershipByControlBoDetails (array)
        if (application.BenificialOwnershipByControlBoDetails != null && application.BenificialOwnershipByControlBoDetails.Any())
        {
            // One line per beneficial owner. IsIndividual prints "Yes" only when true, and
            // ControlPercentage uses its default formatting with no percent sign, so 25.5 gives
            // "Percentage: 25.5".
            string allBo = string.Join("\n", application.BenificialOwnershipByControlBoDetails.Select(x =>
                $"Name: {x?.NameOfBo}, Control: {x?.MethodOfControl}, Country: {x?.Country}, Percentage: {x?.ControlPercentage}, IsIndividual: {(x?.IsIndividual == true ? "Yes" : "No")}"));
            if (fields.ContainsKey("BenificialOwnershipByControlBoDetails"))
                fields["BenificialOwnershipByControlBoDetails"].SetValue(allBo);
        }

        // InfoBasicOfOwnershipBoDetails (array)
        if (application.InfoBasicOfOwnershipBoDetails != null && application.InfoBasicOfOwnershipBoDetails.Any())
        {
            // Same one-line-per-owner layout as above, with Stake, NameOfEntity and
            // StakePercentage in place of the control details.
            string allInfoBo = string.Join("\n", application.InfoBasicOfOwnershipBoDetails.Select(x =>
                $"Name: {x?.NameOfBo}, Stake: {x?.Stake}, Entity: {x?.NameOfEntity}, Country: {x?.Country}, Percentage: {x?.StakePercentage}, IsIndividual: {(x?.IsIndividual == true ? "Yes" : "No")}"));
            if (fields.ContainsKey("InfoBasicOfOwnershipBoDetails"))
                fields["InfoBasicOfOwnershipBoDetails"].SetValue(allInfoBo);
        }

        // SubClassDetails (array)
        if (application.SubClassDetails != null && application.SubClassDetails.Any())
        {
            // Only each sub-class's Name is printed, one per line.
            string allSubClasses = string.Join("\n", application.SubClassDetails.Select(x => $"Name: {x?.Name}"));
            if (fields.ContainsKey("SubClassDetails"))
                fields["SubClassDetails"].SetValue(allSubClasses);
        }

        // IncidentsOfLawViolation
        if (application.IncidentsOfLawViolation != null)
        {
            if (fields.ContainsKey("IncidentsOfLawViolation_Description"))
                fields["IncidentsOfLawViolation_Description"].SetValue(application.IncidentsOfLawViolation.Description ?? string.Empty);
        }

        // IndianMarketAssocians (array: take first if exists)
        if (application.IndianMarketAssocians != null && application.IndianMarketAssocians.Any())
        {
            // Only the first IndianMarketAssocians entry is written; second and later entries do
            // not appear in the PDF.
            if (fields.ContainsKey("IndianMarketAssocians_Name"))
                fields["IndianMarketAssocians_Name"].SetValue(application.IndianMarketAssocians[0].Name ?? string.Empty);
            if (fields.ContainsKey("IndianMarketAssocians_AssociatedAs"))
                fields["IndianMarketAssocians_AssociatedAs"].SetValue(application.IndianMarketAssocians[0].AssociatedAs ?? string.Empty);
            if (fields.ContainsKey("IndianMarketAssocians_RegistrationNumber"))
                fields["IndianMarketAssocians_RegistrationNumber"].SetValue(application.IndianMarketAssocians[0].RegistrationNumber ?? string.Empty);
            if (fields.ContainsKey("IndianMarketAssocians_PeriodOfRegistration"))
                fields["IndianMarketAssocians_PeriodOfRegistration"].SetValue(application.IndianMarketAssocians[0].PeriodOfRegistration ?? string.Empty);
        }

        // Ensure the PDF is read-only (flattened) and saved
        form.FlattenFields();
        // FlattenFields, called just above, turns the field values into page content and removes
        // the form, so the output can no longer be edited as a form. Close then writes the whole
        // document into output, and it has to run before the bytes are read, or the array would be
        // incomplete.
        pdfDoc.Close();

        // ToArray copies the stream's buffer and works even after the writer has closed the
        // MemoryStream, so it returns the complete PDF.
        return output.ToArray();
    }
    }
}
