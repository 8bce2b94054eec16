/*
 * Lays out Form A of a Foreign Venture Capital Investor registration application as a PDF, taking
 * its answers from an Application model. AddContent is the entry point and hands the work to
 * AddFormAContent, which writes the numbered questions from top to bottom. Text and tables flow
 * through the iTextSharp Document, while single-line answer boxes are drawn straight onto the
 * writer's direct content at the current vertical position. The order of the Add calls is the
 * order on the page, so blank paragraphs after each box are what keep the flowing text clear of
 * it. Fonts, leftMargin and the table helpers are shared members of the partial class.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using SELVOTEC.Models.Application;
using System;
using System.Linq;
using System.Net.Mime;

public partial class PdfGeneratorService : IPdfGeneratorService
{
    /// <summary>
    /// Forwards to AddFormAContent with the same document, writer and data. The document must
    /// already be open for writing, because everything below adds to it or reads the writer's
    /// current position.
    /// </summary>
    private static void AddContent(Document document, PdfWriter writer, SELVOTEC.Models.Application.Application data)
    {
        AddFormAContent(document, writer, data);
    }

    /// <summary>
    /// Builds every section in page order by reading data.ekycForm, data.registrationForm and
    /// data.declarationAndUndertakingForm. Where a section or a value is missing, the form prints
    /// "N/A", "No" or an empty string in place of the answer, so the layout stays the same for
    /// partial data. Boxed answers take a y coordinate from the writer's position at the moment
    /// they are drawn, so moving, adding or removing the paragraphs before a box also moves that
    /// box.
    /// </summary>
    private static void AddFormAContent(Document document, PdfWriter writer, SELVOTEC.Models.Application.Application data)
    {
        AddCenteredText(document, "PART A", arialBoldFont);
        AddCenteredText(document, "FORM A", arialBoldFont);
        // AddHeadingParagraph only centres the text; its last argument is not used.
        AddHeadingParagraph(document, "Securities and Exchange Board of India (Foreign Venture Capital Investors) Regulations, 2000", arialBoldFont, PageSize.A4.Width * 0.75f);
        // The bracketed regulation reference uses the regular font, between two bold heading
        // lines.
        AddHeadingParagraph(document, "[See regulation 3(2)]", arialFont, PageSize.A4.Width * 0.1f);
        AddHeadingParagraph(document, "Application Form for Grant of Certificate of Registration as Foreign Venture Capital Investor (FVCI)", arialBoldFont, PageSize.A4.Width * 0.75f);

        // A paragraph holding one space is the vertical-spacing device used throughout; each one
        // advances the flow by one line.
        document.Add(new Paragraph(" "));

        AddParagraph(document, "1.  Name of the applicant:", arialBoldFont, leftMargin);
        AddParagraph(document, "(Full expanded name to be mentioned as appearing in proof of identity/address documents, the name should be provided without any abbreviations)", arialFont, leftMargin);

        document.Add(new Paragraph(" "));

        // The same direct-content layer is used for every drawn box in the form. Anything drawn on
        // it does not take part in the document's flow, so the flow cannot move out of its way.
        PdfContentByte cb = writer.DirectContent;
        // The box top sits 30 units below the current flow position and the box is 25 high. Its
        // bottom edge is therefore 5 units under that offset. Example: a position of 700 gives y =
        // 670 and a box spanning 670 to 695.
        float y = writer.GetVerticalPosition(true) - 30;
        // The left edge moves with leftMargin, but width subtracts the same amount, so the right
        // edge stays at 535 whatever leftMargin is. Example: a leftMargin of 20 gives x = 55 and
        // width = 480.
        float x = 35 + leftMargin;
        float width = 500 - leftMargin;
        float height = 25;

        // Answer text is placed 20 units in from the box edge, with its baseline at y + 7.5 (25 /
        // 2 - 5). ShowTextAligned writes one unwrapped line.
        DrawRectangle(cb, x, y, width, height);
        // ekycData is replaced with a fresh Ekyc when the form section is absent. After this line
        // it is never null, so the later ekycData != null tests pass and only the flag values
        // decide the output.
        var ekycData = data.ekycForm ?? new Ekyc();
        // Prints "N/A" when Name is null.
        ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(ekycData?.Name ?? "N/A", arialBoldFont), x + 20, y + height / 2 - 5, 0);

        // The two blank paragraphs move the flow past the box drawn just above. Without them the
        // next question would print over it.
        document.Add(new Paragraph(" "));
        document.Add(new Paragraph(" "));

        // Comparing to true means a null or false OtherNameRadio both print "No".
        AddParagraph(document, "2.  Have you ever been known by any other name? " + (ekycData != null && ekycData.applicantOtherName.OtherNameRadio == true ? "Yes" : "No"), arialBoldFont, leftMargin);
        AddParagraph(document, "Is yes, please give the other name", arialFont, leftMargin);
        document.Add(new Paragraph(" "));
        // The position is read again here because the flow has moved since the first box was
        // drawn.
        y = writer.GetVerticalPosition(true) - 30;
        DrawRectangle(cb, x, y, width, height);
        // A null other name becomes an empty string, which leaves the box blank.
        ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(ekycData?.applicantOtherName.OtherNameField ?? "", arialBoldFont), x + 20, y + height / 2 - 5, 0);

        document.Add(new Paragraph(" "));
        document.Add(new Paragraph(" "));

        // Both of these helpers take the whole Application and add their own tables. The paired
        // blank paragraphs after each one separate it from the next question.
        AddTableIncorporation(document, data);
        document.Add(new Paragraph(" ")); document.Add(new Paragraph(" "));
        AddTablePlaceCountry(document, data);
        document.Add(new Paragraph(" ")); document.Add(new Paragraph(" "));

        AddParagraph(document, "5.  Legal form of the applicant and the law under which it is incorporated, established or registered:", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));
        y = writer.GetVerticalPosition(true) - 30;
        DrawRectangle(cb, x, y, width, height);
        // This reads data.ekycForm directly instead of ekycData, so a missing ekyc section prints
        // "N/A" here.
        ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(data.ekycForm?.LegalForm ?? "N/A", arialBoldFont), x + 20, y + height / 2 - 5, 0);

        document.Add(new Paragraph(" "));
        document.Add(new Paragraph(" "));
        // Only a single blank paragraph follows this table, unlike most other tables, so the
        // section 7 heading sits closer to it.
        AddTableLegalEntity(document, data);
        document.Add(new Paragraph(" "));
        AddParagraph(document, "7.  Address & Communication Details", arialBoldFont, leftMargin);
        AddParagraph(document, "7.1. Registered Address of the Applicant:", arialBoldFont, leftMargin);
        AddRegisteredAddressTable(document, data);
        document.Add(new Paragraph(" "));
        AddParagraph(document, "7.2. Office Address of the Applicant", arialBoldFont, leftMargin);
        AddParagraph(document, "(If applicant has an office in India also, please provide separate entry for the same):", arialFont, leftMargin);
        document.Add(new Paragraph(" "));
        AddIndiaOfficeAddressTable(document, data);
        document.Add(new Paragraph(" ")); document.Add(new Paragraph(" "));
        AddParagraph(document, "7.3 Address of Communication/Correspondence -", arialBoldFont, leftMargin);
        AddParagraph(document, "(Please tick as applicable)", arialFont, leftMargin);
        AddCommunicationTable(document, data);
        document.Add(new Paragraph(" "));
        AddParagraph(document, "7.4 Contact Details: ", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));
        AddContactDetailsTable(document, data);
        document.Add(new Paragraph(" "));
        AddParagraph(document, "8.  Information pertaining to Investment Manager:", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));
        AddInvestmentManagerTable(document, data);
        document.Add(new Paragraph(" "));
        AddParagraph(document, "9.  Information pertaining to the Compliance officer:", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));
        AddComplianceOfficerTable(document, data);
        document.Add(new Paragraph(" "));
        AddParagraph(document, "10.  Information regarding Ultimate Beneficial Owner (End Natural Person):", arialBoldFont, leftMargin);
        AddParagraph(document, "10.1. Individual Custodian/ Designated Depository Participant (DDPs) may seek additional documentation/ownership" +
        " details at a lower threshold than prescribed, based on their independent evaluation and risk classification of the respective " +
        "FVCI applicants on the basis of multiple parameters such as home jurisdiction, type of entity, nature of business etc.", arialFont, leftMargin);

        // The flag decides which of the two statements gets the tick. When it is true, the "no
        // natural person holds more than the threshold" declaration is ticked. When it is false or
        // null, that declaration is printed plain and the beneficial-owner list statement is
        // ticked instead.
        if (ekycData != null && ekycData.ultimateBeneficialOwner==true)
        {
            // The tick mark has its own Phrase in unicodeFont while the statement uses arialFont.
            // Both share one Paragraph so the tick stays on the same line as the text.
            Phrase tick1 = new Phrase("✓ ", unicodeFont);
            // The holding percentage is interpolated into the text. A null value renders as
            // nothing, which leaves "> %" in the sentence.
            Phrase content1 = new Phrase($"\tWe declare that there is no natural person/individual who are ultimately holding > {ekycData?.ultimateBeneficialOwnerHolding}% beneficial ownership directly/indirectly into the entity as well as on " +
            "controlling basis for companies, Trust & General Partner / Limited Partnership structure. We therefore provide details of the senior managing official of the FVCI as under. The list of beneficial owners as per materiality threshold for " +
            "controlling ownership interest and / or on control basis is provided as under:", arialFont);

            Paragraph paragraph = new Paragraph();
            paragraph.Add(tick1);
            paragraph.Add(content1);
            // Indenting both sides by leftMargin + 10 makes the ticked paragraph line up with the
            // unticked statements, which pass the same value to AddParagraph.
            paragraph.IndentationLeft = leftMargin + 10;
            paragraph.IndentationRight = leftMargin + 10;

            document.Add(paragraph);
            // In this branch the list statement follows unticked, so both statements appear
            // whichever branch runs.
            AddParagraph(document, "\tThe list of beneficial owners as per materiality threshold for controlling ownership interest and / or on control basis is provided as under:", arialFont, leftMargin + 10);
        }
        else
        {
            // Same declaration text as the ticked version above, printed here without a tick.
            AddParagraph(document, $"\tWe declare that there is no natural person/individual who are ultimately holding > {ekycData?.ultimateBeneficialOwnerHolding}% beneficial ownership directly/indirectly into the entity as well as on " +
            "controlling basis for companies, Trust & General Partner / Limited Partnership structure. We therefore provide details of the senior managing official of the FVCI as under. The list of beneficial owners as per materiality threshold for " +
            "controlling ownership interest and / or on control basis is provided as under:", arialFont, leftMargin + 10);
            Phrase tick1 = new Phrase("✓ ", unicodeFont);
            Phrase content1 = new Phrase("\tThe list of beneficial owners as per materiality threshold for controlling ownership interest and / or on control basis is provided as under:", arialFont);

            Paragraph paragraph = new Paragraph();
            paragraph.Add(tick1);
            paragraph.Add(content1);
            paragraph.IndentationLeft = leftMargin + 10;
            paragraph.IndentationRight = leftMargin + 10;

            // The ticked list statement comes after the plain declaration, which keeps the two
            // statements in the same order in both branches.
            document.Add(paragraph);
        }
        document.Add(new Paragraph(" "));
        // The beneficial owner table is added whatever the flag holds.
        AddBeneficialOwnerTable(document, data);
        document.Add(new Paragraph(" ")); document.Add(new Paragraph(" "));
        AddParagraph(document, "10.2 Does it have few persons or persons of the same family holding beneficial ownership and control?", arialBoldFont, leftMargin);
        // Prints "Yes" only when beneficialOwnership is true. Both null and false print "No".
        AddParagraph(document, ekycData != null && ekycData.beneficialOwnership == true ? "Yes" : "No", arialFont, leftMargin);
        document.Add(new Paragraph(" "));
        AddParagraph(document, "11.  Income details", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));
        AddIncomeTable(document, data);
        document.Add(new Paragraph(" "));
        AddParagraph(document, "12.  Type of applicant:", arialBoldFont, leftMargin);
        AddParagraph(document, "Please select the most appropriate category. ", arialFont, leftMargin);
        // A missing ekyc section or applicant type prints an empty paragraph, so the
        // selected-category line still takes its space.
        AddParagraph(document, data.ekycForm?.applicantType?.ApplicantTypeName ?? "", arialFont, leftMargin);
        document.Add(new Paragraph(" "));
        AddParagraph(document, "If any other entity or investment vehicle, please give details:", arialBoldFont, leftMargin);
        // No blank paragraph comes before this box, so it sits 30 units below the heading line
        // just above it. The two blank paragraphs after it reserve the space instead.
        y = writer.GetVerticalPosition(true) - 30;
        DrawRectangle(cb, x, y, width, height);
        ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(data.ekycForm?.applicantType?.ApplicantTypeOtherEntity ?? "", arialBoldFont), x + 20, y + height / 2 - 5, 0);

        document.Add(new Paragraph(" "));
        document.Add(new Paragraph(" "));
        AddParagraph(document, "13.  Type of entity:", arialBoldFont, leftMargin);
        AddParagraph(document, "Please select one of the below options:", arialFont, leftMargin);
        document.Add(new Paragraph(" "));

        // The code is matched with ordinal, case-sensitive ==. A null, lower-case or unknown value
        // falls through to the final branch, which lists all six options with none ticked.
        string typeOfEntity = data.ekycForm?.TypeOfEntity;
        // Each branch lists the six options in order, the chosen one ticked in its place and the
        // others with a seven-space lead-in that stands in for the missing tick.
        if(typeOfEntity == "R")
        {
            // The ticked entry is indented by leftMargin + 10, while the unticked entries use
            // leftMargin plus their leading spaces.
            Phrase tick1 = new Phrase("✓ ", unicodeFont);
            Phrase content1 = new Phrase("1) Private Company (R)", arialFont);

            Paragraph paragraph = new Paragraph();
            paragraph.Add(tick1);
            paragraph.Add(content1);
            paragraph.IndentationLeft = leftMargin + 10;
            paragraph.IndentationRight = leftMargin + 10;

            document.Add(paragraph);
            AddParagraph(document, "       2) Public Company (U)", arialFont, leftMargin);
            AddParagraph(document, "       3) Body Corporate (D)", arialFont, leftMargin);
            AddParagraph(document, "       4) Financial Institution (S)", arialFont, leftMargin);
            AddParagraph(document, "       5) Non-Government Organisation (N)", arialFont, leftMargin);
            AddParagraph(document, "       6) Charitable Organisation (C)", arialFont, leftMargin);
        }
        else if(typeOfEntity =="U")
        {
            // The ticked paragraph is built first but added to the document only in its numbered
            // slot. Output order follows the document.Add and AddParagraph calls, not the order in
            // which objects are created.
            Phrase tick1 = new Phrase("✓ ", unicodeFont);
            Phrase content1 = new Phrase("2) Public Company (U)", arialFont);

            Paragraph paragraph = new Paragraph();
            paragraph.Add(tick1);
            paragraph.Add(content1);
            paragraph.IndentationLeft = leftMargin + 10;
            paragraph.IndentationRight = leftMargin + 10;

            AddParagraph(document, "       1) Private Company (R)", arialFont, leftMargin);
            // Added after option 1, so option 2 appears in second place.
            document.Add(paragraph);
            AddParagraph(document, "       3) Body Corporate (D)", arialFont, leftMargin);
            AddParagraph(document, "       4) Financial Institution (S)", arialFont, leftMargin);
            AddParagraph(document, "       5) Non-Government Organisation (N)", arialFont, leftMargin);
            AddParagraph(document, "       6) Charitable Organisation (C)", arialFont, leftMargin);
        }
        else if(typeOfEntity=="D")
        {

            Phrase tick1 = new Phrase("✓ ", unicodeFont);
            Phrase content1 = new Phrase("3) Body Corporate (D)", arialFont);

            Paragraph paragraph = new Paragraph();
            paragraph.Add(tick1);
            paragraph.Add(content1);
            paragraph.IndentationLeft = leftMargin + 10;
            paragraph.IndentationRight = leftMargin + 10;

            AddParagraph(document, "       1) Private Company (R)", arialFont, leftMargin);
            AddParagraph(document, "       2) Public Company (U)", arialFont, leftMargin);
            // Placed after options 1 and 2 so that the ticked Body Corporate entry keeps its third
            // position.
            document.Add(paragraph);
            AddParagraph(document, "       4) Financial Institution (S)", arialFont, leftMargin);
            AddParagraph(document, "       5) Non-Government Organisation (N)", arialFont, leftMargin);
            AddParagraph(document, "       6) Charitable Organisation (C)", arialFont, leftMargin);
        }
        else if (typeOfEntity == "S")
        {

            Phrase tick1 = new Phrase("✓ ", unicodeFont);
            Phrase content1 = new Phrase("4) Financial Institution (S)", arialFont);

            Paragraph paragraph = new Paragraph();
            paragraph.Add(tick1);
            paragraph.Add(content1);
            paragraph.IndentationLeft = leftMargin + 10;
            paragraph.IndentationRight = leftMargin + 10;

            AddParagraph(document, "       1) Private Company (R)", arialFont, leftMargin);
            AddParagraph(document, "       2) Public Company (U)", arialFont, leftMargin);
            AddParagraph(document, "       3) Body Corporate (D)", arialFont, leftMargin);
            // The ticked option 4 goes in after the first three plain entries.
            document.Add(paragraph);
            AddParagraph(document, "       5) Non-Government Organisation (N)", arialFont, leftMargin);
            AddParagraph(document, "       6) Charitable Organisation (C)", arialFont, leftMargin);
        }
        else if (typeOfEntity == "N")
        {
            Phrase tick1 = new Phrase("✓ ", unicodeFont);
            Phrase content1 = new Phrase("5) Non-Government Organisation (N)", arialFont);

            Paragraph paragraph = new Paragraph();
            paragraph.Add(tick1);
            paragraph.Add(content1);
            paragraph.IndentationLeft = leftMargin + 10;
            paragraph.IndentationRight = leftMargin + 10;

            AddParagraph(document, "       1) Private Company (R)", arialFont, leftMargin);
            AddParagraph(document, "       2) Public Company (U)", arialFont, leftMargin);
            AddParagraph(document, "       3) Body Corporate (D)", arialFont, leftMargin);
            AddParagraph(document, "       4) Financial Institution (S)", arialFont, leftMargin);
            // The ticked option 5 goes in just before the last plain entry.
            document.Add(paragraph);
            AddParagraph(document, "       6) Charitable Organisation (C)", arialFont, leftMargin);
        }
        else if (typeOfEntity == "C")
        {

            Phrase tick1 = new Phrase("✓ ", unicodeFont);
            Phrase content1 = new Phrase("6) Charitable Organisation (C)", arialFont);

            Paragraph paragraph = new Paragraph();
            paragraph.Add(tick1);
            paragraph.Add(content1);
            paragraph.IndentationLeft = leftMargin + 10;
            paragraph.IndentationRight = leftMargin + 10;

            AddParagraph(document, "       1) Private Company (R)", arialFont, leftMargin);
            AddParagraph(document, "       2) Public Company (U)", arialFont, leftMargin);
            AddParagraph(document, "       3) Body Corporate (D)", arialFont, leftMargin);
            AddParagraph(document, "       4) Financial Institution (S)", arialFont, leftMargin);
            AddParagraph(document, "       5) Non-Government Organisation (N)", arialFont, leftMargin);
            // The ticked option 6 is added last, matching its number.
            document.Add(paragraph);
        }
        else
        {
            // This branch is reached for any code other than the six letters, including null. All
            // options are printed unticked.
            AddParagraph(document, "       1) Private Company (R)", arialFont, leftMargin);
            AddParagraph(document, "       2) Public Company (U)", arialFont, leftMargin);
            AddParagraph(document, "       3) Body Corporate (D)", arialFont, leftMargin);
            AddParagraph(document, "       4) Financial Institution (S)", arialFont, leftMargin);
            AddParagraph(document, "       5) Non-Government Organisation (N)", arialFont, leftMargin);
            AddParagraph(document, "       6) Charitable Organisation (C)", arialFont, leftMargin);
        }
        document.Add(new Paragraph(" "));
        AddParagraph(document, "14.   Documents submitted as Proof of Identity (POI) and Proof of Address (POA) for KYC:", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));
        // The POI/POA table takes the whole Application and picks its own values from it.
        AddProofTable(document, data);

        document.Add(new Paragraph(" "));
        AddParagraph(document, "15.  Whether the applicant or the applicant's authorized signatories/Promoters/ Partners/ Trustees/ Whole Time Directors/Office bearer is", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));
        // These fields are compared as strings with the exact text "true". Any other value,
        // including "True" or null, prints "No". Both answers are joined with a newline into a
        // single paragraph.
        AddParagraph(document, "a) A politically exposed person: " + (data.ekycForm?.PoliticallyExposed == "true" ? "Yes" : "No") +
        "\nb) Related to a politically exposed person: " + (data.ekycForm?.RelatedToPoliticallyExposed == "true" ? "Yes" : "No"), arialFont, leftMargin);
        document.Add(new Paragraph(" "));

        AddParagraph(document, "16.Whether the applicant has provided with valid self-certification/Foreign Account Tax Compliance Act " +
            "(FATCA) / Common ReportingStandard (CRS) declaration form?", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));
        // A missing registration form or a null flag prints "No".
        AddParagraph(document, data.registrationForm?.ProvidedValidForm == true ? "Yes" : "No", arialFont, leftMargin);
        document.Add(new Paragraph(" "));
        AddParagraph(document, "17. Details of Regulatory authority by which the applicant is regulated (If applicable)", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));
        AddRegulatoryTable(document, data);
        document.Add(new Paragraph(" "));
        // A missing registration form prints "No". Any non-null ThroughGlobalCustodian value prints
        // "Yes", whatever that value holds.
        AddParagraph(document, "18. Whether the applicant is coming through Global Custodian? " + (data.registrationForm?.ThroughGlobalCustodian != null ? "Yes" : "No"), arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));
        // The custodian table is added whatever the answer to question 18 is.
        AddCustodianTable(document, data);
        document.Add(new Paragraph(" "));
        AddParagraph(document, "19. Details of the designated depository participant, custodian and Depository Participant:", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));
        AddParagraph(document, "a) Details of Designated Depository Participant", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));
        // The three depository and custodian tables are not followed by blank paragraphs, so each
        // next sub-heading comes straight after the table before it.
        AddDesignatedDepositoryParticipantTable(document, data);
        AddParagraph(document, "b) Details of Custodian", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));
        AddCustodianDetailsTable(document, data);
        AddParagraph(document, "c) Details of Depository Participant", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));
        AddDepositoryParticipantTable(document, data);
        AddParagraph(document, "20.  Details of the designated bank", arialBoldFont, leftMargin);
        document.Add(new Paragraph(" "));
        AddDesignatedBankTable(document, data);
        document.Add(new Paragraph(" "));

        AddParagraph(document, "21. Details of Prior association with Indian securities market", arialBoldFont, leftMargin);
        // "Yes" needs both the registration form and PriorAssociation to be present and the radio
        // value to be true.
        AddParagraph(document, "Whether the applicant is/was anytime associated with Indian securities market in any"+
            "capacity? " + (data.registrationForm?.PriorAssociation?.PriorAssociationRadio == true ? "Yes" : "No"), arialFont, leftMargin);
        document.Add(new Paragraph(" "));
        // The prior-association table is printed whether the answer above is "Yes" or "No".
        AddPriorAssociationTable(document, data);
        document.Add(new Paragraph(" "));
        AddParagraph(document, "22.  Whether the applicant already holds Permanent Account Number (PAN)?", arialBoldFont, leftMargin);
        AddParagraph(document, data.registrationForm?.HasPan?.HasPanRadio == true ? "Yes" : "No", arialFont, leftMargin);
        // String concatenation turns a null PAN into an empty string, so the line ends at the
        // colon when no number is given.
        AddParagraph(document, "If yes, please mention PAN: " + data.registrationForm?.HasPan?.HasPanNumber, arialFont, leftMargin);
        document.Add(new Paragraph(" "));
        AddParagraph(document, "23.  Disciplinary History", arialBoldFont, leftMargin);
        AddParagraph(document, "Whether there has been any instance of violation or non-adherence to the securities laws, code of ethics/conduct, code of business rules, for which the applicant or its parent/holding company or associate/or promoter/investment manager may have been subjected to criminal", arialFont, leftMargin);
        document.Add(new Paragraph(" "));
        AddParagraph(document, "liability or suspended from carrying out its operations or the registration," +
            "has been revoked, temporarily or permanently or any regulatory actions that have resulted in temporary or permanent suspension of investment related operations in jurisdiction where the applicant is operating and has a bearing on obtaining FVCI registration for investing in India?", arialFont, leftMargin);
        // The Yes/No answer follows the second part of the question text, after the blank
        // paragraph that splits it.
        AddParagraph(document, data.registrationForm?.DisciplinaryHistory?.DisciplinaryHistoryRadio == true ? "Yes" : "No", arialFont, leftMargin);
        document.Add(new Paragraph(" "));
        AddParagraph(document, "If yes, please mention details briefly in below box. For more details," +
            "enclose Annexure.", arialFont, leftMargin);
        document.Add(new Paragraph(" "));

        // One-column table at 80 percent of the page width. The first row holds the disciplinary
        // details; null details become an empty string. The two rows with a single space add extra
        // empty box space below it.
        PdfPTable table = new PdfPTable(1);
        table.WidthPercentage = 80f;
        AddTableCell(table, data.registrationForm?.DisciplinaryHistory?.DisciplinaryHistoryText ?? string.Empty, false, 1, 1, 25);
        AddTableCell(table, " ", false, 1, 1, 25);
        AddTableCell(table, " ", false, 1, 1, 25);

        document.Add(table);
        document.Add(new Paragraph(" "));
        AddParagraph(document, "Declaration and Undertaking:", arialBoldFont, leftMargin);
        // Concatenating a null name or capacity gives empty text, so a missing declaration section
        // still prints the surrounding wording, for example "We ,".
        AddParagraph(document, "We " + data.declarationAndUndertakingForm?.Name + ",", arialFont, leftMargin);
        AddParagraph(document, "theapplicant, in the capacity of " + data.declarationAndUndertakingForm?.Capacity + ", do hereby declare", arialFont, leftMargin);
        AddParagraph(document, "that what is stated in the aforesaid application form (including the enclosed documents/annexures) is complete and true to the best of our information and belief. We undertake to inform you of any changes therein, immediately. In case any of the above information is found to be false or untrue or misleading or misrepresenting, we are aware that we may be held liable for it. We hereby apply for registration as Foreign Venture Capital Investor ('FVCI') in accordance with the Securities and Exchange Board of India (Foreign Venture Capital Investor) Regulations, 2000. Further, we have read and understood the Securities and Exchange Board of India (Foreign Venture Capital Investor) Regulations, 2000, circulars issued thereunder, its operating guidelines, reply to frequently asked questions on FVCI regime provided by the Board and shall abide with any other terms and conditions specified by the Board from time to time. We hereby declare that we fulfil the eligibility criteria under the Securities and Exchange Board of India (Foreign Venture Capital Investor) Regulations, 2000 and we are eligible to register as a FVCI.", arialFont, leftMargin);
        // In the "dd/MM/yyyy" format the day and month are always two digits. The "/" is replaced
        // by the current culture's date separator. A null date leaves the line ending at "Date: ".
        AddParagraph(document, "Place: " + data.declarationAndUndertakingForm?.Place + " Date: " + data.declarationAndUndertakingForm?.Date?.ToString("dd/MM/yyyy"), arialFont, leftMargin);
        AddParagraph(document, "For and on behalf of applicant (Name of the applicant): " + data.declarationAndUndertakingForm?.NameOfSignatory, arialFont, leftMargin);
        document.Add(new Paragraph(" "));

        // The table variable is reused, but each use gets a new PdfPTable. Each one has already
        // been added to the document before the variable is reassigned.
        table = new PdfPTable(2);
        table.WidthPercentage = 80f;
        AddTableCell(table, "Signature of Authorized Signatory", false, 1, 1, 25);
        // The signature value is printed through ToString as plain text in the second column. A
        // null value gives an empty cell.
        AddTableCell(table, data.declarationAndUndertakingForm?.Signature?.ToString() ?? string.Empty, false, 1, 1, 25);

        document.Add(table);
        document.Add(new Paragraph(" "));
        // Two-column label/value rows for name, designation and date. Every null value becomes an
        // empty cell, so the three rows always appear.
        table = new PdfPTable(2);
        table.WidthPercentage = 80f;
        AddTableCell(table, "Name of signatory", false, 1, 1, 25);
        AddTableCell(table, data.declarationAndUndertakingForm?.NameOfSignatory ?? string.Empty, false, 1, 1, 25);
        AddTableCell(table, "Designation", false, 1, 1, 25);
        AddTableCell(table, data.declarationAndUndertakingForm?.DesignationOfSignatory ?? string.Empty, false, 1, 1, 25);
        AddTableCell(table, "Date", false, 1, 1, 25);
        // Same date format as the Place/Date line, so both dates print in the same form.
        AddTableCell(table, data.declarationAndUndertakingForm?.Date?.ToString("dd/MM/yyyy") ?? string.Empty, false, 1, 1, 25);
        document.Add(table);
        document.Add(new Paragraph(" "));

    }
}
