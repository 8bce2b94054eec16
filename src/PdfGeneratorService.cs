/*
 * Builds application PDFs with iTextSharp. Each public generator first loads four master-data
 * lists (country, type of entity, proof of identity, proof of address) from the repository into
 * instance fields. It then writes A4 pages into a memory stream and returns the stream's bytes.
 * The constructor must run first because it creates the embedded Unicode font held in static
 * fields, which all instances share once it exists. The content writers called at the end read the
 * loaded lists and fonts, so the loading has to finish before them within each call.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;
using SELVOTEC.Interfaces;
using SELVOTEC.Models.Application;
using SELVOTEC.Services;
using Microsoft.Extensions.Configuration;
using System.Net.Http;
using Newtonsoft.Json.Linq;

public partial class PdfGeneratorService : IPdfGeneratorService
{
    /// <summary>
    /// Source of the master-data lists. Each lookup is awaited synchronously through Result, so a
    /// generator blocks until all four lookups complete.
    /// </summary>
    private readonly IMasterRepository _masterRepository;
    // Static Variables declared below

    static iTextSharp.text.pdf.BaseFont unicodeBaseFont;
    /// <summary>
    /// These are static, so the font created by the first instance is reused by every later
    /// instance through the isFontInitialized guard.
    /// </summary>
    static iTextSharp.text.Font unicodeFont;

    /// <summary>
    /// Supplies the FontPath setting that is read during font setup.
    /// </summary>
    private readonly IConfiguration _configuration;


    public PdfGeneratorService(IMasterRepository masterRepository,IConfiguration configuration)
    {
        _masterRepository = masterRepository;
        _configuration = configuration;
        // Runs after _configuration is assigned, because the font path is read from it.
        InitializeFonts();
    }

    private void InitializeFonts()
    {
        // The flag limits font creation to the first construction, so later constructions skip
        // reading the font file.
        if (!isFontInitialized)
        {
            // IDENTITY_H with EMBEDDED addresses glyphs by Unicode identity and embeds the font in
            // the PDF, so non-Latin text renders even where the reader lacks the font.
            unicodeBaseFont = BaseFont.CreateFont(_configuration["FontPath"], BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
            // Sets a 12-point default size for text that uses this font.
            unicodeFont = new iTextSharp.text.Font(unicodeBaseFont, 12);
        
            isFontInitialized = true;
        }
    }

  
    public  byte[] GeneratePdf(SELVOTEC.Models.Application.Application data)
    {
        // Each list is replaced only when the repository returns a non-null dictionary containing
        // the expected key. Otherwise the field keeps whatever it held from an earlier call on
        // this instance.
        var countryMasterData = _masterRepository.GetMasterDataAsync("country").Result;
        if (countryMasterData != null && countryMasterData.Data != null)
        {
            var countryDict = countryMasterData.Data as Dictionary<string, IEnumerable<object>>;
            // Unlike the other three lists, countries must also have at least one entry. An empty
            // country list therefore leaves countrymaster unchanged, while an empty entity list
            // replaces typeofentity with an empty list.
            if (countryDict != null && countryDict.TryGetValue("country", out var countries) && countries != null && countries.Any())
            {
                // Round-trips through JArray to turn the repository's object sequence into a List
                // of dynamic items whose properties can be read by name.
                JArray countryJArray = JArray.FromObject(countries);
                if(countryJArray!=null){
                countrymaster = countryJArray.ToObject<List<dynamic>>();
                }
                
              
            }
        }
        
        var typeofEntityData = _masterRepository.GetMasterDataAsync("type_of_entity").Result;
        if (typeofEntityData != null && typeofEntityData.Data != null)
        {
            var typeofEntityDict = typeofEntityData.Data as Dictionary<string, IEnumerable<object>>;
            if (typeofEntityDict != null && typeofEntityDict.TryGetValue("type_of_entity", out var entityData) && entityData != null)
            {
                JArray entityJArray = JArray.FromObject(entityData);
                typeofentity = entityJArray.ToObject<List<dynamic>>();
            }
        }

        var identitymasterData = _masterRepository.GetMasterDataAsync("proof_of_identity").Result;
        if (identitymasterData != null && identitymasterData.Data != null)
        {
            var identitymasterDict = identitymasterData.Data as Dictionary<string, IEnumerable<object>>;
            if (identitymasterDict != null && identitymasterDict.TryGetValue("proof_of_identity", out var identityMasterData) && identityMasterData != null)
            { 
                JArray identityJArray = JArray.FromObject(identityMasterData);
                identitymaster = identityJArray.ToObject<List<dynamic>>();
            }
        }

        var addressmasterData = _masterRepository.GetMasterDataAsync("proof_of_address").Result;
        if (addressmasterData != null && addressmasterData.Data != null)
        {
            var addressmasterDict = addressmasterData.Data as Dictionary<string, IEnumerable<object>>;
            if (addressmasterDict != null && addressmasterDict.TryGetValue("proof_of_address", out var addressMasterData) && addressMasterData != null)
            { 
                JArray addressJArray = JArray.FromObject(addressMasterData);
                addressmaster = addressJArray.ToObject<List<dynamic>>();
            }
        }
        



        // The 36-point margins are half an inch at 72 points per inch, leaving about 523 by 770
        // points of the 595 by 842 point A4 page for content.
        using (MemoryStream ms = new MemoryStream())
        {
            // Create a Document object
            Document document = new Document(PageSize.A4, 36f, 36f, 36f, 36f);

            // Create a PdfWriter object to write the PDF
            PdfWriter writer = PdfWriter.GetInstance(document, ms);

            // Open the document for writing
            document.Open();
            //Add Watermark
            writer.PageEvent = new Watermark("DRAFT APPLICATION");

            // The page event handler is attached before any content is written, so it receives
            // events for the pages that AddContent fills.
            AddContent(document, writer, data);

            // Close the document
            document.Close();

            // Close finishes the PDF and may close the stream as well. MemoryStream.ToArray still
            // returns the buffer after the stream is closed, so the bytes are read only after
            // Close.
            return ms.ToArray(); // Return the PDF as a byte array
        }
    }

    /// <summary>
    /// Uses the same loading and document setup as GeneratePdf, differing only in writing the
    /// annexure content instead of the main application content.
    /// </summary>
    public  byte[] GenerateAnnexurePdf(SELVOTEC.Models.Application.Application data)
    {
        // The four lists are reloaded here too, so an annexure can be produced without a prior
        // GeneratePdf call on this instance.
        var countryMasterData = _masterRepository.GetMasterDataAsync("country").Result;
        if (countryMasterData != null && countryMasterData.Data != null)
        {
            var countryDict = countryMasterData.Data as Dictionary<string, IEnumerable<object>>;
            if (countryDict != null && countryDict.TryGetValue("country", out var countries) && countries != null && countries.Any())
            {
                JArray countryJArray = JArray.FromObject(countries);
                if(countryJArray!=null){
                countrymaster = countryJArray.ToObject<List<dynamic>>();
                }
                
              
            }
        }
        
        var typeofEntityData = _masterRepository.GetMasterDataAsync("type_of_entity").Result;
        if (typeofEntityData != null && typeofEntityData.Data != null)
        {
            var typeofEntityDict = typeofEntityData.Data as Dictionary<string, IEnumerable<object>>;
            if (typeofEntityDict != null && typeofEntityDict.TryGetValue("type_of_entity", out var entityData) && entityData != null)
            {
                JArray entityJArray = JArray.FromObject(entityData);
                typeofentity = entityJArray.ToObject<List<dynamic>>();
            }
        }

        var identitymasterData = _masterRepository.GetMasterDataAsync("proof_of_identity").Result;
        if (identitymasterData != null && identitymasterData.Data != null)
        {
            var identitymasterDict = identitymasterData.Data as Dictionary<string, IEnumerable<object>>;
            if (identitymasterDict != null && identitymasterDict.TryGetValue("proof_of_identity", out var identityMasterData) && identityMasterData != null)
            { 
                JArray identityJArray = JArray.FromObject(identityMasterData);
                identitymaster = identityJArray.ToObject<List<dynamic>>();
            }
        }

        var addressmasterData = _masterRepository.GetMasterDataAsync("proof_of_address").Result;
        if (addressmasterData != null && addressmasterData.Data != null)
        {
            var addressmasterDict = addressmasterData.Data as Dictionary<string, IEnumerable<object>>;
            if (addressmasterDict != null && addressmasterDict.TryGetValue("proof_of_address", out var addressMasterData) && addressMasterData != null)
            { 
                JArray addressJArray = JArray.FromObject(addressMasterData);
                addressmaster = addressJArray.ToObject<List<dynamic>>();
            }
        }
        


        using (MemoryStream ms = new MemoryStream())
        {
            // Create a Document object
            Document document = new Document(PageSize.A4, 36f, 36f, 36f, 36f);

            // Create a PdfWriter object to write the PDF
            PdfWriter writer = PdfWriter.GetInstance(document, ms);

            // Open the document for writing
            document.Open();
            //Add Watermark
            writer.PageEvent = new Watermark("DRAFT APPLICATION");

            // The watermark text is the same as in the main application PDF.
            AddAnnexureContent(document, writer, data);

            // Close the document
            document.Close();

            return ms.ToArray(); // Return the PDF as a byte array
        }
    }

    /// <summary>
    /// Being static, this method reaches only static members and its arguments. The annexure
    /// consists solely of the Form A section written by the delegated call.
    /// </summary>
    private static void AddAnnexureContent(iTextSharp.text.Document document, iTextSharp.text.pdf.PdfWriter writer, SELVOTEC.Models.Application.Application data)
    {
        AddAnnexureFormAContent(document, writer, data);
    }


}
