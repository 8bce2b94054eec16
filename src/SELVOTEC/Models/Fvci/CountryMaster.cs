namespace SELVOTEC.Models.Fvci
{
    /// <summary>
    /// One row of the country master list.
    /// </summary>
    public class CountryMaster
    {
        public string? short_code { get; set; }
        public string? name { get; set; }
        public string? country_code { get; set; }
        public string? country_name { get; set; }
    }
}
