// Stand-in for UnityEngine.QualitySettings: seven quality levels (highest active at start); the chosen level is kept in memory.
namespace UnityEngine
{
    public class QualitySettings
    {
        private static readonly string[] levelNames = { "Very Low", "Low", "Medium", "Medium High", "High", "Very High", "Ultra" };
        private static int level = levelNames.Length - 1;

        public static string[] names => (string[])levelNames.Clone();

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            level = Mathf.Clamp(index, 0, levelNames.Length - 1);
        }

        internal static void HostReset()
        {
            level = levelNames.Length - 1;
        }
    }
}
