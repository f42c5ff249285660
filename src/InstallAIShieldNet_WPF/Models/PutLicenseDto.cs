/*
 * Response shape with status, message and detail fields, each a string.
 */
namespace InstallAIShieldNet_WPF.Models
{
    internal class PutLicenseDto
    {
        public string status { get; set; }
        public string message { get; set; }
        public string detail { get; set; }

    }
}
