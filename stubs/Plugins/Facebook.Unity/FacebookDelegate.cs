// Stand-in for the Facebook SDK's FacebookDelegate<T>: the callback of an SDK request.
namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);
}
