// Replacement of the app's backend: process entry point.
namespace Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            ServerApp.Build(args).Run();
        }
    }
}
