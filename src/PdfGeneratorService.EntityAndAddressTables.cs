/*
 * Renders numbered sections of a PDF form with iTextSharp, from the ekycForm data of an
 * Application: incorporation dates, place and country of incorporation, LEI and tax residency,
 * registered and India office addresses, and a communication-address choice. Each method appends
 * its table to the document at the current position, so the order in which callers invoke them
 * sets the order in the PDF. Most sections start with a bold heading and a blank spacer paragraph,
 * then fill a PdfPTable at 80% width through the shared AddTableCell helpers. Country names come
 * from matching codes against the shared countrymaster collection.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using SELVOTEC.Models.Application;

public partial class PdfGeneratorService : IPdfGeneratorService
{
    /// <summary>
    /// Wraps the text in a Paragraph in the given font, centres it and appends it at the document's
    /// current position.
    /// </summary>
    private static void AddCenteredText(Document document, string text, Font font)
    {
        var para = new Paragraph(text, font)
        {
            Alignment = Element.ALIGN_CENTER
        };
        document.Add(para);
    }

    private static void AddTableIncorporation(Document document, Application data)
    {
        AddParagraph(document, "3.  Date of Incorporation/ Establishment/Formation (DD/MM/YYYY)", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));
        // Three columns in a 1:3:3 ratio, so the row-label column takes 1/7 of the table width.
        // Cells fill left to right, so each group of three AddTableCell calls makes one row, and a
        // skipped call would shift every later cell.
        PdfPTable table = new PdfPTable(3);

        table.WidthPercentage = 80;
        table.SetWidths(new float[] { 1f, 3f, 3f });

        // Header row. The boolean argument is true only for these three cells and false for the
        // body rows below.
        AddTableCell(table, " ", true, 1, 1, 25);
        AddTableCell(table, "Particulars", true, 1, 1, 25);
        AddTableCell(table, "Date (DD/MM/YYYY)", true, 1, 1, 25);

        AddTableCell(table, "a)", false, 1, 1, 25);
        AddTableCell(table, "Date of Incorporation / Establishment/Formation", false, 1, 1, 25);
        // A null ekycForm or a null date gives an empty cell. Otherwise the date is formatted day
        // first, so 5 March 2021 prints as 05/03/2021.
        AddTableCell(table, data.ekycForm?.DateOfIncorporation?.ToString("dd/MM/yyyy") ?? string.Empty, false, 1, 1, 25);

        AddTableCell(table, "b)", false, 1, 1, 25);
        AddTableCell(table, "Date of Commencement of Business", false, 1, 1, 25);
        AddTableCell(table, data.ekycForm?.DateOfCommencement?.ToString("dd/MM/yyyy") ?? string.Empty, false, 1, 1, 25);

        document.Add(table);
    }

    private static void AddTablePlaceCountry(Document document, Application data)
    {
        AddParagraph(document, "4.  Place and Country of Incorporation/ Establishment/ Formation:", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));
        // Uses the same 1:3:3 layout and header pattern as the incorporation table, with "Details"
        // as the third header.
        PdfPTable table = new PdfPTable(3);
        table.WidthPercentage = 80;
        table.SetWidths(new float[] { 1f, 3f, 3f });

        AddTableCell(table, " ", true, 1, 1, 25);
        AddTableCell(table, "Particulars", true, 1, 1, 25);
        AddTableCell(table, "Details", true, 1, 1, 25);

        AddTableCell(table, "a)", false, 1, 1, 25);
        AddTableCell(table, "Place", false, 1, 1, 25);
        AddTableCell(table, data.ekycForm?.PlaceOfIncorporation ?? string.Empty, false, 1, 1, 25);


        AddTableCell(table, "b)", false, 1, 1, 25);
        AddTableCell(table, "Country", false, 1, 1, 25);
        AddTableCell(table, data.ekycForm?.CountryOfIncorporation?.name, false, 1, 1, 25);

        AddTableCell(table, "c)", false, 1, 1, 25);
        AddTableCell(table, "ISD Country Code", false, 1, 1, 25);
        AddTableCell(table, data.ekycForm?.CountryCodeOfIncorporation?.name ?? string.Empty, false, 1, 1, 25);
        
        document.Add(table);
    }

    private static void AddTableLegalEntity(Document document, Application data)
    {
        AddParagraph(document, "6. Legal Entity Identifier & Tax Residency Certificate details:", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));
        PdfPTable table = new PdfPTable(3);
        table.WidthPercentage = 80;
        table.SetWidths(new float[] { 1f, 3f, 3f });

        AddTableCell(table, " ", true, 1, 1, 25);
        AddTableCell(table, "Particulars", true, 1, 1, 25);
        AddTableCell(table, "Details", true, 1, 1, 25);

        AddTableCell(table, "a)", false, 1, 1, 25);
        AddTableCell(table, "Legal Entity Identifier (LEI), if applicable", false, 1, 1, 25);
        AddTableCell(table, data.ekycForm?.LEI ?? string.Empty, false, 1, 1, 25);
        // A null taxResidencyRows becomes an empty list, so the table then ends after the LEI row.
        // Each entry adds its own b) and c) pair, so two entries give the rows a, b, c, b, c.
        List<TaxResidency>? taxResidencyDetails = data.ekycForm.taxResidencyRows ?? new List<TaxResidency>();
        foreach (TaxResidency taxResidencyDetail in taxResidencyDetails)
        {
            AddTableCell(table, "b)", false, 1, 1, 25);
            AddTableCell(table, "Tax Residency Certificate (TRC) No.", false, 1, 1, 25);
            AddTableCell(table, taxResidencyDetail.TRCNo ?? string.Empty, false, 1, 1, 25);


            AddTableCell(table, "c)", false, 1, 1, 25);
            AddTableCell(table, "Country of Tax Residency", false, 1, 1, 25);
            // countrymaster is read as a dynamic sequence. The first entry whose country_code
            // equals the residency's Country.name supplies country_name. No match, a null Country
            // or a null countrymaster all give an empty string.
            string? cms = countrymaster != null
                ? (((IEnumerable<dynamic>)countrymaster).FirstOrDefault(i => (string)i.country_code == taxResidencyDetail.Country?.name)?.country_name ?? string.Empty)
                : string.Empty;
            AddTableCell(table, cms, false, 1, 1, 25);
        }
        document.Add(table);
        // This note is printed after the table however many tax residency rows were added.
        AddParagraph(document, "+ Add (Add rows at b) and c) in case of Multiple Tax Residency details)", arialFont, leftMargin);
    }

    private static void AddRegisteredAddressTable(Document document, Application data)
    {
        RegisteredOffice? fvciAddressDetails  = data.ekycForm.registeredOffice;
        // Two columns in a 4:6 ratio. This AddTableCell overload takes a label and a value, so
        // each call makes one complete row.
        PdfPTable table = new PdfPTable(2);
        document.Add(new Paragraph(" "));
        table.WidthPercentage = 80;
        table.SetWidths(new float[] { 4f, 6f });

        AddTableCell(table, "Flat/ Room/ Door/ Block No.",  fvciAddressDetails.RegisteredFlatNum ?? string.Empty, false);
        AddTableCell(table, "Name of Premises/Building/ village",  fvciAddressDetails.RegisteredBuildingName ?? string.Empty, false);
        AddTableCell(table, "Road/Street/Lane/ Post Office", fvciAddressDetails.RegisteredRoadName ?? string.Empty, false);
        AddTableCell(table, "Area/ Locality/ Taluka/ Sub-Division", fvciAddressDetails.RegisteredAreaName ?? string.Empty, false);
        AddTableCell(table, "Town/ City/ District", fvciAddressDetails.RegisteredTownName ?? string.Empty, false);
        AddTableCell(table, "State/Union Territory", fvciAddressDetails.RegisteredStateName ?? string.Empty, false);
        AddTableCell(table, "Pin Code/ Zip Code", fvciAddressDetails.RegisteredZipName ?? string.Empty, false);
        // Same lookup as in the tax residency table, but keyed on the selected country's
        // short_code. A missing country or no match leaves the Country row blank.
        string? cm = countrymaster != null
                ? (((IEnumerable<dynamic>)countrymaster).FirstOrDefault(i => (string)i.country_code == fvciAddressDetails.RegisteredCountryName?.short_code)?.country_name ?? string.Empty)
                : string.Empty;
        AddTableCell(table, "Country", cm, false);

        document.Add(table);
    }

    private static void AddIndiaOfficeAddressTable(Document document, Application data)
    {
        // Unlike the registered-address table, no spacer paragraph is added, so this table follows
        // the preceding content directly.
        OfficeInIndia? fvciAddressDetails = data.ekycForm.officeInIndia;
        PdfPTable table = new PdfPTable(2);

        table.WidthPercentage = 80;
        table.SetWidths(new float[] { 4f, 6f });

        AddTableCell (table, "Flat/ Room/ Door/ Block No.",  fvciAddressDetails.IndianFlatNum ?? string.Empty, false);
        AddTableCell (table, "Name of Premises/Building/ village",  fvciAddressDetails.IndianBuildingName ?? string.Empty, false);
        AddTableCell (table, "Road/Street/Lane/ Post Office",  fvciAddressDetails.IndianRoadName ?? string.Empty, false);
        AddTableCell (table, "Area/ Locality/ Taluka/ Sub-Division",  fvciAddressDetails.IndianAreaName ?? string.Empty, false);
        AddTableCell (table, "Town/ City/ District",  fvciAddressDetails.IndianTownName ?? string.Empty, false);
        AddTableCell (table, "State/Union Territory",  fvciAddressDetails.IndianStateName ?? string.Empty, false);
        AddTableCell (table, "Pin Code/ Zip Code",  fvciAddressDetails.IndianZipName ?? string.Empty, false);
        // Resolves the India office country the same way as the registered address, by short_code
        // against countrymaster.
        string? cm = countrymaster != null
                    ? (((IEnumerable<dynamic>)countrymaster).FirstOrDefault(i => (string)i.country_code == fvciAddressDetails.IndianCountryName?.short_code)?.country_name ?? string.Empty)
                    : string.Empty;
        AddTableCell (table, "Country",  cm, false);
        
        document.Add(table);
    }

    private static void AddCommunicationTable(Document document, Application data)
    {
        // One row of three checkbox/label pairs. Each 1-unit cell holds the tick for the 4-unit
        // label to its right.
        PdfPTable table = new PdfPTable(6);
        document.Add(new Paragraph(" "));
        table.WidthPercentage = 80;
        table.SetWidths(new float[] { 1f, 4f, 1f, 4f, 1f, 4f });
        // A null value becomes an empty string, which matches none of the options below, so no box
        // is ticked.
        string? commAdd = data.ekycForm.CommunicationAddress ?? string.Empty;
        string checkMark = "✓";
        // The stored value is compared exactly and case-sensitively. "resident" ticks Registered
        // address, "foreign" ticks the foreign office and "indian" ticks the India office. Since
        // one string can equal only one literal, at most one box is ticked.
        AddTableCellForSmallSize(table, commAdd == "resident" ? checkMark : string.Empty, false, 1, 1, 30);
        AddTableCellForSmallSize(table, "Registered address", false, 1, 1, 30);
        AddTableCellForSmallSize(table, commAdd == "foreign" ? checkMark : string.Empty, false, 1, 1, 30);
        AddTableCellForSmallSize(table, "Office address(foreign)", false, 1, 1, 30);
        AddTableCellForSmallSize(table, commAdd == "indian" ? checkMark : string.Empty, false, 1, 1, 30);
        AddTableCellForSmallSize(table, "Office address (India)", false, 1, 1, 30);
        document.Add(table);
    }
}
