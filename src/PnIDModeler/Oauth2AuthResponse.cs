/*
 * Plain data holder for an OAuth2 token response: token type, lifetime and access token.
 */
namespace PnIDModeler
{
    public class Oauth2AuthResponse
    {
        public string token_type { get; set; } // Bearer
        public int expires_in { get; set; }  // expiration time
        public string access_token { get; set; }
    }
}
