// Replacement of the app's backend: interstitials and promo campaigns, seeded from promo.json (setting PromoFile). A
// campaign gives a number of passes; each user's play of a campaign (reserved, started, won, lost) and the winner's promo
// code are kept on the account (Account.Trivia, Account.PromoCode), so that the state file keeps them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Server
{
    public class PromoInterstitial
    {
        public string Nid { get; set; }
        public string Logo { get; set; }
        public string FeaturedTitle { get; set; }
        public string Subtitle { get; set; }
        public string Image { get; set; }
        public string Description { get; set; }
        public string Notes { get; set; }
        public string CtaTitle { get; set; }
        public string PromoCampaignId { get; set; }
        public string PromoCampaignType { get; set; }
        public int NbBoot { get; set; }
    }

    public class CampaignMessage
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public string CtaTitle { get; set; }
    }

    public class CampaignType
    {
        public string Name { get; set; }
        [JsonPropertyName("machine_name")]
        public string MachineName { get; set; }
    }

    public class Campaign
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Logo { get; set; }
        public string Rules { get; set; }
        public string Instructions { get; set; }
        public int Passes { get; set; }
        public CampaignMessage NoMoreItem { get; set; }
        public CampaignMessage CampaignCompleted { get; set; }
        public CampaignMessage RefusedPopup { get; set; }
        public CampaignType CampaignType { get; set; }
    }

    public class Promo
    {
        public const string Reserved = "reserved", Started = "started", Won = "won", Lost = "lost";
        private readonly object gate = new object();
        public List<PromoInterstitial> Interstitials { get; set; } = new List<PromoInterstitial>();
        public List<Campaign> Campaigns { get; set; } = new List<Campaign>();

        public static Promo Load(string path)
        {
            return JsonSerializer.Deserialize<Promo>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public static string PlayOf(Account account, string campaign)
        {
            string play;
            return account.Trivia != null && account.Trivia.TryGetValue(campaign, out play) ? play : null;
        }

        // Passes not held: a reserved, started or won play holds one; a lost play gives it back.
        public int PassesLeft(Campaign campaign, IEnumerable<Account> accounts)
        {
            return campaign.Passes - accounts.Count(a => PlayOf(a, campaign.Id) is Reserved or Started or Won);
        }

        // The user may take part: they hold a reservation, or have not played and a pass is left.
        public bool Available(Campaign campaign, Account account, IEnumerable<Account> accounts)
        {
            string play = PlayOf(account, campaign.Id);
            return play == Reserved || (play == null && PassesLeft(campaign, accounts) > 0);
        }

        // Moves the user's play to the next step when the rule allows it (checked and done under one lock); false otherwise.
        public bool Move(Campaign campaign, Account account, IEnumerable<Account> accounts, string to)
        {
            lock (gate)
            {
                string play = PlayOf(account, campaign.Id);
                bool allowed = to == Reserved ? Available(campaign, account, accounts) : to == Started ? play == Reserved : play == Started;
                if (allowed)
                {
                    account.Trivia = new Dictionary<string, string>(account.Trivia ?? new Dictionary<string, string>()) { [campaign.Id] = to };
                    if (to == Won)
                    {
                        account.PromoCode = "PASS-" + Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(4));
                    }
                }
                return allowed;
            }
        }
    }
}
