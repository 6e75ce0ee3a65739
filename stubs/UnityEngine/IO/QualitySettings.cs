// Stand-in for UnityEngine.QualitySettings: four named levels and the current one; nothing is rendered.
namespace UnityEngine
{
    public static class QualitySettings
    {
        static int level;

        public static string[] names
        {
            get { return new[] { "Fastest", "Fast", "Simple", "Good" }; }
        }

        public static int vSyncCount { get; set; }

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index)
        {
            level = index;
        }
    }
}
