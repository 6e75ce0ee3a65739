// Stand-in for UnityEngine.Caching: downloads are never cached here, so the cache is always clean.
namespace UnityEngine
{
    public static class Caching
    {
        public static bool CleanCache()
        {
            return true;
        }
    }
}
