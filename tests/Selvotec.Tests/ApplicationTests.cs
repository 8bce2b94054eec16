/*
 * Tests the application form through the API. A new approved applicant saves a full nested
 * application, and the test reads it back, updates it, saves it again and renders Form A and the
 * annexure as PDFs. The PDFs are checked by searching their raw page content for the saved values.
 * Requests are anonymous objects sent as JSON, and the read side is checked under camel-cased
 * names such as trcNo and emailId. Countries are sent only as short codes, while the PDFs are
 * expected to show full names such as United Kingdom, Singapore and United States.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json.Nodes;
using iTextSharp.text.pdf;
using Xunit;

namespace Selvotec.Tests;

[Collection("app")]
public class ApplicationTests(AppFixture app)
{
    /// <summary>
    /// A country is sent only by its short code. The names shown in the PDFs must be filled in from
    /// the code somewhere past the request.
    /// </summary>
    private static object Country(string code) => new { short_code = code };

    /// <summary>
    /// TypeOfEntity defaults to "R". The Form A tick test passes "N" to check where the entity type
    /// is ticked.
    /// </summary>
    private static object Ekyc(string name, string typeOfEntity = "R") => new
    {
        Name = name,
        DateOfIncorporation = "2015-03-04T00:00:00",
        PlaceOfIncorporation = "London",
        CountryOfIncorporation = Country("GBR"),
        LegalForm = "LimitedPartnership",
        LEI = "LEI0001",
        CommunicationAddress = "resident",
        proofOfIdentity = "Passport",
        proofOfAddress = "UtilityBill",
        TypeOfEntity = typeOfEntity,
        taxResidencyRows = new[] { new { TRCNo = "TRC77", Country = Country("GBR") } },
        applicantOtherName = new { OtherNameRadio = false },
        registeredOffice = new { RegisteredFlatNum = "Flat9", RegisteredTownName = "Londinium", RegisteredCountryName = Country("GBR") },
        officeInIndia = new { OfficeInIndiaRadio = true, IndianTownName = "Mumbai", IndianCountryName = Country("IND") },
        contactDetails = new
        {
            registered = new { CountryCode = Country("GBR"), AreaCode = "20", Number = "5550100" },
            office = new { CountryCode = Country("GBR"), AreaCode = "20", Number = "5550101" },
            registeredFax = new { CountryCode = Country("GBR"), AreaCode = "20", Number = "5550102" },
            officeFax = new { CountryCode = Country("GBR"), AreaCode = "20", Number = "5550103" },
            MobileNumber = "447700900123",
            EmailId = "ops@bluefund.example",
            Website = "bluefund.example"
        },
        investmentManager = new { NameOfEntity = "BlueCapital", TypeOfEntity = "LLP", Country = Country("GBR"), EmailId = "im@bluefund.example" },
        complianceOfficerInfo = new { ComplianceOfficerInfoName = "Carol", ComplianceOfficerInfoEmail = "co@bluefund.example" },
        incomeDetails = new { BusinessCode = "01", AnnualIncome = "1000000", IncomeSource = new[] { "1", "3" } }
    };

    /// <summary>
    /// Holds all four sections. Names such as PriorAssiciationRows, anextureForm and Nationatlity
    /// are sent exactly as written, and the reads look them up under the same spelling.
    /// </summary>
    private static object FullApplication() => new
    {
        ekycForm = Ekyc("Blue Fund"),
        registrationForm = new
        {
            ProvidedValidForm = true,
            RegulatoryAuthorityName = "FCA",
            CustodianName = new { Name = "Deutsche Bank AG", Value = "1", RegistrationNumber = "IN/CUS/001" },
            DdpName = new { Name = "HSBC Ltd - DDP", Value = "1", RegistrationNumber = "IN/DDP/001", DdpId = 1 },
            DesignatedBank = new { DesignatedBankAddress = "Fort, Mumbai", DesignatedBankName = new { Name = "HDFC Bank", Value = "2" } },
            PriorAssociation = new { PriorAssociationRadio = true },
            PriorAssiciationRows = new[] { new { SebiRegNumber = "INFV0001", EntityName = "OldFund", RegistrationType = "FVCI", RegistrationPeriod = new[] { "2010", "2012" } } }
        },
        declarationAndUndertakingForm = new { Name = "Blue Fund", Capacity = "Director", Place = "Edinburgh", NameOfSignatory = "Dan" },
        anextureForm = new
        {
            EntityHolding = "10",
            SeggregatedPortfolio = new { SeggregatedPortfolioRadio = true, SeggregatedPortfolioText = "SubFundA" },
            ConsentIntermediary = new { ConsentIntermediaryRadio = true, ConsentIntermediaryEmail1 = "kyc@bluefund.example" },
            InformationOfSaSmFvciApplicant = new[] { new { Name = "Anna", RelationWithApplicant = "Director", Nationatlity = Country("GBR") } },
            SignatoryRows = new[] { new { Details = new[] { "Dan" }, OwnerDetails = new[] { new { NameAddressOfBo = "Erin", IdentityDocument = "P1234" } } } },
            MaterialShareholderRows = new[] { new { NameOfBeneficialOwner = "Maria", DirectIndirectStake = "Indirect", NameOfEntities = "HoldcoX", CountryOfIncorporationOrNationality = Country("SGP"), PercentageStakeHeld = 12.5 } },
            BeneficialOwners = new[] { new { NameOfBeneficialOwner = "Frank", MethodOfControl = "Votes", CountryOfIncorporation = Country("USA"), PercentageStakeHeld = 30 } },
            Managers = new[] { new { NameOfEntity = "ManagerCo", Country = Country("GBR") } }
        }
    };

    /// <summary>
    /// Each call makes a new applicant, so every test owns a separate application. The response
    /// body is the assert message, so a failed save shows the server's reply.
    /// </summary>
    private async Task<(HttpClient client, string id)> Saved()
    {
        var client = app.Client(await app.NewApplicant("form"));
        var response = await client.PostAsJsonAsync("/api/application/SaveOrUpdateApplication", FullApplication());
        Assert.True(response.StatusCode == HttpStatusCode.OK, await response.Content.ReadAsStringAsync());
        return (client, (string)(await AppFixture.Json(response))["data"]["applicationId"]);
    }

    private static async Task<JsonNode> Read(HttpClient client, string id)
    {
        var response = await client.GetAsync("/api/application/GetFvciApplicationByIdAsync?applicationId=" + id);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return (await AppFixture.Json(response))["data"];
    }

    /// <summary>The text shown by a PDF's pages: the literal strings of their content streams.</summary>
    private static async Task<string> PdfText(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("application/pdf", response.Content.Headers.ContentType?.MediaType);
        // The reader comes from iTextSharp, not the iText stub. GetPageContent gives each page's
        // raw content stream, and Latin1 maps each byte to one character, so literal strings drawn
        // on the page appear unchanged in the text.
        var reader = new PdfReader(await response.Content.ReadAsByteArrayAsync());
        var text = new StringBuilder();
        for (int page = 1; page <= reader.NumberOfPages; page++) text.Append(Encoding.Latin1.GetString(reader.GetPageContent(page)));
        return text.ToString();
    }

    [Fact]
    public async Task Saved_sections_come_back_from_the_read()
    {
        var (client, id) = await Saved();

        var data = await Read(client, id);

        Assert.Equal(id, (string)data["applicationId"]);
        Assert.Equal("Blue Fund", (string)data["ekycForm"]["name"]);
        Assert.Equal("GBR", (string)data["ekycForm"]["registeredOffice"]["registeredCountryName"]["short_code"]);
        Assert.Equal("ops@bluefund.example", (string)data["ekycForm"]["contactDetails"]["emailId"]);
        Assert.Equal("TRC77", (string)data["ekycForm"]["taxResidencyRows"][0]["trcNo"]);
        Assert.Equal("HDFC Bank", (string)data["registrationForm"]["designatedBank"]["designatedBankName"]["name"]);
        Assert.Equal("2012", (string)data["registrationForm"]["priorAssiciationRows"][0]["registrationPeriod"][1]);
        Assert.Equal("Edinburgh", (string)data["declarationAndUndertakingForm"]["place"]);
        Assert.Equal("P1234", (string)data["anextureForm"]["signatoryRows"][0]["ownerDetails"][0]["identityDocument"]);
        Assert.Equal("Frank", (string)data["anextureForm"]["beneficialOwners"][0]["nameOfBeneficialOwner"]);
    }

    [Fact]
    public async Task An_update_comes_back_from_the_read()
    {
        var (client, id) = await Saved();

        // Sends only the ekyc section. The later read checks that the name changed and that the
        // declaration section saved earlier is kept.
        var update = await client.PostAsJsonAsync("/api/application/UpdateApplication", new { applicationId = id, ekycForm = Ekyc("Green Fund") });

        Assert.Equal(HttpStatusCode.OK, update.StatusCode);
        var data = await Read(client, id);
        Assert.Equal("Green Fund", (string)data["ekycForm"]["name"]);
        Assert.Equal("Edinburgh", (string)data["declarationAndUndertakingForm"]["place"]);
    }

    [Fact]
    public async Task An_applicant_can_save_their_application_again_but_not_a_second_one()
    {
        var (client, id) = await Saved();

        // With the applicationId, the save updates the existing form. Without it, a second full
        // application for the same applicant is expected to fail with 500 and "Already Form Exist"
        // in data.
        var again = await client.PostAsJsonAsync("/api/application/SaveOrUpdateApplication", new { applicationId = id, ekycForm = Ekyc("Red Fund") });
        var second = await client.PostAsJsonAsync("/api/application/SaveOrUpdateApplication", FullApplication());

        Assert.Equal(HttpStatusCode.OK, again.StatusCode);
        Assert.Equal("Red Fund", (string)(await Read(client, id))["ekycForm"]["name"]);
        Assert.Equal(HttpStatusCode.InternalServerError, second.StatusCode);
        Assert.Contains("Already Form Exist", (string)(await AppFixture.Json(second))["data"]);
    }

    [Fact]
    public async Task Form_A_shows_the_saved_values()
    {
        var (client, id) = await Saved();

        string text = await PdfText(await client.PostAsync("/api/pdf/GenerateAndDownload?applicationId=" + id, null));

        // The values come from every section. United Kingdom comes only from the code GBR, so it
        // tests the name lookup.
        foreach (var value in new[] { "Blue Fund", "LimitedPartnership", "Londinium", "United Kingdom", "ops@bluefund.example",
                     "BlueCapital", "UtilityBill", "Deutsche Bank AG", "HDFC Bank", "OldFund", "Edinburgh" })
            Assert.Contains(value, text);
    }

    [Fact]
    public async Task Form_A_without_a_registration_form_ticks_the_entity_type_once_in_its_place()
    {
        var client = app.Client(await app.NewApplicant("typeN"));
        // Saves only an ekyc section with entity type N, so Form A is built with no registration
        // form.
        var saved = await client.PostAsJsonAsync("/api/application/SaveOrUpdateApplication", new { ekycForm = Ekyc("Ngo Fund", "N") });
        string id = (string)(await AppFixture.Json(saved))["data"]["applicationId"];

        string text = await PdfText(await client.PostAsync("/api/pdf/GenerateAndDownload?applicationId=" + id, null));

        // The entity type label must appear exactly once, and after "Financial Institution", in
        // the page content, which checks both that it is not doubled and where it is placed.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(text, "Non-Government Organisation"));
        Assert.True(text.IndexOf("Financial Institution") < text.IndexOf("Non-Government Organisation"));
    }

    [Fact]
    public async Task The_annexure_shows_the_saved_lists()
    {
        var (client, id) = await Saved();

        string text = await PdfText(await client.PostAsync("/api/pdf/GenerateAnnexurePdf?applicationId=" + id, null));

        // Singapore and United States appear only as the codes SGP and USA in the saved lists, so
        // they must come from the lookup.
        foreach (var value in new[] { "SubFundA", "kyc@bluefund.example", "Anna", "Maria", "HoldcoX", "Singapore", "Frank", "United States" })
            Assert.Contains(value, text);
    }
}
