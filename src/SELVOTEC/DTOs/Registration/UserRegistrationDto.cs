/*
 * Request bodies for self-registration, OTP sending and checking, and DDP choice, plus a stored
 * OTP row. Model validation rejects a registration that lacks email_id, password or number, or
 * whose email_id is malformed. The remaining registration fields are optional.
 */
using System.ComponentModel.DataAnnotations;

namespace SELVOTEC.DTOs.Registration
{
    public class UserRegistrationDto
    {
        [Required, EmailAddress]
        public string email_id { get; set; }

        [Required]
        public string password { get; set; }

        [Required]
        public string number { get; set; }

        /// <summary>
        /// UserAsType is a non-nullable enum, so an omitted user_as binds as the enum's zero value.
        /// </summary>
        public UserAsType user_as { get; set; }
        public string? entity_name { get; set; }
        public string? specify_reg { get; set; }
        public string? lei_reg_no { get; set; }
        public string? lei_details { get; set; }
        public string? user_name_fpi_app { get; set; }
        public string? gc_name { get; set; }
        public string? gc_reg_no { get; set; }
        public string? gc_name_of_user { get; set; }
        public string? address_1 { get; set; }
        public string? address_2 { get; set; }
        public string? address_3 { get; set; }
        public string? city { get; set; }
        public string? state { get; set; }
        public string? pincode { get; set; }
        public string? country { get; set; }
        public string? country_code { get; set; }
        public string? area_code { get; set; }
        public string? specify_other { get; set; }
        /// <summary>
        /// Nullable, so a missing date of birth binds as null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? dob { get; set; }
    }

    public class SendOtpDto
    {
        public string email_id { get; set; }
    }

    public class VerifyOtpRequest
    {
        public string email_id { get; set; }
        public string otp { get; set; }
    }

    public class UpdateDdpDto
    {
        /// <summary>
        /// A plain int, so an omitted DdpId binds as 0.
        /// </summary>
        public int DdpId { get; set; }
    }

    /// <summary>
    /// A row of the OTP table; otp_dt is when the OTP was made.
    /// </summary>
    public class OtpRecord
    {
        /// <summary>
        /// Held as text, so leading zeros in an OTP survive.
        /// </summary>
        public string otp { get; set; }
        /// <summary>
        /// Nullable, so code that checks an OTP's age must handle a row that has no time.
        /// </summary>
        public DateTime? otp_dt { get; set; }
    }
}
