// Stand-in for the Facebook SDK's ILoginResult: the answer to a log-in request.
namespace Facebook.Unity
{
    public interface ILoginResult
    {
        string Error { get; }
        string RawResult { get; }
        AccessToken AccessToken { get; }
    }
}
