/*
 * Builds an eight-column PDF table of an application's contact details and appends it to an
 * iTextSharp document. AddContactDetailsTable reads data.ekycForm.contactDetails and writes a
 * two-row header. It then writes telephone and fax rows that put registered and office values side
 * by side, followed by full-width rows for mobile, email and website. Country codes are turned
 * into country names through the shared countrymaster collection. Missing values are written as
 * empty strings, so each row still gets all its cells.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using iTextSharp.text;
using iTextSharp.text.pdf;
using SELVOTEC.Models.Application;
using Serilog;


public partial class PdfGeneratorService : IPdfGeneratorService
{


    static void AddContactDetailsTable(iTextSharp.text.Document document, Application data)
    {
        var contactData = data.ekycForm.contactDetails;
        PdfPTable table = new PdfPTable(8);
        table.WidthPercentage = 80;
        // Sr.No and Particulars get 2 as the fifth argument and the two address headings get 3 as
        // the fourth, so the six code and number headings that follow sit under the registered and
        // office groups, three each.
        AddTableCellForSmallSize(table, "Sr.No", true, 1, 2, 30);
        AddTableCellForSmallSize(table, "Particulars", true, 1, 2, 30);
        AddTableCellForSmallSize(table, "Registered address", true, 3, 1, 30);
        AddTableCellForSmallSize(table, "Office address", true, 3, 1, 30);
        AddTableCellForSmallSize(table, "Country Code", true, 1, 1, 30);
        AddTableCellForSmallSize(table, "Area/STD Code", true, 1, 1, 30);
        AddTableCellForSmallSize(table, "Number", true, 1, 1, 30);
        AddTableCellForSmallSize(table, "Country Code", true, 1, 1, 30);
        AddTableCellForSmallSize(table, "Area/STD Code", true, 1, 1, 30);
        AddTableCellForSmallSize(table, "Number", true, 1, 1, 30);

        ContactInfo contactNumber = contactData.registered;
        AddTableCellForSmallSize(table, "1.", false, 1, 1, 30);
        AddTableCellForSmallSize(table, "Telephone Number", false, 1, 1, 30);
        // Finds the countrymaster row whose country_code equals the contact's
        // CountryCode.short_code and writes that row's country_name rather than the code. If
        // countrymaster is null, or no row matches, the cell is empty.
        string countryName = countrymaster == null ? string.Empty : ((IEnumerable<dynamic>)countrymaster).FirstOrDefault(i => (string)i.country_code == contactNumber.CountryCode?.short_code)?.country_name ?? string.Empty;
        AddTableCellForSmallSize(table, countryName, false, 1, 1, 30);
        AddTableCellForSmallSize(table, contactNumber.AreaCode ?? string.Empty, false, 1, 1, 30);
        AddTableCellForSmallSize(table, contactNumber.Number ?? string.Empty, false, 1, 1, 30);
        // contactNumber and countryName are reused for the office half of the same row: 2 label
        // cells, 3 registered cells and 3 office cells make up the eight columns.
        contactNumber = contactData.office;
        countryName = countrymaster == null ? string.Empty : ((IEnumerable<dynamic>)countrymaster).FirstOrDefault(i => (string)i.country_code == contactNumber.CountryCode?.short_code)?.country_name ?? string.Empty;
        AddTableCellForSmallSize(table, countryName, false, 1, 1, 30);
        AddTableCellForSmallSize(table, contactNumber.AreaCode ?? string.Empty, false, 1, 1, 30);
        AddTableCellForSmallSize(table, contactNumber.Number ?? string.Empty, false, 1, 1, 30);

        // The fax row repeats the telephone layout with registeredFax and officeFax, and looks up
        // the country again for each contact because each may carry its own country code.
        contactNumber = contactData.registeredFax;
        AddTableCellForSmallSize(table, "2.", false, 1, 1, 30);
        AddTableCellForSmallSize(table, "Fax Number", false, 1, 1, 30);
        countryName = countrymaster == null ? string.Empty : ((IEnumerable<dynamic>)countrymaster).FirstOrDefault(i => (string)i.country_code == contactNumber.CountryCode?.short_code)?.country_name ?? string.Empty;
        AddTableCellForSmallSize(table, countryName, false, 1, 1, 30);
        AddTableCellForSmallSize(table, contactNumber.AreaCode ?? string.Empty, false, 1, 1, 30);
        AddTableCellForSmallSize(table, contactNumber.Number ?? string.Empty, false, 1, 1, 30);
        contactNumber = contactData.officeFax;
        countryName = countrymaster == null ? string.Empty : ((IEnumerable<dynamic>)countrymaster).FirstOrDefault(i => (string)i.country_code == contactNumber.CountryCode?.short_code)?.country_name ?? string.Empty;
        AddTableCellForSmallSize(table, countryName, false, 1, 1, 30);
        AddTableCellForSmallSize(table, contactNumber.AreaCode ?? string.Empty, false, 1, 1, 30);
        AddTableCellForSmallSize(table, contactNumber.Number ?? string.Empty, false, 1, 1, 30);

        AddTableCellForSmallSize(table, "3.", false, 1, 1, 30);
        AddTableCellForSmallSize(table, "Mobile Number", false, 1, 1, 30);
        // The value gets 6 as its fourth argument, so the number, label and value together cover
        // the eight columns, as in the email and website rows.
        AddTableCellForSmallSize(table, contactData?.MobileNumber ?? string.Empty, false, 6, 1, 30);
        AddTableCellForSmallSize(table, "4.", false, 1, 1, 30);
        AddTableCellForSmallSize(table, "Email ID", false, 1, 1, 30);
        AddTableCellForSmallSize(table, contactData?.EmailId ?? string.Empty, false, 6, 1, 30);
        AddTableCellForSmallSize(table, "5.", false, 1, 1, 30);
        AddTableCellForSmallSize(table, "Website", false, 1, 1, 30);
        AddTableCellForSmallSize(table, contactData?.Website ?? string.Empty, false, 6, 1, 30);



        // The table is added only once every row is filled, so an exception while building cells
        // leaves the document without any part of this table.
        document.Add(table);
    }
}
