// Replacement of the app's backend: issued bearer and refresh tokens, kept in memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public class Token
    {
        public string Value;
        public string Owner;      // the user's email, or the client id for an app token
        public bool IsUser;
        public string Scope;
        public DateTime Expires;
    }

    public class Tokens
    {
        private readonly ConcurrentDictionary<string, Token> access = new ConcurrentDictionary<string, Token>();
        private readonly ConcurrentDictionary<string, string> refresh = new ConcurrentDictionary<string, string>();

        public Tokens(int lifetimeSeconds)
        {
            Lifetime = lifetimeSeconds;
        }

        public int Lifetime { get; private set; }

        public Token Issue(string owner, bool isUser, string scope)
        {
            Token token = new Token { Value = NewValue(), Owner = owner, IsUser = isUser, Scope = scope, Expires = DateTime.UtcNow.AddSeconds(Lifetime) };
            access[token.Value] = token;
            return token;
        }

        public string IssueRefreshToken(string owner)
        {
            string value = NewValue();
            refresh[value] = owner;
            return value;
        }

        // The owner of a known, unused refresh token (which is spent), or null.
        public string SpendRefreshToken(string value)
        {
            string owner;
            return value != null && refresh.TryRemove(value, out owner) ? owner : null;
        }

        // The live token of "authorization: Bearer <token>", or null: the caller then returns ServerApp.InvalidToken().
        public Token Authenticate(HttpRequest request)
        {
            string header = request.Headers.Authorization.ToString();
            if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            Token token;
            if (!access.TryGetValue(header.Substring(7).Trim(), out token))
            {
                return null;
            }
            if (token.Expires <= DateTime.UtcNow)
            {
                access.TryRemove(token.Value, out token);
                return null;
            }
            return token;
        }

        public List<Token> Access
        {
            get { return new List<Token>(access.Values); }
        }

        public Dictionary<string, string> Refresh
        {
            get { return new Dictionary<string, string>(refresh); }
        }

        public void Restore(List<Token> accessTokens, Dictionary<string, string> refreshTokens)
        {
            foreach (Token token in accessTokens)
            {
                access[token.Value] = token;
            }
            foreach (KeyValuePair<string, string> pair in refreshTokens)
            {
                refresh[pair.Key] = pair.Value;
            }
        }

        private static string NewValue()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();
        }
    }
}
