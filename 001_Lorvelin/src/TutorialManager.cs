/*
 * Runs one tutorial at a time. Start resumes a saved checkpoint or begins the first uncompleted
 * tutorial without a trigger, and OnTrigger can start others. On the first Update of a step, its
 * actions are called by reflection on TutorialActions; the step then advances once every one of
 * its TutorialConditions calls returns true. SkipToStep and StopTutorial bump a version counter,
 * so an action that moves or ends the tutorial cuts off the rest of its step's actions.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the tutorials of TutorialConfig one at a time over the panel "UIManager/TutorialPanel".
/// </summary>
public class TutorialManager : MonoSingleton<TutorialManager>
{
    const string Panel = "UIManager/TutorialPanel";
    const string Group = Panel + "/TutorialCanvasGroup/";

    /// <summary>
    /// Null while no tutorial runs; _step indexes its steps.
    /// </summary>
    TutorialConfig.Tutorial _current;
    int _step;
    /// <summary>
    /// Set once the current step's actions have run; SkipToStep clears it so the next step's
    /// actions run on the next Update.
    /// </summary>
    bool _entered;
    /// <summary>
    /// Bumped by every SkipToStep and StopTutorial; Update compares it to see that an action moved
    /// or ended the tutorial.
    /// </summary>
    int _version;

    public bool IsInTutorial { get { return _current != null; } }
    public bool isFadeFinished { get; private set; }

    void Awake()
    {
        isFadeFinished = true;
    }

    void Start()
    {
        // Hides the panel first, so it stays hidden when nothing starts.
        Clear();
        // A new player gets the first untriggered tutorial; one left at a checkpoint resumes there.
        var resumed = TutorialConfig.tutorials.FirstOrDefault(t => t.id == TutorialProgressRecorder.inProgressId);
        // A checkpoint counts only if its tutorial exists and is not yet completed.
        if (resumed != null && !TutorialProgressRecorder.IsTutorialCompleted(resumed.id))
        {
            Begin(resumed, TutorialProgressRecorder.inProgressStep);
            return;
        }
        var first = TutorialConfig.tutorials.FirstOrDefault(t => string.IsNullOrEmpty(t.trigger) && !TutorialProgressRecorder.IsTutorialCompleted(t.id));
        if (first != null)
        {
            Begin(first, 0);
        }
    }

    void Update()
    {
        if (_current == null)
        {
            return;
        }
        var step = _current.steps[_step];
        if (!_entered)
        {
            _entered = true;
            int version = _version;
            foreach (var action in step.actions)
            {
                Run("TutorialActions", action);
                // For example, if the first action of a step calls SkipCurrentStep, _version goes
                // from 5 to 6 and the step's remaining actions are skipped; the new step is
                // entered on the next frame.
                if (version != _version)
                {
                    return;
                }
            }
        }
        // Conditions are checked every frame, and All stops at the first false. A step with no
        // conditions never advances here and waits for an action or other caller to skip it.
        if (step.conditions.Count > 0 && step.conditions.All(c => (bool)Run("TutorialConditions", c)))
        {
            SkipCurrentStep();
        }
    }

    static object Run(string type, TutorialConfig.Call call)
    {
        // The method is looked up by name as a public static method of the named class.
        MethodInfo mi = Type.GetType(type).GetMethod(call.method, BindingFlags.Static | BindingFlags.Public);
        // A method that takes parameters gets the whole string array as its single argument; a
        // call without Params gets an empty array.
        return mi.Invoke(null, mi.GetParameters().Length == 0 ? null : new object[] { call.parameters ?? new string[0] });
    }

    /// <summary>
    /// A trigger starts the not yet completed tutorial listening for it; a running tutorial is
    /// replaced only when interrupt is set.
    /// </summary>
    public void OnTrigger(Type trigger, int value, bool interrupt = true)
    {
        // Only the first tutorial matching the trigger class name and value is considered.
        var tutorial = TutorialConfig.tutorials.FirstOrDefault(t => t.trigger == trigger.Name && t.value == value);
        if (tutorial == null || tutorial == _current || TutorialProgressRecorder.IsTutorialCompleted(tutorial.id) || (_current != null && !interrupt))
        {
            return;
        }
        Begin(tutorial, 0);
    }

    public void OnTrigger(Type trigger, bool value, bool interrupt = true)
    {
        // true maps to Value 1 and false to 0 in the config.
        OnTrigger(trigger, value ? 1 : 0, interrupt);
    }

    void Begin(TutorialConfig.Tutorial tutorial, int step)
    {
        Debug.Log("Tutorial " + tutorial.id + " from step " + step);
        _current = tutorial;
        // The panel is shown before the first step is entered.
        Find(Panel).SetActive(true);
        SkipToStep(step);
    }

    public void SkipCurrentStep()
    {
        SkipToStep(_step + 1);
    }

    /// <summary>
    /// Past the last step the tutorial is completed.
    /// </summary>
    public void SkipToStep(int step)
    {
        _version++;
        if (_current == null)
        {
            return;
        }
        // For example, with 3 steps, SkipCurrentStep from step 2 asks for step 3, which completes
        // the tutorial.
        if (step >= _current.steps.Count)
        {
            StopTutorial(true);
            return;
        }
        _step = step;
        _entered = false;
    }

    public void SaveCurrentProgress()
    {
        // Stores the id and step that Start resumes from; a tutorial must be running.
        TutorialProgressRecorder.UpdateInProgressTutorial(_current.id, _step);
    }

    public void StopTutorial(bool completed)
    {
        _version++;
        if (_current == null)
        {
            return;
        }
        // Only a completed stop is recorded, so a tutorial stopped with false can start again
        // later.
        if (completed)
        {
            TutorialProgressRecorder.UpdateProgress(_current.id, true);
        }
        Debug.Log("Tutorial " + _current.id + " stopped at step " + _step);
        _current = null;
        Clear();
    }

    void Clear()
    {
        HideArrow();
        SetForeground(string.Empty);
        SetContent(string.Empty);
        SetContentOutline(false);
        Find(Group + "TutorialMask").SetActive(false);
        Find(Panel).SetActive(false);
    }

    public void ShowMask()
    {
        StartCoroutine(Fade(true));
    }

    public void HideMask()
    {
        StartCoroutine(Fade(false));
    }

    IEnumerator Fade(bool show)
    {
        GameObject mask = Find(Group + "TutorialMask");
        CanvasGroup group = Find(Panel + "/TutorialCanvasGroup").GetComponent<CanvasGroup>();
        isFadeFinished = false;
        // The mask stays on during both fades, so a fade-out is still visible.
        mask.SetActive(true);
        for (float t = 0; t < 0.3f; t += Time.unscaledDeltaTime)
        {
            // Alpha goes from 0 to 1 over 0.3 s for a fade-in and from 1 to 0 for a fade-out, on
            // unscaled time, so the fade runs even while the game's time scale is zero.
            group.alpha = show ? t / 0.3f : 1f - t / 0.3f;
            yield return null;
        }
        group.alpha = 1f;
        mask.SetActive(show);
        isFadeFinished = true;
    }

    /// <summary>
    /// The hole of the mask: its centre in pixels, its size, the padding around it and how dark the rest is.
    /// </summary>
    public void SetupMask(float x, float y, float size, float padding, float strength)
    {
        GameObject mask = Find(Group + "TutorialMask");
        var rt = (RectTransform)mask.transform;
        rt.anchoredPosition = new Vector2(x, y);
        // For example, a size of 100 with padding 20 gives a 120×120 hole.
        rt.sizeDelta = new Vector2(size + padding, size + padding);
        Image image = mask.GetComponent<Image>();
        // strength is the alpha of the black mask, from 0 to 1.
        image.color = new Color(0f, 0f, 0f, strength);
    }

    public void SetForeground(string sprite)
    {
        GameObject fg = Find(Group + "TutorialFG/Foreground");
        fg.SetActive(!string.IsNullOrEmpty(sprite));
        // An empty name hides the foreground and clears its sprite; otherwise the sprite is loaded
        // from Resources by that name.
        fg.GetComponent<Image>().sprite = string.IsNullOrEmpty(sprite) ? null : Resources.Load<Sprite>(sprite);
    }

    public void SetForegroundRect(Vector4 rect)
    {
        Place(Find(Group + "TutorialFG/Foreground"), rect);
    }

    public void SetContent(string content)
    {
        GameObject text = Find(Group + "TutorialFG/Content");
        text.SetActive(!string.IsNullOrEmpty(content));
        text.GetComponent<Text>().text = content;
    }

    public void SetContentRect(Vector4 rect)
    {
        Place(Find(Group + "TutorialFG/Content"), rect);
    }

    public void SetContentOutline(bool outline)
    {
        Find(Group + "TutorialFG/ContentOutline").SetActive(outline);
    }

    public void ShowArrow(Vector3 position, float direction)
    {
        GameObject arrow = Find(Group + "TutorialFG/Arrow");
        arrow.SetActive(true);
        arrow.transform.position = position;
        // direction is a rotation about z, in degrees.
        arrow.transform.localEulerAngles = new Vector3(0f, 0f, direction);
    }

    public void HideArrow()
    {
        Find(Group + "TutorialFG/Arrow").SetActive(false);
    }

    static void Place(GameObject go, Vector4 rect)
    {
        var rt = (RectTransform)go.transform;
        // The Vector4 holds the anchored position in x and y, and the size in z and w.
        rt.anchoredPosition = new Vector2(rect.x, rect.y);
        rt.sizeDelta = new Vector2(rect.z, rect.w);
    }

    static GameObject Find(string path)
    {
        return GameObjectFinder.Find(path, true);
    }
}
