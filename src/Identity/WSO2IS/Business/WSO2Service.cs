/*
 * Resolves request users from the user repository and introspects access tokens against the
 * configured identity server. GetUserInfo opens its own DI scope on each call, so the repository
 * is resolved and disposed within that call whatever this service's own lifetime. IntrospectToken
 * posts the token to the server's introspection endpoint with the configured username and password
 * as Basic credentials, over one HttpClient shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using GALREVAN.Framework.Business;
using GALREVAN.Identity.Business;

namespace GALREVAN.Identity.WSO2IS.Business
{
    public class WSO2Service : IWSO2Service
    {
        private static readonly HttpClient _httpClient = new HttpClient();
        private readonly WSO2ISConfiguration _wso2ISConfiguration;
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public WSO2Service(WSO2ISConfiguration wso2ISConfiguration, IServiceScopeFactory serviceScopeFactory)
        {
            _wso2ISConfiguration = wso2ISConfiguration;
            _serviceScopeFactory = serviceScopeFactory;
        }

        public async Task<RequestUser> GetUserInfo(string username, string applicationCode, string applicationId)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            var user = await scope.ServiceProvider.GetRequiredService<IUserRepository>().FindByUserNameAsync(username);
            if (user == null)
            {
                return null;
            }

            // ApplicationId comes from the X-ApplicationId header when it parses as a Guid; a
            // missing, empty or malformed header, or several values joined by commas, falls back
            // to the user's stored ApplicationId. ApplicationCode is passed through unchanged.
            return new RequestUser
            {
                Id = user.Id,
                UserName = user.UserName,
                ApplicationCode = applicationCode,
                ApplicationId = Guid.TryParse(applicationId, out var headerApplicationId) ? headerApplicationId : user.ApplicationId
            };
        }

        public async Task<WSO2TokenResponse> IntrospectToken(string token)
        {
            var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{_wso2ISConfiguration.Username}:{_wso2ISConfiguration.Password}"));
            var request = new HttpRequestMessage(HttpMethod.Post, $"{_wso2ISConfiguration.AuthorizationUri}/oauth2/introspect")
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string> { ["token"] = token })
            };
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", credentials);
            var response = await _httpClient.SendAsync(request);
            // Any non-2xx status, such as 401 for wrong credentials, throws HttpRequestException
            // here, and the exception propagates out of the calling provider.
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<WSO2TokenResponse>(await response.Content.ReadAsStringAsync());
        }
    }
}
