/*
 * Keeps the tutorial completion flags and the one in-progress checkpoint in static state.
 * LoadFromUserData parses the shared string format into that state, and LoadProgress writes it
 * back out. Every mutator, including each load, ends in Save, so PlayerPrefs always holds the
 * string LoadProgress would return. SyncProgress sends the same string to the server.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Lorvelin.Net;

/// <summary>
/// Which tutorials are done and the checkpoint (tutorial id, step) of the one in progress, as one
/// string "id:0|1,id:0|1;id:step": kept in PlayerPrefs and sent with syncData's TutorialProgress.
/// </summary>
public static class TutorialProgressRecorder
{
    const string PrefsKey = "TutorialProgress";
    /// <summary>
    /// Maps tutorial id to a done flag. A missing id and an id stored as false both read as not
    /// completed in IsTutorialCompleted.
    /// </summary>
    static Dictionary<int, bool> _completed = new Dictionary<int, bool>();
    /// <summary>
    /// A value of 0 for both inProgressId and inProgressStep means no tutorial is in progress. Load
    /// and completion both reset to this state.
    /// </summary>
    public static int inProgressId { get; private set; }
    public static int inProgressStep { get; private set; }

    /// <summary>
    /// Called first at start: the local copy, until the server's (LoadFromUserData) replaces it.
    /// </summary>
    public static void LoadNotificationSetup()
    {
        // An unset key yields an empty string, which resets everything to empty. The load also
        // rewrites the stored copy through Save.
        LoadFromUserData(PlayerPrefs.GetString(PrefsKey));
    }

    public static void LoadFromUserData(string progress)
    {
        // All state is cleared before parsing, so fields missing from the input never keep values
        // from an earlier load.
        _completed.Clear();
        inProgressId = inProgressStep = 0;
        if (string.IsNullOrEmpty(progress))
        {
            return;
        }
        string[] parts = progress.Split(';');
        // Completed entries without ':' are dropped. For example, "3:1,5:0;7:2" gives {3:true,
        // 5:false} with tutorial 7 at step 2. A non-numeric id or step makes int.Parse throw.
        foreach (var entry in parts[0].Split(',').Where(e => e.Contains(':')))
        {
            string[] kv = entry.Split(':');
            // Any value other than "1" counts as not completed, and a later duplicate id
            // overwrites an earlier one.
            _completed[int.Parse(kv[0])] = kv[1] == "1";
        }
        if (parts.Length > 1 && parts[1].Contains(':'))
        {
            string[] kv = parts[1].Split(':');
            inProgressId = int.Parse(kv[0]);
            inProgressStep = int.Parse(kv[1]);
        }
        // Stores the normalised form, so a server string replaces the local copy right away.
        Save();
    }

    public static string LoadProgress()
    {
        // The checkpoint is always written, even when empty. With no entries the result is ";0:0",
        // which parses back to the same empty state.
        return string.Join(",", _completed.Select(kv => kv.Key + ":" + (kv.Value ? 1 : 0)).ToArray())
            + ";" + inProgressId + ":" + inProgressStep;
    }

    public static bool IsTutorialCompleted(int tutorialId)
    {
        bool done;
        return _completed.TryGetValue(tutorialId, out done) && done;
    }

    public static void UpdateProgress(int tutorialId, bool completed)
    {
        _completed[tutorialId] = completed;
        // Finishing the tutorial that holds the checkpoint clears the checkpoint. Finishing any
        // other tutorial leaves it in place.
        if (completed && inProgressId == tutorialId)
        {
            inProgressId = inProgressStep = 0;
        }
        Save();
    }

    public static void UpdateInProgressTutorial(int tutorialId, int step)
    {
        inProgressId = tutorialId;
        inProgressStep = step;
        Save();
    }

    public static void SyncProgress()
    {
        var param = new SyncDataParameter();
        param.tutorialProgress = LoadProgress();
        // Only success is handled here, by logging the string that was sent; no error callback is
        // given.
        MonoSingleton<NetworkManager>.instance.SendMessage<ISyncDataAPI, SyncDataParameter, SyncDataResult>(param,
            r => Debug.Log("sync tutorial progress success: " + param.tutorialProgress), null, false);
    }

    static void Save()
    {
        PlayerPrefs.SetString(PrefsKey, LoadProgress());
        PlayerPrefs.Save();
    }
}
