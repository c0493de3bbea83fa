/*
 * Holds a static debug flag that other scripts read through ShowDebug and that a red DBG toggle
 * button at the top-right of the screen flips each GUI pass. It also offers a log helper and
 * lazily built GUI styles scaled to screen density.
 */
using System.Collections.Generic;
using UnityEngine;

public class Debugger : MonoSingleton<Debugger>
{
    private static bool showDebug = false;
    public static bool ShowDebug
    {
        get
        {
            return showDebug;
        }
    }
    /// <summary>
    /// Null or empty messages are dropped before reaching Debug.Log.
    /// </summary>
    public static void Log(string message)
    {
        if (string.IsNullOrEmpty(message))
        {
            return;
        }
        Debug.Log(message);
    }

    public static class Style
    {
        public static float scale = 1f;
        public static float fontscale = 1f;

        static GUIStyle _styleLargeButton;
        static GUIStyle _styleLogLabel;
        public static GUIStyle _styleSmallButton;

        /// <summary>
        /// Width and Height both return their argument unchanged.
        /// </summary>
        public static int Width(int width)
        {
            return width;
        }
        public static int Height(int height)
        {
            return height;
        }
        /// <summary>
        /// Base size 16 scaled by density: at 320 dpi scale is 2, giving 32.
        /// </summary>
        static int fontSize
        {
            get
            {
                return Mathf.RoundToInt(16 * scale);
            }
        }
        /// <summary>
        /// Styles are built from GUI.skin on first read and cached, so that first read must happen
        /// inside OnGUI.
        /// </summary>
        public static GUIStyle sytleLargeButton
        {
            get
            {
                if (_styleLargeButton != null)
                {
                    return _styleLargeButton;
                }
                _styleLargeButton = new GUIStyle(GUI.skin.button);
                return _styleLargeButton;
            }
        }
        public static GUIStyle styleLogLabel
        {
            get
            {
                if (_styleLogLabel != null)
                {
                    return _styleLogLabel;
                }
                _styleLogLabel = new GUIStyle(GUI.skin.box);
                _styleLogLabel.alignment = TextAnchor.MiddleLeft;
                _styleLogLabel.padding = new RectOffset(2, 2, 2, 2);
                _styleLogLabel.margin = new RectOffset(1, 1, 1, 1);
                _styleLogLabel.fontSize = fontSize;
                _styleLogLabel.wordWrap = true;

                return _styleLogLabel;
            }
        }
        public static GUIStyle sytleSmallButton
        {
            get
            {
                if (_styleSmallButton != null)
                {
                    return _styleSmallButton;
                }
                _styleSmallButton = new GUIStyle(GUI.skin.button);
                return _styleSmallButton;
            }
        }
    }
    Vector2 _posScroll;
    Rect _rectLogArea;

    List<string> _messages = new List<string> { };
    int _maxLines = 20;
    public int _scrollbarWidth
    {
        get;
        private set;
    }
    void Awake()
    {
        // A density of 160 dpi counts as scale 1; the result is also shared with the styles.
        float scale = (Screen.dpi / 160);
        Style.scale = scale;
        _posScroll.Set(0, 0);
        _rectLogArea.Set(0, 0, Screen.width, Screen.height);
        // At scale 1 the scrollbar is 80 pixels wide.
        _scrollbarWidth = Mathf.RoundToInt(scale * 80);
        Debug.Log(Screen.dpi);
    }
    void Add(string message)
    {
        _messages.Add(message);
    }

    void OnGUI()
    {
        Color originalColor = GUI.color;
        GUI.color = Color.red;

        // GUI.Toggle returns the new state each pass, so assigning it keeps the flag in step with
        // the button.
        showDebug = GUI.Toggle(new Rect(Screen.width - 100, 0, 100, 100), showDebug, "DBG", "button");

        GUI.color = originalColor;
    }
}
