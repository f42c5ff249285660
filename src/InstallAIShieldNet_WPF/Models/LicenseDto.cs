/*
 * Serialized as indented JSON into license.json in the install folder.
 */
namespace InstallAIShieldNet_WPF.Models
{
    internal class LicenseDto
    {
        public string username { get; set; }
        public string accessToken { get; set; }
        public string companyName { get; set; }
    }
}
