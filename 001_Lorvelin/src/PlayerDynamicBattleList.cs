/*
 * Draws an IMGUI debug panel for battles, shown only while Debugger.ShowDebug is set and the
 * current user profile's account is authenticated. Each OnGUI pass lays out a three-way tab strip,
 * a header row of column titles, a scrolling box and a Back button that sets isQuickMode to true.
 * Awake applies the target frame rate and can keep the object alive across scene loads.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerDynamicBattleList : MonoBehaviour
{
    private bool isQuickMode = true;

    private const float QUICK_WIDTH = 220f;
    private const float ADVANCED_WIDTH = 620f;
    private const float BUSY_WIDTH = 220f;

    public UnityEngine.MonoBehaviour[] enableWhenGUI;
    public UnityEngine.MonoBehaviour[] disableWhenGUI;
    public GUISkin guiSkin;
    public int guiDepth;
    private string playerName;
    private int selectedGrid = 0;

    private bool isRedirected = false;

    public bool dontDestroyOnLoad = false;

    public int targetFrameRate = 60;

    void Awake()
    {
        // targetFrameRate is read once here, and changing the field afterwards has no effect.
        Application.targetFrameRate = this.targetFrameRate;

        if (this.dontDestroyOnLoad)
        {
            DontDestroyOnLoad(this);
        }
    }

    void OnGUI()        
    {
        if (!Debugger.ShowDebug)
        {
            return;
        }

        if (!UserProfile.current.account.authenticated)
        {
            return;
        }

        this.AdvancedGUI();
    }

    Vector2 scrollPosition = Vector2.zero;

    public bool lockCursor = true;
    public bool hideCursor = true;

    private void AdvancedGUI()
    {
        GUILayout.BeginHorizontal();

        // SelectionGrid returns the tab chosen in this pass; storing it in selectedGrid keeps the
        // choice across OnGUI calls, which rebuild the layout each time.
        this.selectedGrid = GUILayout.SelectionGrid(this.selectedGrid, new string[] { "WinOrLose", "Attack", "Defend" }, 3, GUILayout.Height(22));

        GUILayout.EndHorizontal();

        GUILayout.BeginVertical();
        GUILayout.Space(5);
        GUILayout.EndVertical();

        // Each Begin needs its matching End in the same pass, or IMGUI layout raises errors.
        GUILayout.BeginHorizontal("Box");
        GUILayout.Space(5);
        GUILayout.Label("Attacker", GUILayout.Width(80));
        GUILayout.Label("Defender", GUILayout.Width(80));
        GUILayout.Label("DeadLine", GUILayout.Width(80));
        GUILayout.Label("Win", GUILayout.Width(140));
        GUILayout.Label("Lose", GUILayout.Width(80));
        GUILayout.Label("---", GUILayout.Width(80));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal(GUILayout.Height(260));
        // Storing the returned offset keeps the scroll position across OnGUI passes.
        this.scrollPosition = GUILayout.BeginScrollView(this.scrollPosition, "Box");
        GUILayout.EndScrollView();
        GUILayout.EndHorizontal();


        GUILayout.BeginVertical();
        GUILayout.Space(5);
        GUILayout.EndVertical();

        GUILayout.BeginHorizontal();
        GUILayout.Space(2);
        if (GUILayout.Button("Back", GUILayout.Width(80), GUILayout.Height(25)))
        {
            this.isQuickMode = true;
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.BeginVertical();
        GUILayout.Space(2);
        GUILayout.EndVertical();
    }
}
