/*
 * Renders the tabular sections of an application form into an iTextSharp Document, with one method
 * per section. Each method reads the Application model, fills a fixed-width table cell by cell and
 * adds it to the document. Cells flow left to right and wrap to a new row once the column count is
 * filled, so the sequence of colspans and rowspans in each method is what shapes its rows. The
 * cell helpers differ in font size, alignment and whether they take a ready-made Phrase; the
 * class-level arialFont and unicodeFont supply fonts for phrases and tick marks. Canvas helpers
 * draw at absolute page positions, and paragraph helpers add indented or centred text.
 */
using Dapper;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

public partial class PdfGeneratorService : IPdfGeneratorService
{
    #region Table Functions
    /// <summary>
    /// Builds the investment manager section as a four-column table in which each cell holds a
    /// label with its value on a second line. Name, type and country each span the full width,
    /// telephone and fax share one row at two columns each, and e-mail closes the table. The
    /// manager object is dereferenced without a null check, so ekycForm and investmentManager must
    /// both be present.
    /// </summary>
    private static void AddInvestmentManagerTable(Document document, SELVOTEC.Models.Application.Application data)
    {
        // Initialize data
        var fvciInvestmentManagerDetails = data.ekycForm.investmentManager;
        var FVCIInvestmenttable = new PdfPTable(4)
        {
            WidthPercentage = 80
        };
        AddTableCellForSmallSize(FVCIInvestmenttable, "Name of entity\n" + fvciInvestmentManagerDetails.NameOfEntity, false, 4, 1, height: 30);

        AddTableCellForSmallSize(FVCIInvestmenttable, "Type of entity\n" + fvciInvestmentManagerDetails.TypeOfEntity, false, 4, 1, height: 30);

        // Finds the country by matching each countrymaster entry's country_code against the
        // manager's Country.short_code. A null countrymaster, a null Country or no matching entry
        // all yield an empty name. The entries are read as dynamic, so each must expose
        // country_code as a string and country_name.
        string countryName = countrymaster == null ? string.Empty : (((IEnumerable<dynamic>)countrymaster).FirstOrDefault(i => (string)i.country_code == fvciInvestmentManagerDetails.Country?.short_code)?.country_name ?? string.Empty);

        AddTableCellForSmallSize(FVCIInvestmenttable, "Country\n" + countryName, false, 4, 1, height: 30);

        AddTableCellForSmallSize(FVCIInvestmenttable, "Telephone no/Mobile no\n" + fvciInvestmentManagerDetails.TelephoneNumber, false, 2, 1, height: 30);

        AddTableCellForSmallSize(FVCIInvestmenttable, "Fax No.\n" + fvciInvestmentManagerDetails.FaxNumber, false, 2, 1, height: 30);

        AddTableCellForSmallSize(FVCIInvestmenttable, "E-mail id\n" + fvciInvestmentManagerDetails.EmailId, false, 4, 1, height: 30);
        // The table appears in the PDF only at this point, after every cell has been queued, so
        // the document must already be open.
        document.Add(FVCIInvestmenttable);
    }
    /// <summary>
    /// Lays out the compliance officer as label/value pairs over four columns. Name, job title and
    /// e-mail each take a one-column label and a three-column value, while telephone and fax share
    /// a row at one column each. A null complianceOfficerInfo leaves every value cell empty, but
    /// ekycForm itself must not be null.
    /// </summary>
    private static void AddComplianceOfficerTable(Document document, SELVOTEC.Models.Application.Application data)
    {
        var complianceOfficer = data.ekycForm.complianceOfficerInfo;

        var table = new PdfPTable(4) { WidthPercentage = 80 };
        AddTableCellForSmallSize(table, "Name", false, 1, 1, height: 30);

        AddTableCellForSmallSize(table, complianceOfficer?.ComplianceOfficerInfoName ?? string.Empty, false, 3, 1, height: 30);

        AddTableCellForSmallSize(table, "Job Title", false, 1, 1, height: 30);

        AddTableCellForSmallSize(table, complianceOfficer?.ComplianceOfficerInfoJob ?? string.Empty, false, 3, 1, height: 30);

        AddTableCellForSmallSize(table, "Telephone No", false, 1, 1, height: 30);

        AddTableCellForSmallSize(table, complianceOfficer?.ComplianceOfficerInfoMobile ?? string.Empty, false, 1, 1, height: 30);

        AddTableCellForSmallSize(table, "Fax No.", false, 1, 1, height: 30);
        AddTableCellForSmallSize(table, complianceOfficer?.ComplianceOfficerInfoFax ?? string.Empty, false, 1, 1, height: 30);

        AddTableCellForSmallSize(table, "Email Id", false, 1, 1, height: 30);
        AddTableCellForSmallSize(table, complianceOfficer?.ComplianceOfficerInfoEmail ?? string.Empty, false, 3, 1, height: 30);

        document.Add(table);
    }
    private static void AddBeneficialOwnerTable(Document document, SELVOTEC.Models.Application.Application data)
    {
        // Eight columns, one for each numbered field of the beneficial owner form.
        var table = new PdfPTable(8)
        {
            WidthPercentage = 80
        };


        // Every header cell spans two rows, so the eight headers fill the first two rows. The
        // "(1)" to "(8)" numbering cells therefore start on the third row.
        AddTableCell(table, "Sr. No", true, 1, 2, height: 220);
        AddTableCell(table, "Name & Address of the Beneficial Owner (Natural Person)", true, 1, 2, height: 220);
        AddTableCell(table, "Date of Birth", true, 1, 2, height: 220);
        AddTableCell(table, "Tax Residency Jurisdiction", true, 1, 2, height: 220);
        AddTableCell(table, "Nationality", true, 1, 2, height: 220);
        AddTableCell(table, "Whether acting alone or together, or through one or more natural person as group with their name & address", true, 1, 2, height: 220);
        AddTableCell(table, "Beneficial Owner (Group BO) Percentage Shareholding/ Capital/Profit Ownership in the FVCIs", true, 1, 2, height: 220);
        AddTableCell(table, "Tax Number/Residency Social Security Number/Passport Number of BO/any other Government issued identity document (example Driving Licence) [Please provide any]", true, 1, 2, height: 220);
        // anextureForm must not be null, but a null SignatoryRows simply gives a table with
        // headers and numbering and no owner rows.
        var signatoryRows = data.anextureForm.SignatoryRows;

        List<SELVOTEC.Models.Application.OwnerDetail> ownerDetails = new List<SELVOTEC.Models.Application.OwnerDetail>();

        if (signatoryRows != null)
        {
            // Flattens the owners of every signatory into one list in signatory order, so serial
            // numbers run on across signatories. For example, two owners under the first signatory
            // and one under the second are numbered 1, 2 and 3. Each signatory's OwnerDetails must
            // be non-null for AddRange.
            foreach (SELVOTEC.Models.Application.SignatoryRow signatoryRow in signatoryRows)
            {
                ownerDetails.AddRange(signatoryRow.OwnerDetails);
            }
        }


        table.WidthPercentage = 80;
        // Column number row that matches the eight headers above, one cell per column.
        AddTableCell(table, "(1)", false, height: 25);
        AddTableCell(table, "(2)", false, height: 25);
        AddTableCell(table, "(3)", false, height: 25);
        AddTableCell(table, "(4)", false, height: 25);
        AddTableCell(table, "(5)", false, height: 25);
        AddTableCell(table, "(6)", false, height: 25);
        AddTableCell(table, "(7)", false, height: 25);
        AddTableCell(table, "(8)", false, height: 25);
        if (ownerDetails != null)
        {
            for (int i = 0; i < ownerDetails.Count; i++)
            {
                // The serial number is the one-based position in the flattened list, and the eight
                // cells below fill exactly one row per owner.
                AddTableCell(table, (i + 1).ToString(), false, height: 25);
                AddTableCell(table, ownerDetails[i].NameAddressOfBo ?? string.Empty, false, height: 25);

                AddTableCell(table, ownerDetails[i].DateOfBirthOfBo.ToString() ?? string.Empty, false, height: 25);
                // Jurisdiction and nationality are objects, so only their name is printed, and a
                // missing object prints an empty cell.
                AddTableCell(table, ownerDetails[i].TaxResidencyJuridiction?.name ?? string.Empty, false, height: 25);
                AddTableCell(table, ownerDetails[i].Nationality?.name ?? string.Empty, false, height: 25);
                AddTableCell(table, ownerDetails[i].ActingAloneOrMoreNaturalPerson ?? string.Empty, false, height: 25);
                AddTableCell(table, ownerDetails[i].BoGroupPercentageShareHolding ?? string.Empty, false, height: 25);
                AddTableCell(table, ownerDetails[i].IdentityDocument ?? string.Empty, false, height: 25);

            }
        }

        document.Add(table);
    }
    private static void AddBeneficialOwnerTablePending(Document document, SELVOTEC.Models.Application.Application data)
    {

    }
    /// <summary>
    /// Builds the income section over six columns with relative widths 1:3:2:4:2:4. The first two
    /// columns hold the item letter and its particulars. The last four hold details, either merged
    /// into one cell or split into two code/description pairs.
    /// </summary>
    private static void AddIncomeTable(Document document, SELVOTEC.Models.Application.Application data)
    {
        var table = new PdfPTable(6)
        {
            WidthPercentage = 80
        };

        // Define relative widths for columns
        table.SetWidths(new float[] { 1, 3, 2, 4, 2, 4 });

        // Initialize data
        var incomeDetails = data.ekycForm.incomeDetails;

        // Row 1: Headers
        AddTableCell(table, " ", true, height: 25);
        AddTableCell(table, "Particulars", true, height: 25);
        // The Details header spans the four detail columns, completing the first row.
        AddTableCell(table, "Details", true, 4, height: 25);

        // Row 2: Source of Income
        AddTableCell(table, "a)", false, height: 25);
        // The source list phrase below fills the remaining four columns of this row.
        AddTableCell(table, "Source of Income:", false, height: 25);

        // Parse selected income sources
        var incomeSourceSelected = new HashSet<string>(incomeDetails?.IncomeSource?.Select(i => i.ToString()) ?? Enumerable.Empty<string>());
        var businessCodeSelected = new HashSet<string>(string.IsNullOrEmpty(incomeDetails?.BusinessCode) ? Array.Empty<string>() : new[] { incomeDetails.BusinessCode });
        // Create a Phrase for the "Source of Income" cell
        var sourceOfIncomePhrase = new Phrase();

        // Add the header text
        sourceOfIncomePhrase.Add(new Chunk("Please select the most appropriate:\n", arialFont));

        // Define the list of sources and their indices
        var sources = new[]
        {
                "1) Capital Gains",
                "2) Income from Business/Profession",
                "3) No Income",
                "4) Income from Other Sources",
                "5) Income from House Property"
         };

        // Loop through the sources and apply conditional formatting
        for (int i = 0; i < sources.Length; i++)
        {

            // The one-based position links each listed source to its stored value. For example,
            // IncomeSource holding 2 and 4 ticks the business and other sources lines in
            // unicodeFont. Unticked lines get three spaces in place of the tick so their text
            // stays roughly aligned.
            string index = (i + 1).ToString();

            sourceOfIncomePhrase.Add(
                new Chunk(
                    (incomeSourceSelected.Contains(index) ? "✓ " : "   ") + sources[i] + "\n",
                    incomeSourceSelected.Contains(index) ? unicodeFont : arialFont
                )
            );
        }

        // Add the phrase to the table cell
        AddTableCellWithoutFont(table, sourceOfIncomePhrase, 4, height: 80);

        // Row 3: Code for Business / Profession
        AddTableCell(table, "b)", false, 1, 12, height: 25);
        // The letter and label cells span twelve rows: two for the Code/Business header, whose
        // cells span two rows each, and ten for the twenty codes placed two per row. This keeps
        // them beside the whole code list.
        AddTableCell(table, "Code for Business / Profession", false, 1, 12, height: 35);

        // Headers for the two columns
        AddTableCell(table, "Code", true, 1, 2);
        // These four header cells fill the columns to the right of the rowspanned letter and
        // label, one code/description pair per half.
        AddTableCell(table, "Business/Profession", true, 1, 2, height: 30);
        AddTableCell(table, "Code", true, 1, 2);
        AddTableCell(table, "Business/Profession", true, 1, 2, height: 30);

        // Fill rows with available data
        var businesses = new Dictionary<string, string>
        {
                { "01", "Medical Profession and Business" },
                { "11", "Films, TV and such other entertainment" },
                { "02", "Engineering" },
                { "12", "Information Technology" },
                { "03", "Architecture" },
                { "13", "Builders and Developers" },
                { "04", "Chartered Accountant/Accountancy" },
                { "14", "Stock Exchange Members, Share Brokers, Sub-Brokers" },
                { "05", "Interior Decoration" },
                { "15", "Performing Arts and Yatra" },
                { "06", "Technical Consultancy" },
                { "16", "Operation of Ships, Hovercraft, Aircrafts or Helicopters" },
                { "07", "Company Secretary" },
                { "17", "Plying Taxis, Lorries, Trucks, Buses or other Commercial Vehicles" },
                { "08", "Legal Practitioner and Solicitors" },
                { "18", "Ownership of Horses or Jockeys" },
                { "09", "Government Contractors" },
                { "19", "Cinema Halls and Other Theatres" },
                { "10", "Insurance Agency" },
                { "20", "Others" }
        };

        // Each entry produces a code cell and a description cell, so two entries fill one row of
        // the four free columns.
        foreach (var business in businesses)
        {
            var businessPhrase = new Phrase();

            // The code cell is a Phrase so that a ticked code can use unicodeFont for the tick
            // glyph while unticked codes stay in Arial.
            businessPhrase.Add(new Chunk(
            businessCodeSelected.Contains(business.Key) ? "✓ " + business.Key : "   " + business.Key,
            businessCodeSelected.Contains(business.Key) ? unicodeFont : arialFont
            ));

            AddTableCellWithoutFont(table, businessPhrase, 1, height: 25);
            AddTableCell(table, business.Value, false, height: 30);
        }

        // Row 5-6: Annual income and net worth
        var incomeDetailsGross = string.IsNullOrWhiteSpace(incomeDetails?.AnnualIncome)
       ? string.Empty
       : incomeDetails.AnnualIncome.Contains("(") && incomeDetails.AnnualIncome.Contains(")")
              ? "-" + incomeDetails.AnnualIncome.Replace("(", "").Replace(")", "").Trim()
              : incomeDetails.AnnualIncome.Trim();

        // The date prints as two-digit day and month with a four-digit year, and a missing date or
        // income block gives an empty string.
        var incomeDetailsAsOnDate = incomeDetails?.AsOnDate != null
            ? incomeDetails.AsOnDate.Value.ToString("dd/MM/yyyy")
            : string.Empty;

        // Net worth follows the same bracket-to-minus rule as gross income.
        var incomeDetailsNetWorth = string.IsNullOrWhiteSpace(incomeDetails?.AssetLess)
       ? string.Empty
       : incomeDetails.AssetLess.Contains("(") && incomeDetails.AssetLess.Contains(")")
              ? "-" + incomeDetails.AssetLess.Replace("(", "").Replace(")", "").Trim()
              : incomeDetails.AssetLess.Trim();

        // Annual Gross Income
        AddTableCell(table, "c)", false, height: 60);
        AddTableCell(table, "Gross Annual Income (in INR)", false, height: 60);
        AddTableCell(table, incomeDetailsGross, false, 4, height: 60);


        AddTableCell(table, "d)", false, height: 60);
        AddTableCell(table, "Net worth (Asset less liabilities) (in INR):", false, height: 60);
        // Net worth and its date share one cell. With no date the text still ends in " as on ",
        // and with neither value only " as on " remains.
        AddTableCell(table, incomeDetailsNetWorth + " as on " + incomeDetailsAsOnDate, false, 4, height: 60);

        document.Add(table);
    }

    /// <summary>
    /// Builds a three-column table with widths 1:3:3 for the proof of identity and proof of address
    /// values. These are passed on without a fallback, unlike most cells in this class.
    /// </summary>
    private static void AddProofTable(Document document, SELVOTEC.Models.Application.Application data)
    {
        var table = new PdfPTable(3)
        {
            WidthPercentage = 80
        };

        // Define relative widths for columns
        table.SetWidths(new float[] { 1, 3, 3 });

        // Row 1: Headers
        AddTableCell(table, " ", true); // Blank for alignment
        AddTableCell(table, "Particulars", true, height: 25);
        AddTableCell(table, "Details", true, height: 25);

        // Row 2: Proof of Identity
        AddTableCell(table, "a)", false, height: 25);
        AddTableCell(table, "Proof of identity (POI)", false, height: 25);
        AddTableCell(table, data.ekycForm?.proofOfIdentity, false, height: 25); // Fill dynamically

        // Row 3: Proof of Address
        AddTableCell(table, "b)", false, height: 25);
        AddTableCell(table, "Proof of Address (POA)", false, height: 25);
        AddTableCell(table, data.ekycForm?.proofOfAddress, false, height: 25); // Fill dynamically

        document.Add(table);
    }
    /// <summary>
    /// Builds a four-column table with widths 2:3:2:3. Name takes a one-column label and a
    /// three-column value, and country and web-site share the second row. The registration number
    /// and category rows pair a 60-point label with a three-column, 40-point value. A null
    /// registrationForm leaves the values empty.
    /// </summary>
    private static void AddRegulatoryTable(Document document, SELVOTEC.Models.Application.Application data)
    {
        var table = new PdfPTable(4) { WidthPercentage = 80 };

        table.SetWidths(new float[] { 2, 3, 2, 3 });

        AddTableCell(table, "Name", false, height: 25);
        AddTableCell(table, data.registrationForm?.RegulatoryAuthorityName ?? string.Empty, false, 3, height: 25);

        AddTableCell(table, "Country", false, height: 25);
        AddTableCell(table, data.registrationForm?.RegulatoryAuthorityCountry, false, height: 25);

        AddTableCell(table, "Web-site", false, height: 25);
        AddTableCell(table, data.registrationForm?.RegulatoryAuthorityWebsite ?? string.Empty, false, height: 25);

        AddTableCell(table, "Registration Number/Code with regulator, if any", false, 1, 1, 60);
        AddTableCell(table, data.registrationForm?.RegulatoryAuthorityRegNumber ?? string.Empty, false, 3, 1, 40);

        AddTableCell(table, "Category / Capacity in which the applicant is Regulated", false, 1, 1, 60);
        AddTableCell(table, data.registrationForm?.RegulatoryAuthorityCategory ?? string.Empty, false, 3, 1, 40);

        document.Add(table);
    }

    /// <summary>
    /// Builds a two-column label/value table from ThroughGlobalCustodian. A null form or custodian
    /// empties each value, and the country cell prints its name with no empty-string fallback.
    /// </summary>
    private static void AddCustodianTable(Document document, SELVOTEC.Models.Application.Application data)
    {
        var table = new PdfPTable(2) { WidthPercentage = 80 };
        table.SetWidths(new float[] { 3, 3 });

        AddTableCell(table, "If yes, please provide name of Global custodian", false, height: 25);
        AddTableCell(table, data.registrationForm?.ThroughGlobalCustodian?.ThroughGlobalCustodianName ?? string.Empty, false, height: 25);

        AddTableCell(table, "Name of Regulator", false, height: 25);
        AddTableCell(table, data.registrationForm?.ThroughGlobalCustodian?.ThroughGlobalCustodianName ?? string.Empty, false, height: 25);

        AddTableCell(table, "Country of Regulator", false, height: 25);
        AddTableCell(table, data.registrationForm?.ThroughGlobalCustodian?.ThroughGlobalCustodianCountry?.name, false, height: 25);

        AddTableCell(table, "Registration Number/ code with regulator, if any", false, height: 25);
        AddTableCell(table, data.registrationForm?.ThroughGlobalCustodian?.ThroughGlobalCustodianRegistration ?? string.Empty, false, height: 25);

        AddTableCell(table, "Address", false, height: 25);
        AddTableCell(table, data.registrationForm?.ThroughGlobalCustodian?.ThroughGlobalCustodianAddress ?? string.Empty, false, height: 25);

        document.Add(table);
    }
    /// <summary>
    /// Uses the same two-column, 10-point layout as the custodian, depository participant and bank
    /// tables. Any null step in the registrationForm chain prints an empty value.
    /// </summary>
    private static void AddDesignatedDepositoryParticipantTable(Document document, SELVOTEC.Models.Application.Application data)
    {
        var table = new PdfPTable(2) { WidthPercentage = 80 };
        table.SetWidths(new float[] { 3, 3 });

        // The label sits on the left and the value on the right, so each call pair makes one row.
        AddTableCellForSmallSize(table, "Name of the Designated Depository Participant", false, height: 30);
        AddTableCellForSmallSize(table, data.registrationForm?.DdpName?.Name ?? string.Empty, false, height: 30);

        AddTableCellForSmallSize(table, "SEBI Registration number for DDP/Custodian", false, height: 30);
        AddTableCellForSmallSize(table, data.registrationForm?.DdpName?.RegistrationNumber ?? string.Empty, false, height: 30);

        document.Add(table);
    }

    /// <summary>
    /// Builds a two-row custodian block with a name and a registration number, read from
    /// CustodianName.
    /// </summary>
    private static void AddCustodianDetailsTable(Document document, SELVOTEC.Models.Application.Application data)
    {
        var table = new PdfPTable(2) { WidthPercentage = 80 };
        table.SetWidths(new float[] { 3, 3 });

        AddTableCellForSmallSize(table, "Name of the Custodian", false, height: 30);
        AddTableCellForSmallSize(table, data.registrationForm?.CustodianName?.Name ?? string.Empty, false, height: 30);

        AddTableCellForSmallSize(table, "SEBI Registration number for Custodian", false, height: 30);
        AddTableCellForSmallSize(table, data.registrationForm?.CustodianName?.RegistrationNumber ?? string.Empty, false, height: 30);

        document.Add(table);
    }
    /// <summary>
    /// Builds a two-row depository participant block read from DpName, laid out like the designated
    /// participant table.
    /// </summary>
    private static void AddDepositoryParticipantTable(Document document, SELVOTEC.Models.Application.Application data)
    {
        var table = new PdfPTable(2) { WidthPercentage = 80 };
        table.SetWidths(new float[] { 3, 3 });

        AddTableCellForSmallSize(table, "Name of the Depository Participant", false, height: 30);
        AddTableCellForSmallSize(table, data.registrationForm?.DpName?.Name ?? string.Empty, false, height: 30);

        AddTableCellForSmallSize(table, "SEBI Registration number for Depository Participant", false, height: 30);
        AddTableCellForSmallSize(table, data.registrationForm?.DpName?.RegistrationNumber ?? string.Empty, false, height: 30);

        document.Add(table);
    }
    /// <summary>
    /// Uses a nested DesignatedBank object: the bank name comes from its DesignatedBankName, and
    /// the address is stored directly on it.
    /// </summary>
    private static void AddDesignatedBankTable(Document document, SELVOTEC.Models.Application.Application data)
    {
        var table = new PdfPTable(2) { WidthPercentage = 80 };
        table.SetWidths(new float[] { 3, 3 });

        AddTableCellForSmallSize(table, "Name of the Bank and Branch", false, height: 30);
        AddTableCellForSmallSize(table, data.registrationForm?.DesignatedBank?.DesignatedBankName?.Name ?? string.Empty, false, height: 30);

        AddTableCellForSmallSize(table, "Address", false, height: 30);
        AddTableCellForSmallSize(table, data.registrationForm?.DesignatedBank?.DesignatedBankAddress ?? string.Empty, false, height: 30);

        document.Add(table);
    }
    private static void AddPriorAssociationTable(Document document, SELVOTEC.Models.Application.Application data)
    {
        // Four bold header columns, followed by one row per prior association.
        var table = new PdfPTable(4) { WidthPercentage = 80 };

        AddTableCellForSmallSize(table, "Name of the Entity", true, height: 30);
        AddTableCellForSmallSize(table, "Registered/associated as", true, height: 30);
        AddTableCellForSmallSize(table, "SEBI Registration No.(If applicable)", true, height: 30);
        AddTableCellForSmallSize(table, "Period of registration", true, height: 30);
        // A missing registration form prints the header row alone. Every prior association row
        // needs a RegistrationPeriod with at least two elements. The period prints as "first-second".
        foreach (var row in data.registrationForm?.PriorAssiciationRows ?? new List<SELVOTEC.Models.Application.PriorAssociationRow>())
        {
            AddTableCellForSmallSize(table, row.EntityName ?? string.Empty, false, height: 30);
            AddTableCellForSmallSize(table, row.RegistrationType ?? string.Empty, false, height: 30);
            AddTableCellForSmallSize(table, row.SebiRegNumber ?? string.Empty, false, height: 30);
            // Joins the first two period elements with a hyphen using each one's ToString, so a
            // period of [a, b] prints "a-b". Any further elements are ignored.
            AddTableCellForSmallSize(table, row.RegistrationPeriod[0].ToString() + "-" + row.RegistrationPeriod[1].ToString(), false, height: 30);
        }


        document.Add(table);
    }

    /// <summary>
    /// Adds a cell in 10-point Arial, bold for headers, with the default left alignment. Only text
    /// that is exactly "✓" switches to unicodeFont so the tick glyph renders; a tick inside longer
    /// text stays in Arial. FixedHeight keeps the row at the given height whatever the content, and
    /// spans are set only when they are greater than one.
    /// </summary>
    private static void AddTableCellForSmallSize(PdfPTable table, string text, bool isHeader, int colspan = 1, int rowspan = 1, int height = 30)
    {

        var font = FontFactory.GetFont("Arial", 10, isHeader ? Font.BOLD : Font.NORMAL);

        var textFont = (text == "✓") ? unicodeFont : font;

        var cell = new PdfPCell(new Phrase(text, textFont)) { FixedHeight = height };
        if (colspan > 1) cell.Colspan = colspan;
        if (rowspan > 1) cell.Rowspan = rowspan;
        table.AddCell(cell);
    }
    /// <summary>
    /// Works like the small-size helper, but uses 12-point Arial, centres the text and defaults to
    /// a 25-point height. It has no tick handling.
    /// </summary>
    private static void AddTableCell(PdfPTable table, string text, bool isHeader, int colspan = 1, int rowspan = 1, int height = 25)
    {

        var font = FontFactory.GetFont("Arial", 12, isHeader ? Font.BOLD : Font.NORMAL);

        var cell = new PdfPCell(new Phrase(text, font)) { FixedHeight = height };
        cell.HorizontalAlignment = Element.ALIGN_CENTER;
        if (colspan > 1) cell.Colspan = colspan;
        if (rowspan > 1) cell.Rowspan = rowspan;
        table.AddCell(cell);
    }

    /// <summary>
    /// Takes a prebuilt Phrase, so each chunk keeps its own font. This is how mixed-font content,
    /// such as a unicodeFont tick beside Arial text, gets into one centred cell.
    /// </summary>
    private static void AddTableCellWithoutFont(PdfPTable table, Phrase text, int colspan = 1, int rowspan = 1, int height = 25)
    {

        var cell = new PdfPCell(text) { FixedHeight = height };
        cell.HorizontalAlignment = Element.ALIGN_CENTER;
        if (colspan > 1) cell.Colspan = colspan;
        if (rowspan > 1) cell.Rowspan = rowspan;
        table.AddCell(cell);
    }

    /// <summary>
    /// Overload that adds a label cell and a value cell side by side, both at 25 points and in the
    /// same weight, with left alignment and no spans. It fills two columns per call.
    /// </summary>
    private static void AddTableCell(PdfPTable table, string label, string value, bool isHeader)
    {

        var font = FontFactory.GetFont("Arial", 12, isHeader ? Font.BOLD : Font.NORMAL);

        var cell = new PdfPCell(new Phrase(label, font)) { FixedHeight = 25 };
        var cell2 = new PdfPCell(new Phrase(value, font)) { FixedHeight = 25 };

        table.AddCell(cell);
        table.AddCell(cell2);
    }

    #endregion

    #region Drawing Helper Functions

    /// <summary>
    /// Writes one line of text at absolute page coordinates, outside the document's flow, so it can
    /// overlap other content. x and y are PDF points measured from the bottom-left of the page,
    /// with no rotation. SaveState and RestoreState stop the black fill from changing later
    /// drawing.
    /// </summary>
    private static void AddApplicantName(PdfContentByte canvas, string name, float x, float y, Font font)
    {
        canvas.SaveState();
        canvas.SetColorFill(BaseColor.Black);
        ColumnText.ShowTextAligned(
            canvas,
            Element.ALIGN_LEFT,
            new Phrase(name, font),
            x,
            y,
            0
        );
        canvas.RestoreState();
    }

    /// <summary>
    /// Strokes an unfilled 0.5-point black outline whose lower-left corner is at x, y, in page
    /// points. Restoring the state returns the canvas to its previous line width and stroke colour.
    /// </summary>
    private static void DrawRectangle(PdfContentByte canvas, float x, float y, float width, float height)
    {
        canvas.SaveState();
        canvas.SetLineWidth(0.5f);
        canvas.SetColorStroke(BaseColor.Black);
        canvas.Rectangle(x, y, width, height);
        canvas.Stroke();
        canvas.RestoreState();
    }

    #endregion

    #region Document Helper Function

    /// <summary>
    /// Adds a flowing paragraph indented equally from both margins by the given amount.
    /// </summary>
    private static void AddParagraph(Document document, string text, iTextSharp.text.Font font, float indentation)
    {
        Paragraph paragraph = new Paragraph(text, font);
        paragraph.IndentationLeft = indentation;
        paragraph.IndentationRight = indentation;
        document.Add(paragraph);
    }

    /// <summary>
    /// Adds a centred paragraph in the given font.
    /// </summary>
    private static void AddHeadingParagraph(Document document, string text, iTextSharp.text.Font font, float indentation)
    {
        Paragraph paragraph = new Paragraph(text, font);
        paragraph.Alignment = Element.ALIGN_CENTER;
        document.Add(paragraph);
    }

    #endregion
}
