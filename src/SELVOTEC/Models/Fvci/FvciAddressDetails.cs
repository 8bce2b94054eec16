/*
 * Holds an applicant's address as plain strings. Country, PermAddrCountry and Nationality each
 * have a CountryMaster companion ending in _Data, which stays null unless something fills it.
 */
namespace SELVOTEC.Models.Fvci
{
    public class FvciAddressDetails
    {
        public string? FlatBlockNo { get; set; }
        public string? BuildingPremisesVillageName { get; set; }
        public string? RoadStreetLaneName { get; set; }
        public string? TownCityDistrict { get; set; }
        public string? ZipCode { get; set; }
        public string? Country { get; set; }
        public string? PermAddrCountry { get; set; }
        public string? Nationality { get; set; }
        public CountryMaster? Country_Data { get; set; }
        public CountryMaster? PermAddrCountry_Data { get; set; }
        public CountryMaster? Nationality_Data { get; set; }
    }
}
