/*
 * Exercises the FVCI application endpoints end to end: saving and reading drafts, filling the
 * application PDF, managing uploaded KYC documents, ownership checks, submission, DDP review and
 * the certificate. Draft builds a fixed request body, SaveDraft posts it and returns the new
 * applicationId, and Read fetches the stored application's data node. Submitted chains a new
 * applicant, a saved draft and submission, and Ddp signs in the seeded DDP user, so review tests
 * start from a submitted application. PdfText turns a returned PDF into searchable text for
 * checking filled and stamped values.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using iTextSharp.text.pdf;
using Xunit;

namespace Selvotec.Tests;

[Collection("app")]
public class FvciApplicationTests(AppFixture app)
{
    /// <summary>
    /// The trailing slash lets action names be appended directly.
    /// </summary>
    private const string Api = "/api/fvciapplication/";

    /// <summary>
    /// The name goes into both KycDetails and the declaration. The two income sources and the
    /// single subclass with one beneficial owner give list fields with known positions and counts
    /// that the read-back test checks.
    /// </summary>
    private static object Draft(string name) => new
    {
        KycDetails = new { Name = name, HasOtherName = true, OtherName = "Blue", DateOfIncorporation = "2015-04-01T00:00:00" },
        AddressDetails = new[] { new { FlatBlockNo = "12", BuildingPremisesVillageName = "Harbour House", RoadStreetLaneName = "Quay St", TownCityDistrict = "London", ZipCode = "E14", Country = "GB" } },
        IncomeDetails = new { SourceOfIncome = new[] { "01", "02" }, CodeOfBusiness = "01", GrossAnnualIncome = 500000m },
        IsBank = new { IsBank = true, NameOfBank = "Blue Bank", HaveOfficeInIndia = false },
        SubClassDetails = new[] { new { Name = "Class A", SubClassBenificialOwnerDetails = new[] { new { Name = "Jane Roe", Pan = "ABCDE1234F" } } } },
        DeclarationUndertakingDetails = new { Name = name, Place = "London", Date = "2024-05-01T00:00:00" }
    };

    /// <summary>
    /// The 200 is asserted here, so a failed save is reported in the helper rather than later as a
    /// missing applicationId.
    /// </summary>
    private async Task<string> SaveDraft(HttpClient client, string name)
    {
        var response = await client.PostAsJsonAsync(Api + "SaveOrUpdateApplication", Draft(name));
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return (string)(await AppFixture.Json(response))["data"]["applicationId"];
    }

    private async Task<JsonNode> Read(HttpClient client, string id) =>
        (await AppFixture.Json(await client.GetAsync(Api + "GetFvciApplicationByIdAsync?applicationId=" + id)))["data"];

    /// <summary>
    /// The bytes are always the repository's certificate template PDF, whatever fileName and
    /// contentType claim. The refusal tests therefore change only the name, the content type and
    /// docType, which defaults to POA.
    /// </summary>
    private static MultipartFormDataContent Upload(string id, string fileName, string contentType, string docType = "POA")
    {
        var file = new ByteArrayContent(File.ReadAllBytes(System.IO.Path.Combine(AppFixture.Root, "src/Templates/CertificateTemplate.pdf")));
        file.Headers.ContentType = new MediaTypeHeaderValue(contentType);
        return new MultipartFormDataContent
        {
            { file, "file", fileName }, { new StringContent(id), "applicationId" }, { new StringContent(docType), "docType" }
        };
    }

    /// <summary>Every stream of the PDF, decompressed, as Latin-1 text (the stamped and filled strings are in them).</summary>
    private static string PdfText(byte[] pdf)
    {
        // Object numbers run from 1 to XrefSize - 1, skipping object 0, the head of the free list.
        // OfType<PrStream> drops non-stream objects and nulls, and Latin-1 keeps one character per
        // byte.
        var reader = new PdfReader(pdf);
        return string.Concat(Enumerable.Range(1, reader.XrefSize - 1).Select(reader.GetPdfObject).OfType<PrStream>()
            .Select(stream => System.Text.Encoding.Latin1.GetString(PdfReader.GetStreamBytes(stream))));
    }

    /// <summary>
    /// The owner's client is returned with the id so that later steps can act as the owner.
    /// </summary>
    private async Task<(HttpClient Client, string Id)> Submitted(string name)
    {
        var client = app.Client(await app.NewApplicant());
        string id = await SaveDraft(client, name);
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync(Api + "SubmitApplicationAsync?applicationId=" + id)).StatusCode);
        return (client, id);
    }

    private async Task<HttpClient> Ddp() => app.Client(await app.Login("ddp1@portal.example", "Ddp@1234"));

    [Fact]
    public async Task A_saved_draft_reads_back_with_its_sections_and_takes_its_own_read_back()
    {
        var client = app.Client(await app.NewApplicant());
        string id = await SaveDraft(client, "Blue Fund LP");

        var read = await Read(client, id);
        Assert.Equal(id, (string)read["applicationId"]);
        Assert.Equal("Blue Fund LP", (string)read["kycDetails"]["name"]);
        Assert.Equal("Quay St", (string)read["addressDetails"][0]["roadStreetLaneName"]);
        Assert.Equal("02", (string)read["incomeDetails"]["sourceOfIncome"][1]);
        Assert.Equal("ABCDE1234F", (string)read["subClassDetails"][0]["subClassBenificialOwnerDetails"][0]["pan"]);
        // The read includes kraPermission even though the draft never sent one.
        Assert.NotNull(read["kraPermission"]);

        read["kycDetails"]["name"] = "Blue Fund II";
        // The whole read-back node is posted unchanged apart from the name, so the read shape must
        // also be accepted as input.
        var update = await client.PostAsync(Api + "SaveOrUpdateApplication", JsonContent.Create(read));
        // Getting the same id back means the application was updated, not created again.
        Assert.Equal(id, (string)(await AppFixture.Json(update))["data"]["applicationId"]);
        Assert.Equal("Blue Fund II", (string)(await Read(client, id))["kycDetails"]["name"]);
        // Saving again must not duplicate child rows: the subclass list still has one entry.
        Assert.Single((await Read(client, id))["subClassDetails"].AsArray());
    }

    [Fact]
    public async Task Download_fills_the_application_template()
    {
        var client = app.Client(await app.NewApplicant());
        string id = await SaveDraft(client, "Template Fund");

        var response = await client.GetAsync(Api + "DownloadFvciApplicationByIdAsync?applicationId=" + id);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        string text = PdfText(await response.Content.ReadAsByteArrayAsync());
        Assert.Contains("Template Fund", text);
        // "Blue Bank" comes from the IsBank section, so the fill covers more than the KYC name.
        Assert.Contains("Blue Bank", text);
    }

    [Fact]
    public async Task A_POA_document_is_uploaded_listed_downloaded_and_deleted()
    {
        var client = app.Client(await app.NewApplicant());
        string id = await SaveDraft(client, "Doc Fund");

        var upload = await client.PostAsync(Api + "UploadFileAsync", Upload(id, "poa.pdf", "application/pdf"));
        Assert.True(upload.StatusCode == HttpStatusCode.OK, await upload.Content.ReadAsStringAsync());
        // data holds the document list as a JSON string, so it is parsed a second time. Its keys
        // are PascalCase, unlike the camelCase keys of Read.
        var documents = JsonNode.Parse((string)(await AppFixture.Json(upload))["data"]).AsArray();
        string path = (string)documents.Single()["DocumentPath"];
        // Path.Combine uses the platform separator, so the expected prefix matches the server's
        // path on the same OS.
        Assert.StartsWith(System.IO.Path.Combine("doc", id, "poa"), path);
        Assert.Equal(path, (string)(await Read(client, id))["kycDocuments"][0]["documentPath"]);

        var download = await client.GetAsync(Api + "DownloadFileAsync?filePath=" + Uri.EscapeDataString(path));
        Assert.Equal(HttpStatusCode.OK, download.StatusCode);
        var stranger = app.Client(await app.NewApplicant());
        // Another applicant asking for the same path gets 404 rather than a forbidden answer.
        Assert.Equal(HttpStatusCode.NotFound, (await stranger.GetAsync(Api + "DownloadFileAsync?filePath=" + Uri.EscapeDataString(path))).StatusCode);
        Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(await download.Content.ReadAsByteArrayAsync(), 0, 4));

        var delete = await client.PostAsJsonAsync(Api + "DeleteFileAsync", new { ApplicationId = id, FilePath = path });
        Assert.Equal(HttpStatusCode.OK, delete.StatusCode);
        Assert.False(File.Exists(path));
        // After the delete, the read-back no longer lists any KYC document.
        Assert.Empty((await Read(client, id))["kycDocuments"].AsArray());
    }

    [Fact]
    public async Task Upload_refuses_a_file_that_is_not_a_pdf()
    {
        var client = app.Client(await app.NewApplicant());
        string id = await SaveDraft(client, "Text Fund");

        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync(Api + "UploadFileAsync", Upload(id, "poa.txt", "text/plain"))).StatusCode);
        // The file and content type here are valid, so the 400 comes from the "passport" docType
        // alone.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync(Api + "UploadFileAsync", Upload(id, "poa.pdf", "application/pdf", "passport"))).StatusCode);
    }

    [Fact]
    public async Task A_user_cannot_upload_to_or_submit_another_users_application()
    {
        string id = await SaveDraft(app.Client(await app.NewApplicant()), "Owner Fund");
        var stranger = app.Client(await app.NewApplicant());

        var response = await stranger.PostAsync(Api + "UploadFileAsync", Upload(id, "poa.pdf", "application/pdf"));
        var submit = await stranger.GetAsync(Api + "SubmitApplicationAsync?applicationId=" + id);

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, submit.StatusCode);
        // A count of zero shows that the stranger's submit left no row for this application.
        Assert.Equal(0, await app.Sql<int>("SELECT COUNT(*) FROM selvotec.temp_fvci_application WHERE application_id = @id", new { id }));
    }

    [Fact]
    public async Task A_submitted_application_is_in_its_owners_and_its_DDPs_list()
    {
        var (client, id) = await Submitted("Listed Fund");

        var own = (await AppFixture.Json(await client.GetAsync(Api + "GetApplicationListAsync")))["data"].AsArray();
        // The DDP list holds other tests' applications too, so the lookup below picks this one by
        // id, while the fresh owner's list must hold exactly one.
        var ddp = (await AppFixture.Json(await (await Ddp()).GetAsync(Api + "GetApplicationListAsync")))["data"].AsArray();

        Assert.Equal(id, (string)own.Single()["applicationId"]);
        Assert.Equal(2, (int)ddp.Single(a => (string)a["applicationId"] == id)["currentStageId"]);
    }

    [Fact]
    public async Task A_rejection_without_remarks_is_refused()
    {
        var (_, id) = await Submitted("Remarkless Fund");

        var response = await (await Ddp()).GetAsync(Api + $"ApproveRejectApplicationAsync?applicationId={id}&status=reject");

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
    }

    [Fact]
    public async Task A_DDP_rejection_moves_the_stage_back_one_and_each_decision_is_recorded()
    {
        var (_, id) = await Submitted("Rejected Fund");
        var ddp = await Ddp();

        // A rejection with remarks moves current_stage_id from 2, as seen after submission, back
        // to 1.
        var reject = await ddp.GetAsync(Api + $"ApproveRejectApplicationAsync?applicationId={id}&status=rejected&remarks=Missing%20POA");
        Assert.Equal("Data saved successfully.", (string)(await AppFixture.Json(reject))["data"]);
        Assert.Equal(1, await app.Sql<int>("SELECT current_stage_id FROM selvotec.temp_fvci_application WHERE application_id = @id", new { id }));

        var approve = await ddp.GetAsync(Api + $"ApproveRejectApplicationAsync?applicationId={id}&status=approved");
        Assert.Equal(HttpStatusCode.OK, approve.StatusCode);
        // Both the rejection and the approval are recorded, giving two approval rows for one
        // application.
        Assert.Equal(2, await app.Sql<int>("SELECT COUNT(*) FROM dbo.fvci_application_approval WHERE application_id = @id", new { id }));
        Assert.Equal(2, await app.Sql<int>("SELECT current_status FROM selvotec.temp_fvci_application WHERE application_id = @id", new { id }));
    }

    [Fact]
    public async Task Picked_ATS_signers_and_a_recorded_certificate_give_the_registration_number_on_the_certificate()
    {
        var (owner, id) = await Submitted("Certified Fund");
        var ddp = await Ddp();
        int appId = int.Parse(id);

        var ownPick = await owner.PostAsJsonAsync(Api + "ATSSelectedUser", new { ApplicationId = appId, AtsUserList = new[] { new { asm_id = 3 } }, SignReqd = 1 });
        // Only the DDP may pick ATS signers; the owner gets 403.
        Assert.Equal(HttpStatusCode.Forbidden, ownPick.StatusCode);
        var pick = await ddp.PostAsJsonAsync(Api + "ATSSelectedUser", new { ApplicationId = appId, AtsUserList = new[] { new { asm_id = 1 }, new { asm_id = 2 } }, SignReqd = 1 });
        Assert.True((bool)(await AppFixture.Json(pick))["data"]);
        // With SignReqd 1, recording the certificate of one picked signer is followed by a
        // registration number on the draft row.
        var record = await ddp.PostAsJsonAsync(Api + "ATSUpdateCertificate", new
        {
            application_id = appId, asm_id = 1, cert_serial_no = "5A:01", cert_validdate = "2027-12-31", cert_thumbprint = "AB12", cert_subname = "CN=Ravi Kumar"
        });
        Assert.Contains("updated successfully", (string)(await AppFixture.Json(record))["data"]);

        string regNo = await app.Sql<string>("SELECT fvci_registration_number FROM selvotec.draft_fvci_applications WHERE application_id = @id", new { id });
        Assert.StartsWith("IN/FVCI/", regNo);
        var pdf = await ddp.PostAsync("/api/pdf/GenerateCertificatePdf?applicationId=" + id, null);
        Assert.Equal(HttpStatusCode.OK, pdf.StatusCode);
        // The certificate must carry the registration number, the fund name and the recorded
        // cert_subname.
        string text = PdfText(await pdf.Content.ReadAsByteArrayAsync());
        Assert.Contains(regNo, text);
        Assert.Contains("Certified Fund", text);
        Assert.Contains("CN=Ravi Kumar", text);
        Assert.Contains("Regulations, 2000.", text);
        Assert.DoesNotContain("ortfolio", text);
        Assert.Equal(HttpStatusCode.Unauthorized, (await app.Client().PostAsync("/api/pdf/GenerateCertificatePdf?applicationId=" + id, null)).StatusCode);
        var stranger = app.Client(await app.NewApplicant());
        // Callers without a token get 401, and another applicant gets 404 for the same
        // certificate.
        Assert.Equal(HttpStatusCode.NotFound, (await stranger.PostAsync("/api/pdf/GenerateCertificatePdf?applicationId=" + id, null)).StatusCode);
    }
}
