// The keys of TutorialManager.OnTrigger: a tutorial of TutorialConfig names one as its Trigger.
public class PVELevelTutorialTrigger {}
public class PVELevelCompletedTutorialTrigger {}
public class PowerCountTutorialTrigger {}
public class PowerLevelUpTutorialTrigger {}
public class LorvelinLevelUpTutorialTrigger {}
public class ChapterReachStarTutorialTrigger {}
public class ChapterBoxCoolingTutorialTrigger {}

// Tutorial ids the code names.
public enum ETutorialId
{
    AchievementLevel = 16,
}
