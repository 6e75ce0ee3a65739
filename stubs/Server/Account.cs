// Replacement of the app's backend: one user account (regular, or signed up through the social SDK).
namespace Server
{
    public class Account
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public bool Activated { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool Newsletter { get; set; }
        public string Locale { get; set; }
        // The social user's identity (the social token names it); null for a regular account.
        public string SocialId { get; set; }
        // Set on the profile: country and state codes, the picture (a base64 PNG) and the name of its address.
        public string Country { get; set; }
        public string State { get; set; }
        public string Picture { get; set; }
        public string PictureId { get; set; }
        // Promotions (Promo.cs): the play of each campaign by id, and the promo code a won trivia gave.
        public System.Collections.Generic.Dictionary<string, string> Trivia { get; set; }
        public string PromoCode { get; set; }

        // The owner name its tokens carry.
        public string Key
        {
            get { return Email ?? "social:" + SocialId; }
        }
    }
}
