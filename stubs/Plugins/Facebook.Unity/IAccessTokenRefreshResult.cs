// Stand-in for the Facebook SDK's IAccessTokenRefreshResult: the answer to a token refresh.
namespace Facebook.Unity
{
    public interface IAccessTokenRefreshResult
    {
        string Error { get; }
        string RawResult { get; }
        AccessToken AccessToken { get; }
    }
}
