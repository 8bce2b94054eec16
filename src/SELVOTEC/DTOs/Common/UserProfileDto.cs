namespace SELVOTEC.DTOs.Common
{
    /// <summary>
    /// The signed-in user as SP_GetUserProfileById returns it.
    /// </summary>
    public class UserProfileDto
    {
        public int user_id { get; set; }
        public string email_id { get; set; }
        public string? user_nm { get; set; }
        public string? entity_nm { get; set; }
        public int role_id { get; set; }
        public string? role_code { get; set; }
        public int? dp_id { get; set; }
    }
}
