/*
 * Settings bound from the WSO2ISConfiguration section and registered as a single shared instance
 * by the service-collection extensions.
 */
namespace GALREVAN.Identity.WSO2IS.Business
{
    public class WSO2ISConfiguration
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string AuthorizationUri { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
