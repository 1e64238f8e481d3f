/*
 * Newtonsoft.Json models for WSO2 payloads: JWT claims, access-token, user-info and
 * token-introspection responses. WSO2Claims.FromJwt decodes a gateway JWT's payload into claims,
 * and WSO2HttpRequestHelper reads the username and application code from them. WSO2TokenResponse
 * reduces the raw introspection username to a bare name.
 */
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace GALREVAN.Identity.WSO2IS.Business
{
    public class WSO2Claims
    {
        [JsonProperty(PropertyName = "username")]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "http://wso2.org/claims/applicationname")]
        public string ApplicationCode { get; set; }

        [JsonProperty(PropertyName = "http://wso2.org/claims/enduser")]
        public string DefaultUserName { get; set; }

        /// <summary>
        /// A string with fewer than two dot-separated segments makes the index access throw.
        /// Malformed base64 makes FromBase64String throw a FormatException.
        /// </summary>
        public static WSO2Claims FromJwt(string jwtToken)
        {
            // Takes the payload segment and maps the base64url characters '-' and '_' back to the
            // standard '+' and '/'.
            var jwtPayload = jwtToken.Split(".")[1].Replace('-', '+').Replace('_', '/');
            // Pads to a multiple of four. For example, length 10 gives 10 % 4 = 2 and (4 - 2) % 4
            // = 2, so two '=' are added. Length 12 gives (4 - 0) % 4 = 0, so nothing is added.
            jwtPayload = jwtPayload.PadRight(jwtPayload.Length + (4 - jwtPayload.Length % 4) % 4, '=');
            var jwtBytes = Convert.FromBase64String(jwtPayload);
            var jwtPayloadStr = Encoding.UTF8.GetString(jwtBytes);
            // Claims with no matching JsonProperty are ignored, and missing claims leave the
            // property null.
            return JsonConvert.DeserializeObject<WSO2Claims>(jwtPayloadStr);
        }
    }

    public class WSO2AccessTokenResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("scope")]
        public string Scope { get; set; }

        [JsonProperty("id_token")]
        public string IdToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        /// <summary>
        /// Lifetime of the access token in seconds.
        /// </summary>
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
    }

    public class WSO2UserInfoResponse
    {
        [JsonProperty("sub")]
        public string Sub { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("family_name")]
        public string FamilyName { get; set; }

        [JsonProperty("given_name")]
        public string GivenName { get; set; }
    }

    public class WSO2TokenResponse
    {
        [JsonProperty("active")]
        public bool Active { get; set; }

        [JsonProperty("client_id")]
        public string ClientId { get; set; }

        /// <summary>
        /// Private, but still filled on deserialization because the JsonProperty attribute marks
        /// it.
        /// </summary>
        [JsonProperty("username")]
        private string RawUsername { get; set; }

        public string Username => RawUsername.Replace("@carbon.super", "").Split('/').Last();

        [JsonProperty("nbf")]
        public int Nbf { get; set; }

        [JsonProperty("scope")]
        public string Scope { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        /// <summary>
        /// Exp, Nbf and Iat hold Unix-time seconds, as token introspection reports them.
        /// </summary>
        [JsonProperty("exp")]
        public int Exp { get; set; }

        [JsonProperty("iat")]
        public int Iat { get; set; }

        [JsonProperty("aud")]
        public string Aud { get; set; }

        [JsonProperty("sub")]
        public string Sub { get; set; }

        [JsonProperty("iss")]
        public string Iss { get; set; }

        [JsonProperty("jti")]
        public string Jti { get; set; }
    }
}
