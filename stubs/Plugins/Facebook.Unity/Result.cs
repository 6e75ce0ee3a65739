// Stand-in for the Facebook SDK's result objects: the answer handed to log-in and refresh callbacks.
namespace Facebook.Unity
{
    internal class Result : ILoginResult, IAccessTokenRefreshResult
    {
        public string Error { get; private set; }
        public string RawResult { get; private set; }
        public AccessToken AccessToken { get; private set; }

        public Result(AccessToken token, string error)
        {
            AccessToken = token;
            Error = error;
            if (token != null)
            {
                RawResult = "{\"user_id\":\"" + token.UserId + "\",\"access_token\":\"" + token.TokenString + "\"}";
            }
        }
    }
}
