// Replacement of the app's backend: the promotion paths (interstitials, a promo campaign, pass availability,
// pre-reservation, trivia start and result); every path asks for a user token.
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging;

namespace Server
{
    public static class PromoApi
    {
        public static void Map(IEndpointRouteBuilder app)
        {
            app.MapGet("/api/interstitials", Interstitials);
            app.MapGet("/api/promo_campaign/{id}", Campaign);
            app.MapGet("/api/promo_campaign/{id}/pass_reservation_availability", Availability);
            app.MapPost("/api/promo_campaign/{id}/pre_reservation", (HttpRequest r, string id, Promo p, Store s, Tokens t, ILogger<Promo> l) => Move(r, id, Promo.Reserved, p, s, t, l));
            app.MapPost("/api/promo_campaign/{id}/trivia_start", (HttpRequest r, string id, Promo p, Store s, Tokens t, ILogger<Promo> l) => Move(r, id, Promo.Started, p, s, t, l));
            app.MapPost("/api/promo_campaign/{id}/trivia_result/{result}", (HttpRequest r, string id, string result, Promo p, Store s, Tokens t, ILogger<Promo> l) =>
                bool.TryParse(result, out bool won) ? Move(r, id, won ? Promo.Won : Promo.Lost, p, s, t, l) : ServerApp.Error(400, "invalid_parameter", "The result is True or False."));
        }

        private static Account User(HttpRequest request, Store store, Tokens tokens)
        {
            return store.FindByToken(tokens.Authenticate(request));
        }

        // A picture path of the seed as an address on this server.
        private static string Url(HttpRequest request, string path)
        {
            return string.IsNullOrEmpty(path) ? null : request.Scheme + "://" + request.Host + path;
        }

        private static object Message(HttpRequest request, CampaignMessage m)
        {
            return m == null ? null : new { title = m.Title, description = m.Description, image = Url(request, m.Image), ctaTitle = m.CtaTitle };
        }

        private static IResult Interstitials(HttpRequest request, Promo promo, Store store, Tokens tokens)
        {
            if (User(request, store, tokens) == null)
            {
                return ServerApp.InvalidToken();
            }
            return Results.Json(new
            {
                vInterstitial = promo.Interstitials.Select(i => new
                {
                    nid = i.Nid, logo = Url(request, i.Logo), featuredTitle = i.FeaturedTitle, subtitle = i.Subtitle, image = Url(request, i.Image),
                    description = i.Description, notes = i.Notes, ctaTitle = i.CtaTitle, promoCampaignId = i.PromoCampaignId,
                    promoCampaignType = i.PromoCampaignType, nbBoot = i.NbBoot
                })
            });
        }

        private static IResult Campaign(HttpRequest request, string id, Promo promo, Store store, Tokens tokens)
        {
            if (User(request, store, tokens) == null)
            {
                return ServerApp.InvalidToken();
            }
            Campaign c = promo.Campaigns.Find(x => x.Id == id);
            if (c == null)
            {
                return ServerApp.Error(404, "campaign_not_found", "No promo campaign has this id.");
            }
            return Results.Json(new
            {
                promoCampaign = new
                {
                    title = c.Title, logo = Url(request, c.Logo), rules = c.Rules, instructions = c.Instructions, noMoreItem = Message(request, c.NoMoreItem),
                    campaignCompleted = Message(request, c.CampaignCompleted), refusedPopup = Message(request, c.RefusedPopup), campaignType = c.CampaignType
                }
            });
        }

        private static IResult Availability(HttpRequest request, string id, Promo promo, Store store, Tokens tokens)
        {
            Account account = User(request, store, tokens);
            if (account == null)
            {
                return ServerApp.InvalidToken();
            }
            Campaign c = promo.Campaigns.Find(x => x.Id == id);
            return c == null ? ServerApp.Error(404, "campaign_not_found", "No promo campaign has this id.")
                : Results.Json(new { value = promo.Available(c, account, store.Accounts.ToList()) });
        }

        // Pre-reservation takes a pass, the start needs it, the result ends the play: a win gives the promo code, a loss the pass back.
        private static IResult Move(HttpRequest request, string id, string to, Promo promo, Store store, Tokens tokens, ILogger<Promo> logger)
        {
            Account account = User(request, store, tokens);
            if (account == null)
            {
                return ServerApp.InvalidToken();
            }
            Campaign c = promo.Campaigns.Find(x => x.Id == id);
            if (c == null)
            {
                return ServerApp.Error(404, "campaign_not_found", "No promo campaign has this id.");
            }
            if (!promo.Move(c, account, store.Accounts.ToList(), to))
            {
                string refused = to == Promo.Reserved ? "no_pass_available" : to == Promo.Started ? "no_reservation" : "trivia_not_started";
                return ServerApp.Error(409, refused, "Refused: " + refused + ".");
            }
            logger.LogInformation("campaign {Id}: {User} {Play}", id, account.Key, to);
            return Results.Json(new { value = to, promocode = to == Promo.Won ? account.PromoCode : null });
        }
    }
}
