/*
 * xUnit tests for the WSO2 registration extensions and authentication providers. TestSetup builds
 * a JSON configuration with two users (alice with a fixed id, bob without one), one ADMIN role and
 * the WSO2IS settings. It also builds JWTs with a placeholder header and signature, and requests
 * carrying chosen headers. Each test builds its own service provider from that configuration; the
 * introspection test also starts a WSO2ISServer on a free port.
 */
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.Framework.ApiUtils.Authentication;
using GALREVAN.Framework.ApiUtils.Utils;
using GALREVAN.Identity.Business;
using GALREVAN.Identity.Business.Authentication;
using GALREVAN.Identity.Models.UserModels;
using GALREVAN.Identity.WSO2IS.Business;
using GALREVAN.Identity.WSO2IS.Business.Authentication;
using Newtonsoft.Json.Linq;
using Xunit;
using static Security.Tests.TestSetup;

namespace Security.Tests;

public static class TestSetup
{
    /// <summary>
    /// Ids are new on each run, so the tests compare against these fields and never against literal
    /// values.
    /// </summary>
    public static readonly Guid ApplicationId = Guid.NewGuid(), AliceId = Guid.NewGuid();

    /// <summary>
    /// Tests that never introspect keep the default URI; the introspection test passes the running
    /// server's URI and the password under test.
    /// </summary>
    public static IConfiguration Configuration(string authorizationUri = "http://127.0.0.1:1", string password = "secret")
    {
        // The $$ raw string makes single braces literal JSON, while {{...}} interpolates.
        var json = $$"""
            {"Users": [{"Id": "{{AliceId}}", "ApplicationId": "{{ApplicationId}}", "UserName": "alice"}, {"ApplicationId": "{{ApplicationId}}", "UserName": "bob"}],
             "Roles": [{"ApplicationId": "{{ApplicationId}}", "Code": "ADMIN", "Name": "Administrator"}],
             "WSO2ISConfiguration": {"AuthorizationUri": "{{authorizationUri}}", "Username": "admin", "Password": "{{password}}" } }
            """;
        return new ConfigurationBuilder().AddJsonStream(new MemoryStream(Encoding.UTF8.GetBytes(json))).Build();
    }

    public static string Jwt(string username, string applicationCode)
    {
        var json = $$"""{"username": "{{username}}", "http://wso2.org/claims/applicationname": "{{applicationCode}}"}""";
        // The payload is encoded as base64url (padding dropped, + and / swapped for - and _)
        // between a placeholder header and signature, giving the three dot-separated parts the JWT
        // provider checks for.
        return "header." + Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_') + ".signature";
    }

    public static HttpRequest Request(params (string Name, string Value)[] headers)
    {
        // Headers are set on a fresh DefaultHttpContext's request, so request.HttpContext can also
        // be assigned to an IHttpContextAccessor.
        var request = new DefaultHttpContext().Request;
        foreach (var (name, value) in headers)
        {
            request.Headers[name] = value;
        }
        return request;
    }
}

public class WSO2HttpRequestHelperTests
{
    [Fact]
    public async Task CurrentUserComesFromTheGatewayJwtAssertion()
    {
        // The helper is expected to read the accessor's current HttpContext, so reassigning
        // accessor.HttpContext changes what GetCurrentUser returns.
        var services = new ServiceCollection().RegisterWSO2APIMHttpRequestHelper(Configuration()).BuildServiceProvider();
        var accessor = services.GetRequiredService<IHttpContextAccessor>();
        var helper = services.GetRequiredService<IHttpRequestHelper>();
        var applicationId = Guid.NewGuid();
        accessor.HttpContext = Request(("X-JWT-Assertion", Jwt("alice", "APP")), ("X-ApplicationId", applicationId.ToString())).HttpContext;

        var user = await helper.GetCurrentUser();

        // Id comes from the stored user, the code from the JWT claim and the application id from
        // the header, which overrides alice's stored one.
        Assert.Equal((AliceId, "alice", "APP", applicationId), (user.Id, user.UserName, user.ApplicationCode, user.ApplicationId));
        // A context without the assertion header must give null.
        accessor.HttpContext = new DefaultHttpContext();
        Assert.Null(await helper.GetCurrentUser());
    }
}

public class WSO2APIMAuthenticationProviderTests : IDisposable
{
    /// <summary>
    /// APPCODE_FIXED is static, so it is cleared after each test to keep the fixed code from
    /// leaking into other tests.
    /// </summary>
    public void Dispose() => WSO2APIMAuthenticationProvider.APPCODE_FIXED = null;

    [Fact]
    public async Task FixedAppCodeReplacesTheClaimAndOtherRequestsGiveNull()
    {
        // Registering with "FIXED" is expected to set APPCODE_FIXED, which then wins over the
        // token's APP claim.
        var provider = new ServiceCollection().RegisterWSO2APIMAuthenticationProvider(Configuration(), "FIXED").BuildServiceProvider().GetRequiredService<IAuthenticationProvider>();

        var user = await provider.AuthenticateAsync(Request(("X-JWT-Assertion", Jwt("alice", "APP"))));

        // With no X-ApplicationId header, the id falls back to alice's configured ApplicationId.
        Assert.Equal(("alice", "FIXED", TestSetup.ApplicationId), (user.UserName, user.ApplicationCode, user.ApplicationId));
        // mallory is not among the configured users, so the lookup gives null; a request without
        // the header gives null before any lookup.
        Assert.Null(await provider.AuthenticateAsync(Request(("X-JWT-Assertion", Jwt("mallory", "APP")))));
        Assert.Null(await provider.AuthenticateAsync(Request()));
    }
}

public class WSO2ISAuthenticationProviderTests
{
    [Fact]
    public async Task IntrospectedTokenGivesTheUserAndWrongCredentialsThrow()
    {
        // Port 0 lets the OS pick a free port, and server.Urls reports the bound address once the
        // server has started; await using stops the server at the end of the test.
        await using var server = Stubs.WSO2ISServer.Start("http://127.0.0.1:0", "admin", "secret");
        var uri = server.Urls.Single();
        IAuthenticationProvider Provider(string password) => new ServiceCollection().RegisterWSO2ISAuthenticationProvider(Configuration(uri, password)).BuildServiceProvider().GetRequiredService<IAuthenticationProvider>();
        // The server records the issued token against the posted username, so introspecting it
        // later reports alice.
        var token = await new HttpClient().PostAsync(uri + "/oauth2/token", new StringContent("username=alice", null, "application/x-www-form-urlencoded"));
        var request = Request(("Authorization", "Bearer " + JObject.Parse(await token.Content.ReadAsStringAsync())["access_token"]));

        // For this to resolve AliceId, the introspected username must reach FindByUserNameAsync as
        // plain alice, because that lookup matches exactly.
        Assert.Equal(AliceId, (await Provider("secret").AuthenticateAsync(request)).Id);
        // An unknown token is reported inactive, so the provider returns null before any user
        // lookup.
        Assert.Null(await Provider("secret").AuthenticateAsync(Request(("Authorization", "Bearer unknown"))));
        // With a wrong password the server answers 401, which EnsureSuccessStatusCode turns into
        // HttpRequestException.
        await Assert.ThrowsAsync<HttpRequestException>(() => Provider("wrong").AuthenticateAsync(request));
    }
}

public class WSO2UserManagementServicesTests
{
    /// <summary>
    /// ValidateOnBuild fails the build on registrations that cannot be constructed, and
    /// ValidateScopes rejects scoped services taken from the root provider. xUnit creates a new
    /// instance for each test, so each test gets a fresh provider and store.
    /// </summary>
    private readonly ServiceProvider _services = new ServiceCollection().RegisterWSO2UserManagementServices(Configuration())
        .BuildServiceProvider(new ServiceProviderOptions { ValidateOnBuild = true, ValidateScopes = true });

    [Fact]
    public async Task BearerJwtGivesTheUserAndAnyOtherBearerGivesNull()
    {
        // All three providers are registered, so the JWT one is picked out by type.
        var provider = _services.GetServices<IAuthenticationProvider>().OfType<WSO2ISJwtAuthenticationProvider>().Single();

        var user = await provider.AuthenticateAsync(Request(("Authorization", "Bearer " + Jwt("alice", "APP"))));

        Assert.Equal(("alice", "APP"), (user.UserName, user.ApplicationCode));
        // An opaque bearer token lacks the three JWT parts, so the JWT provider gives null.
        Assert.Null(await provider.AuthenticateAsync(Request(("Authorization", "Bearer opaque-token"))));
    }

    [Fact]
    public void UserManagementServicesResolveAsTheWSO2Classes()
    {
        // Resolved from a scope because, with ValidateScopes on, scoped services cannot come from
        // the root provider.
        var scope = _services.CreateScope().ServiceProvider;

        Assert.IsType<WSO2ISUserService>(scope.GetRequiredService<IUserService>());
        Assert.IsType<WSO2ISRoleService>(scope.GetRequiredService<IRoleService>());
        Assert.IsType<WSO2ISRightService>(scope.GetRequiredService<IRightService>());
        Assert.IsType<WSO2ISUserTokenProvider>(scope.GetRequiredService<IUserTokenProvider>());
        // The order matters because the /authenticate endpoint tries providers in this
        // registration order.
        Assert.Equal(new[] { typeof(WSO2APIMAuthenticationProvider), typeof(WSO2ISAuthenticationProvider), typeof(WSO2ISJwtAuthenticationProvider) },
            _services.GetServices<IAuthenticationProvider>().Select(provider => provider.GetType()));
    }

    [Fact]
    public async Task UserAndRoleServicesReachTheConfiguredUsersAndRole()
    {
        var scope = _services.CreateScope().ServiceProvider;
        var users = scope.GetRequiredService<IUserService>();

        // Both configured users are expected, in configuration order.
        Assert.Equal(new[] { "alice", "bob" }, (await users.ListAllIncludeParentAppAsync(TestSetup.ApplicationId)).Select(user => user.UserName));
        // Page 2 of size 1 over alice and bob sorted by name skips (2-1)*1 = 1 user and leaves
        // bob, while Total still counts both.
        var page = await users.GetPageAsync(TestSetup.ApplicationId, new UserQueryModel { PageIndex = 2, PageSize = 1 });
        Assert.Equal(("bob", 2), (page.Items.Single().UserName, page.Total));
        // The deletion changes the shared in-memory store, so the next list sees only bob.
        Assert.Equal(AliceId, (await users.DeleteAsync(TestSetup.ApplicationId, new[] { AliceId }, null)).Single().Id);
        Assert.Equal("bob", (await users.ListAllAsync(TestSetup.ApplicationId)).Single().UserName);
        // The role is found by application id and code together.
        Assert.Equal("Administrator", (await scope.GetRequiredService<IRoleService>().FindRoleAsync(TestSetup.ApplicationId, "ADMIN")).Name);
    }
}
