// Replacement of the app's backend: builds the web application and maps the paths the app calls.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Server
{
    public static class ServerApp
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls(DefaultUrl);
            }
            string dataFile = builder.Configuration["DataFile"] ?? Path.Combine(AppContext.BaseDirectory, "data.json");
            Store store = Store.Load(dataFile);
            Tokens tokens = new Tokens(builder.Configuration.GetValue<int>("TokenLifetimeSeconds", 3600));
            builder.Services.AddSingleton(store);
            builder.Services.AddSingleton(tokens);
            builder.Services.AddSingleton(Catalogue.Load(builder.Configuration["CatalogueFile"] ?? Path.Combine(AppContext.BaseDirectory, "catalogue.json")));
            builder.Services.AddSingleton(Promo.Load(builder.Configuration["PromoFile"] ?? Path.Combine(AppContext.BaseDirectory, "promo.json")));

            WebApplication app = builder.Build();
            if (!string.IsNullOrEmpty(builder.Configuration["StateFile"]))
            {
                StateFile.Use(app, builder.Configuration["StateFile"], store, tokens, app.Services.GetRequiredService<Catalogue>());
            }
            ProfileApi.Map(app);
            OAuthApi.Map(app);
            StatusApi.Map(app);
            AccountApi.Map(app);
            CatalogueApi.Map(app);
            PromoApi.Map(app);
            return app;
        }

        // Every failure answers {"error":{"name":..., "message":...}}.
        public static IResult Error(int status, string name, string message)
        {
            return Results.Json(new { error = new { name = name, message = message } }, statusCode: status);
        }

        public static IResult InvalidToken()
        {
            return Error(401, "invalid_token", "The token is missing, unknown or expired.");
        }
    }

    public static class StatusApi
    {
        public static void Map(IEndpointRouteBuilder app)
        {
            app.MapGet("/api/serverstatus", (IConfiguration config) => Results.Json(new
            {
                maintenanceMode = config.GetValue<int>("MaintenanceMode", 0),
                maintenanceMessage = config["MaintenanceMessage"] ?? ""
            }));
        }
    }
}
