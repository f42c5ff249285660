/*
 * Login response body; Step2 uses access_token as the bearer token and company_name for the
 * company lookup.
 */
namespace InstallAIShieldNet_WPF.Models
{
    internal class PostLoginDto
    {
        public string username { get; set; }
        public string access_token { get; set; }
        public string company_name { get; set; }
        public string token_type { get; set; }
    }
}
