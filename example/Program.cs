/*
 * Starts WSO2ISServer on the configured authorization URI before the host is built, registers the
 * WSO2 services, and maps three endpoints: the current user, authentication of a request against
 * every registered provider, and an application's user list.
 */
using GALREVAN.Framework.ApiUtils.Authentication;
using GALREVAN.Framework.ApiUtils.Utils;
using GALREVAN.Identity.Business;
using GALREVAN.Identity.WSO2IS.Business;
using Stubs;

var builder = WebApplication.CreateBuilder(args);
var wso2 = builder.Configuration.GetSection("WSO2ISConfiguration").Get<WSO2ISConfiguration>();
WSO2ISServer.Start(wso2.AuthorizationUri, wso2.Username, wso2.Password);
builder.Services.RegisterWSO2UserManagementServices(builder.Configuration);
builder.Services.RegisterWSO2APIMHttpRequestHelper(builder.Configuration);

var app = builder.Build();
app.MapGet("/me", (IHttpRequestHelper helper) => helper.GetCurrentUser());
app.MapGet("/authenticate", async (HttpRequest request, IEnumerable<IAuthenticationProvider> providers) =>
{
    // Providers are tried in registration order and the first non-null user wins; if every
    // provider gives null the response is 401.
    foreach (var provider in providers)
    {
        if (await provider.AuthenticateAsync(request) is { } user) return Results.Ok(user);
    }
    return Results.Unauthorized();
});
app.MapGet("/applications/{applicationId}/users", (Guid applicationId, IUserService users) => users.ListAllAsync(applicationId));
app.Run();
