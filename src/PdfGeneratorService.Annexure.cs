/*
 * Renders the annexure section of an application form into an iTextSharp document. Most content
 * flows through document.Add, and one rectangle is drawn directly on the writer's canvas.
 * AddAnnexureFormAContent writes fixed declaration text, then fills tables from data.anextureForm,
 * putting empty text or empty lists in place of null parts. Three tables turn country codes into
 * names through countrymaster, a dynamic sequence of records read through country_code and
 * country_name. When countrymaster is null, those cells are empty. Content appears in the order of
 * the calls, so reordering statements reorders the printed page.
 */
using iTextSharp.text;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text.pdf;
using SELVOTEC.Models.Application;
using SELVOTEC.Services;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

public partial class PdfGeneratorService : IPdfGeneratorService
{
    /// <summary>
    /// Builds the whole annexure in one pass: section A is static text, and section B mixes static
    /// prompts with five tables filled from the application. The helpers and fields it relies on
    /// (AddParagraph, AddTableCell, DrawRectangle, leftMargin, the fonts, countrymaster) belong to
    /// the rest of the partial class.
    /// </summary>
    private static void AddAnnexureFormAContent(Document document, PdfWriter writer, SELVOTEC.Models.Application.Application data)
    {
        // DirectContent is an absolute-coordinate layer, so anything drawn here does not move the
        // flowing text and takes no space in it.
        var canvas = writer.DirectContent;
        // GetVerticalPosition(true) gives the y coordinate where the next flowing element would
        // start. This first value is not used for drawing, because it is recomputed before the
        // rectangle is placed.
        float topY = writer.GetVerticalPosition(true) - 30f; // Start below the page header
        // Left edge and width both shift by leftMargin, so the right edge stays at 535 points
        // whatever the margin. For example, leftMargin 20 gives left 55 and width 480.
        float rectangleLeft = 35 + leftMargin;
        float rectangleWidth = 500 - leftMargin; // Example width (595 is A4 width in points)
        float rectangleHeight = 25f; // Height of the rectangle

        // This one-column table is replaced before it is ever added, so it never reaches the
        // document.
        PdfPTable outerTable = new PdfPTable(1);
        outerTable.WidthPercentage = 80;

        // ANNEXURE TO APPLICATION FORM
        document.Add(new Paragraph(" "));
        // Paragraphs holding a single space act as blank lines that space the sections vertically.
        AddParagraph(document, "ANNEXURE TO APPLICATION FORM", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));

        // A: Declaration & Undertaking
        AddParagraph(document, "A: Declaration & Undertaking:", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));

        // Items 1 to 6 are fixed wording in the smaller font and do not depend on the application
        // data.
        AddParagraph(document, "1) We have read and understood the extant Indian laws, rules, regulations including Securities and Exchange Board of India (Foreign Venture Capital Investors) Regulations, 2000, Foreign Exchange Management Act, 1999 (Act No. 42 of 1999) and rules & regulations made thereunder, Depository and Depository Participants Regulations, circulars, guidelines issued therein and shall in relation to our activities as FVCI, at all times, comply with and subject ourselves to any other terms and conditions specified by the Board, Reserve Bank of India (RBI), Depository or any other regulators from time to time.", arialFont10, leftMargin);
        document.Add(new Paragraph(" "));

        AddParagraph(document, "2) We undertake to provide additional information/documents (including KYC documents exempted by the Securities and Exchange Board of India and Reserve Bank of India)/ declarations and undertakings as may be required by you/demand from any regulator/law enforcement agency/exchange without delay to ensure compliance with the Prevention of Money Laundering Act, 2002 (Act No. 15 of 2003) and rules and regulations prescribed thereunder, FATF standards and circulars issued from time to time by the Board, RBI or any other regulators in compliance with said requirement.", arialFont10, leftMargin);
        document.Add(new Paragraph(" "));

        AddParagraph(document, "3) We undertake to abide by operational instructions/ directives as may be issued by Securities and Exchange Board of India, Reserve Bank of India or any other authority from time to time under provisions of the Act or any other applicable law.", arialFont10, leftMargin);
        document.Add(new Paragraph(" "));

        AddParagraph(document, "4) We authorize custodian to operate the account through Power of Attorney (PoA) and not to receive credits automatically into our account.", arialFont10, leftMargin);
        document.Add(new Paragraph(" "));

        AddParagraph(document, "5) We authorize custodian to send statement of account in electronic form and we will ensure the confidentiality of the password of the email, as applicable", arialFont10, leftMargin);
        document.Add(new Paragraph(" "));

        AddParagraph(document, "6) We authorize custodian to maintain appropriate house account details on depository platforms for the purpose of collection of monetary corporate benefits and any other similar activities on our behalf.", arialFont10, leftMargin);
        document.Add(new Paragraph(" "));

        // B: Additional information
        AddParagraph(document, "B: Additional information", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));

        AddParagraph(document, "1. If segregated portfolio is maintained for each sub-funds or share classes/ equivalent structures of the applicant, names of such subfunds or share classes/ equivalent structures that intend to invest in India.", arialFont10, leftMargin);
        document.Add(new Paragraph(" "));

        // SetWidths gives relative widths, so at 80% of the page width the name column gets three
        // quarters and the serial column one quarter.
        outerTable = new PdfPTable(2);
        outerTable.WidthPercentage = 80;

        outerTable.SetWidths(new float[] { 1f, 3f });

        // The header cells pass true as the second argument and the data cells false; the
        // remaining numbers are handed to AddTableCell unchanged.
        AddTableCell(outerTable, "Sr. No.", true, 1, 1, 25);
        AddTableCell(outerTable, "Name of sub-funds or share classes/ equivalent structures that intend to invest in India", true, 1, 1, 25);

        // Only one row, numbered "1", is printed, holding the whole SeggregatedPortfolioText. A
        // null anywhere along anextureForm or SeggregatedPortfolio gives an empty cell.
        AddTableCell(outerTable, "1", false, 1, 1, 25);
        AddTableCell(outerTable, data.anextureForm?.SeggregatedPortfolio?.SeggregatedPortfolioText ?? string.Empty, false, 1, 1, 25);

        document.Add(outerTable);
        document.Add(new Paragraph(" "));
        AddParagraph(document, "(BO declaration at point 10 of application form is required for each fund/subfund/share class/equivalent structure that invests in India)", arialFont, leftMargin);
        document.Add(new Paragraph(" "));

        AddParagraph(document, "2. Bank or subsidiary of bank declaration", arialFont, leftMargin);
        document.Add(new Paragraph(" "));

        // Both bank options are printed as plain text; the data does not mark which one applies.
        AddParagraph(document, "We are not a bank or a subsidiary of a bank", arialFont, leftMargin);
        AddParagraph(document, "We are a bank or a subsidiary of a bank and we/ group companies have a branch office or representative office in India", arialFont, leftMargin);
        document.Add(new Paragraph(" "));
        // Recomputed here because the paragraphs above have moved the flowing position, and the
        // box must sit just below the current text.
        topY = writer.GetVerticalPosition(true) - 30f; // Start below the page header
        DrawRectangle(canvas, rectangleLeft, topY, rectangleWidth, rectangleHeight);
        // With a height of 25, the label baseline is at topY plus 7.5, and the label starts 20
        // points right of the rectangle's left edge.
        ColumnText.ShowTextAligned(canvas, Element.ALIGN_LEFT, new Phrase("Name of entity", arialBoldFont), rectangleLeft + 20, topY + (rectangleHeight / 2) - 5, 0);

        // Canvas drawing reserves no space in the flow, so these two blank lines push the next
        // paragraph down past the drawn box; without them the text would overlap it.
        document.Add(new Paragraph(" "));
        document.Add(new Paragraph(" "));
        AddParagraph(document, "We are a bank or a subsidiary of a bank and we/group companies do not have any branch office or representative office in India", arialFont, leftMargin);
        document.Add(new Paragraph(" "));
        AddParagraph(document, "3. Does FVCI wish KRAs to seek consent prior to permitting any intermediary to download their KYC information?", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));
        // The comparison with true handles a nullable answer: only an explicit true prints "Yes",
        // while false, a null answer or a missing section all print "No".
        AddParagraph(document, data.anextureForm?.ConsentIntermediary?.ConsentIntermediaryRadio == true ? "Yes" : "No", arialFont, leftMargin);
        AddParagraph(document, "If Yes, please provide below information", arialFont, leftMargin);
        document.Add(new Paragraph(" "));

        // No SetWidths call here, so the label and value columns share the width equally.
        outerTable = new PdfPTable(2);
        outerTable.WidthPercentage = 80;

        AddTableCell(outerTable, "Name of authorized representative of FVCI (optional)", false, 1, 1, 25);
        AddTableCell(outerTable, data.anextureForm?.ConsentIntermediary?.ConsentIntermediaryName ?? string.Empty, false, 1, 1, 25);

        AddTableCell(outerTable, "Email id 1 (Mandatory):", false, 1, 1, 25);
        AddTableCell(outerTable, data.anextureForm?.ConsentIntermediary?.ConsentIntermediaryEmail1 ?? string.Empty, false, 1, 1, 25);

        AddTableCell(outerTable, "Email id 2 (Optional):", false, 1, 1, 25);
        AddTableCell(outerTable, data.anextureForm?.ConsentIntermediary?.ConsentIntermediaryEmail2 ?? string.Empty, false, 1, 1, 25);

        AddTableCell(outerTable, "Email id 3 (Optional):", false, 1, 1, 25);
        AddTableCell(outerTable, data.anextureForm?.ConsentIntermediary?.ConsentIntermediaryEmail3 ?? string.Empty, false, 1, 1, 25);

        AddTableCell(outerTable, "Mobile number (optional):", false, 1, 1, 25);
        AddTableCell(outerTable, data.anextureForm?.ConsentIntermediary?.ConsentIntermediaryMobile ?? string.Empty, false, 1, 1, 25);

        document.Add(outerTable);
        document.Add(new Paragraph(" "));

        AddParagraph(document, "4. Information in respect of Authorized signatories to Form/ senior management of FVCI applicant", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));
        // PdfPTable fills cells left to right and wraps every eight cells, so each data row must
        // add exactly eight cells to keep the columns aligned. An unfinished last row is not
        // rendered.
        outerTable = new PdfPTable(8);
        outerTable.WidthPercentage = 80;
        // Get list of information of SA SM FVCI applicant    
        var infoSaSm = data.anextureForm?.InformationOfSaSmFvciApplicant ?? new List<InformationOfSaSmFvciApplicant>();

        AddTableCell(outerTable, "Sr. No", true, 1, 1, 160);
        AddTableCell(outerTable, "Name", true, 1, 1, 160);
        AddTableCell(outerTable, "Relations hip with Applicant (i.e. any promoters, directors, Signatory etc.)", true, 1, 1, 160);
        AddTableCell(outerTable, "PAN (if applicable)", true, 1, 1, 160);
        AddTableCell(outerTable, "Nationality /Country of Residence", true, 1, 1, 160);
        AddTableCell(outerTable, "Date of Birth (DD/MM/YYYY)", true, 1, 1, 160);
        AddTableCell(outerTable, "Residential/ Registered Address", true, 1, 1, 160);
        AddTableCell(outerTable, "Government issued identity document number (example driving license)", true, 1, 1, 160);


        // A numbering row of "(1)" to "(8)" sits between the headers and the data. It is printed
        // even when there are no signatories.
        AddTableCell(outerTable, "(1)", false, 1, 1, 25);
        AddTableCell(outerTable, "(2)", false, 1, 1, 25);
        AddTableCell(outerTable, "(3)", false, 1, 1, 25);
        AddTableCell(outerTable, "(4)", false, 1, 1, 25);
        AddTableCell(outerTable, "(5)", false, 1, 1, 25);
        AddTableCell(outerTable, "(6)", false, 1, 1, 25);
        AddTableCell(outerTable, "(7)", false, 1, 1, 25);
        AddTableCell(outerTable, "(8)", false, 1, 1, 25);

        // The serial number is the list index plus one, so the first entry shows "1". An empty
        // list leaves only the header and numbering rows.
        for (int i = 0; i < infoSaSm.Count; i++)
        {
            AddTableCell(outerTable, (i + 1).ToString(), false, 1, 1, 25);
            AddTableCell(outerTable, infoSaSm[i]?.Name ?? string.Empty, false, 1, 1, 25);
            AddTableCell(outerTable, infoSaSm[i]?.RelationWithApplicant ?? string.Empty, false, 1, 1, 25);
            AddTableCell(outerTable, infoSaSm[i]?.Pan ?? string.Empty, false, 1, 1, 25);
            // The code in Nationatlity.name is matched against each record's country_code, and the
            // first match supplies country_name. Both members are bound at run time through
            // dynamic. No match, a null nationality or a null countrymaster all yield an empty
            // cell.
            string nationalityName = countrymaster != null ? (((IEnumerable<dynamic>)countrymaster).FirstOrDefault(j => (string)j.country_code == infoSaSm[i]?.Nationatlity?.name)?.country_name ?? string.Empty) : string.Empty;
            AddTableCell(outerTable, nationalityName, false, 1, 1, 25);
            // DateOfBirth is nullable. A value prints day first, for example the fifth of March
            // 1980 as 05/03/1980, and null prints nothing.
            AddTableCell(outerTable, infoSaSm[i]?.DateOfBirth?.ToString("dd/MM/yyyy") ?? string.Empty, false, 1, 1, 25);
            AddTableCell(outerTable, infoSaSm[i]?.ResidentialAddress ?? string.Empty, false, 1, 1, 25);
            AddTableCell(outerTable, infoSaSm[i]?.IdentityDocNumber ?? string.Empty, false, 1, 1, 25);
        }
        document.Add(outerTable);
        document.Add(new Paragraph(" "));

        AddParagraph(document, "5. Information regarding Intermediate Material Shareholder/ Owner Entity (For determining Beneficial owner details as per circular issued by the Board from time to time)", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));
        AddParagraph(document, "a) Details on the basis of ownership or entitlement:", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));

        // The percentage blanks in these declarations are literal placeholders; no figure from the
        // data is inserted.
        AddParagraph(document, "We declare that there is no entity holding >=_% of ownership/entitlement through shares/units, economic benefit participation etc. including cumulative direct / indirect holding held through single or multiple entities.", arialFont, leftMargin);
        AddParagraph(document, "OR", arialBoldFont, leftMargin);
        AddParagraph(document, "Details of entities holding >= -----% of ownership/ entitlement through shares/units, economic benefit participation etc. including cumulative direct / indirect holding held through single or multiple entities are provided as under:", arialFont, leftMargin);
        // Six columns, matching the six header cells below, and each shareholder row adds exactly
        // six cells.
        outerTable = new PdfPTable(6);
        outerTable.WidthPercentage = 80;
        // BO feeds the control table and MS feeds the ownership table; each falls back to an empty
        // list, which leaves only its header row.
        var BO = data.anextureForm?.BeneficialOwners ?? new List<BeneficialOwner>();
        var MS = data.anextureForm?.MaterialShareholderRows ?? new List<MaterialShareholderRow>();
        AddTableCell(outerTable, "Name of Direct/Beneficial Owner", true, 1, 1, 100);
        AddTableCell(outerTable, "Direct / Indirect stake", true, 1, 1, 100);
        AddTableCell(outerTable, "Names of the Indirect entity(ies) through which the stake in the FVCI is held indirectly", true, 1, 1, 100);
        AddTableCell(outerTable, "Country of Incorporation /Nationality", true, 1, 1, 100);
        AddTableCell(outerTable, "Percentage stake held in the applicant", true, 1, 1, 100);
        AddTableCell(outerTable, "Individual/Non-Individual", true, 1, 1, 100);

        foreach (var details in MS)
        {
            AddTableCell(outerTable, details?.NameOfBeneficialOwner ?? string.Empty, false, 1, 1, 25);
            AddTableCell(outerTable, details?.DirectIndirectStake, false, 1, 1, 25);
            AddTableCell(outerTable, details?.NameOfEntities ?? string.Empty, false, 1, 1, 25);
            // Same code-to-name lookup as for signatories, keyed on
            // CountryOfIncorporationOrNationality.name.
            string countryName = countrymaster != null ? (((IEnumerable<dynamic>)countrymaster).FirstOrDefault(j => (string)j.country_code == details?.CountryOfIncorporationOrNationality?.name)?.country_name ?? string.Empty) : string.Empty;
            AddTableCell(outerTable, countryName, false, 1, 1, 25);
            // The null-conditional operator carries through ToString, so a null row gives an empty
            // cell rather than a failure.
            AddTableCell(outerTable, details?.PercentageStakeHeld.ToString() ?? string.Empty, false, 1, 1, 25);
            // Only the exact, case-sensitive string "Individual" prints "Yes". A value such as
            // "individual", any other text or null prints "No".
            AddTableCell(outerTable, details?.IndividualOrNonIndividual == "Individual" ? "Yes" : "No", false, 1, 1, 25);
        }
        document.Add(outerTable);
        document.Add(new Paragraph(" "));

        AddParagraph(document, "b) Beneficial Ownership by Control:", arialBoldFont, leftMargin);
        AddParagraph(document, "☐   We declare that there is no entity who controls through means like voting rights, agreements, arrangements, etc.", arialFont, leftMargin);
        AddParagraph(document, "OR", arialFont, leftMargin);
        AddParagraph(document, "☐   Details of controlling entity is provided as under:", arialFont, leftMargin);
        document.Add(new Paragraph(" "));
        // Five columns, matching the five control headers, with five cells added per owner.
        outerTable = new PdfPTable(5);
        outerTable.WidthPercentage = 80;

        AddTableCell(outerTable, "Name of Beneficial owner", true, 1, 1, 150);
        AddTableCell(outerTable, "Method of Control (Give Details including names of the intermediate structures, if any, through which control is exercised)", true, 1, 1, 150);
        AddTableCell(outerTable, "Country of Incorporation / Nationality", true, 1, 1, 150);
        AddTableCell(outerTable, "Percentage control on the applicant, if applicable", true, 1, 1, 150);
        AddTableCell(outerTable, "Individual/Non-Individual", true, 1, 1, 150);

        foreach (var details in BO)
        {
            AddTableCell(outerTable, details?.NameOfBeneficialOwner ?? string.Empty, false, 1, 1, 25);
            AddTableCell(outerTable, details?.MethodOfControl ?? string.Empty, false, 1, 1, 25);
            // Looks up CountryOfIncorporation.name in the same way as the ownership table; an
            // unknown code leaves the cell blank.
            string countryName = countrymaster != null ? (((IEnumerable<dynamic>)countrymaster).FirstOrDefault(j => (string)j.country_code == details?.CountryOfIncorporation?.name)?.country_name ?? string.Empty) : string.Empty;
            AddTableCell(outerTable, countryName, false, 1, 1, 25);
            AddTableCell(outerTable, details?.PercentageStakeHeld.ToString() ?? string.Empty, false, 1, 1, 25);
            // Same rule as the ownership table: "Yes" only for the exact value "Individual".
            AddTableCell(outerTable, details?.IndividualOrNonIndividual == "Individual" ? "Yes" : "No", false, 1, 1, 25);
        }

        document.Add(outerTable);
        document.Add(new Paragraph(" "));

        // The closing date, name and signature lines are fixed blanks to be completed by hand;
        // none of them is filled from the data.
        AddParagraph(document, "Date: ________________________", arialFont, leftMargin);
        AddParagraph(document, "Name of Applicant: ________________________", arialFont, leftMargin);
        AddParagraph(document, "(Signature block for Applicant)", arialFont, leftMargin);
        AddParagraph(document, "Signature(s) of Authorised Person(s)", arialFont, leftMargin);
        document.Add(new Paragraph(" "));
    }
}
