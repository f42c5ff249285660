/*
 * Company record deserialized from the get-company response; Step2 reads only company_name from it
 * and requires it to be non-blank.
 */
namespace InstallAIShieldNet_WPF.Models
{
    internal class CompanyDto
    {

        public string id { get; set; }
        public string company_name { get; set; }
        public string expiry_date { get; set; }
        public string license_used { get; set; }
        public string total_license_purchase { get; set; }
        public string detail { get; set; }
    }

}
