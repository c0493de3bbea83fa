// The keys of TutorialManager.OnTrigger: a tutorial of TutorialConfig names one as its Trigger.
public class PVELevelTutorialTrigger {}
public class PVELevelCompletedTutorialTrigger {}
public class PowerCountTutorialTrigger {}
public class PowerLevelUpTutorialTrigger {}
public class LorvelinLevelUpTutorialTrigger {}
public class ChapterReachStarTutorialTrigger {}
public class ChapterBoxCoolingTutorialTrigger {}

// Tutorial ids by name: AchievementLevel is the duel tutorial, whose completion shows the duel points on the player bar.
public enum ETutorialId
{
    AchievementLevel = 16,
}
