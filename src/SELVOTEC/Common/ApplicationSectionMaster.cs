using System.ComponentModel;
using System.Reflection;

namespace SELVOTEC.Common
{
    /// <summary>
    /// Sections of an application; the description is the section name stored with its status.
    /// </summary>
    public enum ApplicationSectionMaster
    {
        [Description("Personal Information")]
        Personal_Information,
        [Description("Address Information")]
        Address_Information,
        [Description("Identity Information")]
        Identity_Information,
        [Description("Debit Account")]
        Debit_Account,
        [Description("Nominee Details")]
        Nominee_Details,
        [Description("Documents")]
        Documents
    }

    public static class EnumExtensions
    {
        /// <summary>
        /// The [Description] text of an enum value, or its name when it has none.
        /// </summary>
        public static string GetEnumDescription(this Enum value)
        {
            string name = value.ToString();
            FieldInfo? field = value.GetType().GetField(name);
            DescriptionAttribute? attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? name;
        }
    }
}
