namespace SELVOTEC.Models
{
    /// <summary>
    /// A row of the users table, as SP_GetUserByEmail returns it.
    /// </summary>
    public class User
    {
        public int user_id { get; set; }
        public string email_id { get; set; }
        public string? user_nm { get; set; }
        public string? entity_nm { get; set; }
        public string? password { get; set; }
        public string? new_password { get; set; }
        public bool is_forget_password { get; set; }
    }

    /// <summary>
    /// A row of the user_registration table.
    /// </summary>
    public class UserRegistration
    {
        public int ur_id { get; set; }
        public string email_id { get; set; }
        public string? number { get; set; }
        public string? user_as { get; set; }
        public string? entity_name { get; set; }
        public string? user_name { get; set; }
        public string? country { get; set; }
        public int? ddp_id { get; set; }
        public bool is_verified { get; set; }
        public string? status { get; set; }
        public DateTime? created_at { get; set; }
    }

    public class Role
    {
        public int role_id { get; set; }
        public string role_code { get; set; }
    }

    public class Permission
    {
        public string PermissionCode { get; set; }
    }

    public class UserRolePermission
    {
    }

    public record UserPermissionsDto(string RoleCode, List<string> Permissions);

    /// <summary>
    /// The Status / Message row a procedure answers with ("SUCCESS", "ERROR", "UNAUTHORIZED").
    /// </summary>
    public class SPResult
    {
        public string Status { get; set; }
        public string? Message { get; set; }
    }
}
