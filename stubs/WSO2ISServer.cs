// Stand-in for the WSO2 Identity Server: issues access tokens at /oauth2/token and introspects them at /oauth2/introspect.
using System.Collections.Concurrent;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;

namespace Stubs
{
    public static class WSO2ISServer
    {
        public static WebApplication Start(string url, string username, string password)
        {
            var tokens = new ConcurrentDictionary<string, string>();
            var credentials = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{username}:{password}"));
            var app = WebApplication.Create();
            app.Urls.Add(url);
            // Unlike WSO2 Identity Server, this stub issues a token for any username without
            // checking a password, and its tokens never expire.
            app.MapPost("/oauth2/token", (HttpRequest request) =>
            {
                var token = Guid.NewGuid().ToString("N");
                tokens[token] = request.Form["username"];
                return Results.Json(new { access_token = token, token_type = "Bearer", expires_in = 3600 });
            });
            app.MapPost("/oauth2/introspect", (HttpRequest request) => request.Headers.Authorization != credentials ? Results.Unauthorized()
                : tokens.TryGetValue(request.Form["token"], out var user) ? Results.Json(new { active = true, username = $"PRIMARY/{user}@carbon.super" })
                : Results.Json(new { active = false }));
            app.Start();
            return app;
        }
    }
}
