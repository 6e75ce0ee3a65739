/*
 * The plainest achievement: it has no logic of its own, the app's code sets its Progress.
 */
namespace Social {
    public class ProgressAchievement : AchievementBase {
    }
}
