/*
 * The authorization section of the YAML configuration, including where the private key file lives.
 */
namespace Xtractor.DataModels
{
    internal class AuthorizationAttributes
    {
        public string AccessToken { get; set; }
        public string OrganizationId { get; set; }
        public string PrivateKeyLocation { get; set; }
    }
}
