using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    // Engine behaviour the game's code rests on, checked through the game's own classes.
    public class EngineTests
    {
        [Fact]
        public void PrefabByClassNameGetsItsReferencesAndAClickedButtonReachesTheClone()
        {
            TestEngine.Reset();
            var dialog = ((GameObject)Object.Instantiate(Resources.Load("UIDialogLogin"))).GetComponent<UIDialogLogin>();
            string user = null, pass = null;
            dialog.onClickLogin = (d, u, p, _) => { user = u; pass = p; };
            Assert.True(Headless.Type("UIDialogLogin(Clone)/_iptUsername", "ada"));
            Assert.True(Headless.Click("UIDialogLogin(Clone)/_btnLogin"));
            Assert.Equal(("ada", ""), (user, pass));
        }

        [Fact]
        public void ASingletonMadeOnDemandSurvivesASceneLoadWhileSceneObjectsAreDestroyed()
        {
            TestEngine.Reset();
            Headless.RegisterScene("Empty", () => new GameObject("SceneThing"));
            Headless.LoadScene("Empty");
            var scene = GameObject.Find("SceneThing");
            var single = MonoSingleton<GlobleStateController>.instance;
            Assert.Equal("(singleton) GlobleStateController", single.name);
            Headless.LoadScene("Empty");
            Assert.True(scene == null);
            Assert.NotNull(GameObject.Find("SceneThing"));
            Assert.Same(single, MonoSingleton<GlobleStateController>.instance);
            Assert.True(single != null);
        }

        [Fact]
        public void TheStartsScenesHoldWhatTheManagersLookUpByNameAndTag()
        {
            TestEngine.Boot("LoginScene");
            Assert.Contains("Canvas\n  UISceneLogin\n", Headless.Show());
            Headless.LoadScene("MainScenes");
            Assert.Null(Headless.FindByPath("Canvas"));
            Assert.NotNull(GameObject.FindGameObjectWithTag("Localization"));
            Assert.NotNull(GameObject.Find("EventSystem"));
            foreach (var path in new[] { "UIManager/DialogContainer", "BattleSession", "UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowL" })
                Assert.NotNull(Headless.FindByPath(path));
        }
    }
}
