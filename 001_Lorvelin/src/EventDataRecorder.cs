/*
 * Keeps per-account event progress in memory and mirrors it to PlayerPrefs: the last time slot per
 * event type and a reward flag per event type. Each PlayerPrefs key holds a JSON object keyed by
 * account id, whose values are objects keyed by event type. The Set methods update the in-memory
 * dictionary and then rewrite the whole JSON, so entries of other accounts survive. The Load
 * methods need a current profile and restore only the daily solo entry of that account into
 * memory, while the readers fall back to defaults when nothing was loaded or set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventDataRecorder
{
	public const string LAST_TIMESLOT_FILE = "EventTimeSlotsFile";

	public const string LAST_TIMESLOT_DS = "DailySoloTimeSlot";

	public const string EVENT_REWARD_FILE = "EventRewardsFile";

	public const string EVENT_REWARD_DS = "DailySoloRewards";

	private static Dictionary<string, bool> eventResultDic = new Dictionary<string, bool>();

	private static Dictionary<string, int> lastTimeSlotDic = new Dictionary<string, int>();

	public static bool IsGetReward(string eventtype, int timeslot)
	{
		// An event type that was never set or loaded yields true.
		bool result = true;
		if (eventResultDic.ContainsKey(eventtype))
		{
			result = eventResultDic[eventtype];
		}
		return result;
	}

	public static int GetLastTimeSlot(string eventtype)
	{
		// -1 is returned for an event type with no recorded slot.
		int result = -1;
		result = ((!lastTimeSlotDic.ContainsKey(eventtype)) ? (-1) : lastTimeSlotDic[eventtype]);
		return result;
	}

	public static void LoadLastTimeSlot()
	{
		// Without a current profile there is no account id to look under, so memory is left as it
		// was.
		if (UserProfile.current == null)
		{
			return;
		}
		string id = UserProfile.current.account.id;
		Hashtable hashtable = null;
		if (PlayerPrefs.HasKey(LAST_TIMESLOT_FILE))
		{
			string jsonString = PlayerPrefs.GetString(LAST_TIMESLOT_FILE);
			Hashtable hashtable2 = URL_JSON.JsonDecode(jsonString) as Hashtable;
			if (hashtable2.ContainsKey(id))
			{
				hashtable = (hashtable2[id] as Hashtable);
			}
		}
		if (hashtable != null && hashtable.Contains(LAST_TIMESLOT_DS))
		{
			// The stored value is read back through its string form, so a JSON number 3 becomes
			// "3" and then the short 3 before widening into the int dictionary.
			lastTimeSlotDic[LAST_TIMESLOT_DS] = Convert.ToInt16(hashtable[LAST_TIMESLOT_DS].ToString());
		}
		Debug.Log("/*/PlayerPrefs load last time slot/*/" + URL_JSON.JsonEncode(hashtable));
	}

	public static void SetLastTimeSlot(string eventtype, int slot)
	{
		lastTimeSlotDic[eventtype] = slot;
		// There is no null check here, so UserProfile.current must be set before calling.
		string id = UserProfile.current.account.id;
		Hashtable hashtable = null;
		if (PlayerPrefs.HasKey(LAST_TIMESLOT_FILE))
		{
			string jsonString = PlayerPrefs.GetString(LAST_TIMESLOT_FILE);
			hashtable = (URL_JSON.JsonDecode(jsonString) as Hashtable);
		}
		else
		{
			hashtable = new Hashtable();
		}
		// Only this account's entry for this event type is replaced; other event types under the
		// same account, and other accounts, are written back unchanged.
		if (hashtable.ContainsKey(id))
		{
			(hashtable[id] as Hashtable)[eventtype] = slot;
		}
		else
		{
			hashtable[id] = new Hashtable();
			(hashtable[id] as Hashtable)[eventtype] = slot;
		}
		string value = URL_JSON.JsonEncode(hashtable);
		PlayerPrefs.SetString(LAST_TIMESLOT_FILE, value);
		PlayerPrefs.Save();
		Debug.Log("/*/PlayerPrefs set time slot/*/" + value);
	}

	public static void LoadEventRewards()
	{
		if (UserProfile.current == null)
		{
			return;
		}
		string id = UserProfile.current.account.id;
		Hashtable hashtable = null;
		if (PlayerPrefs.HasKey(EVENT_REWARD_FILE))
		{
			string jsonString = PlayerPrefs.GetString(EVENT_REWARD_FILE);
			Hashtable hashtable2 = URL_JSON.JsonDecode(jsonString) as Hashtable;
			if (hashtable2.Contains(id))
			{
				hashtable = (hashtable2[id] as Hashtable);
			}
		}
		if (hashtable != null && hashtable.Contains(EVENT_REWARD_DS))
		{
			// The flag is parsed from its string form, so it must read as True or False, in any
			// letter case.
			eventResultDic[EVENT_REWARD_DS] = Convert.ToBoolean(hashtable[EVENT_REWARD_DS].ToString());
		}
		Debug.Log("/*/PlayerPrefs load event rewards/*/" + URL_JSON.JsonEncode(hashtable));
	}

	public static void SetEventRewards(string eventtype, bool iswin)
	{
		eventResultDic[eventtype] = iswin;
		string id = UserProfile.current.account.id;
		Hashtable hashtable = null;
		if (PlayerPrefs.HasKey(EVENT_REWARD_FILE))
		{
			string jsonString = PlayerPrefs.GetString(EVENT_REWARD_FILE);
			hashtable = (URL_JSON.JsonDecode(jsonString) as Hashtable);
		}
		else
		{
			hashtable = new Hashtable();
		}
		if (hashtable.ContainsKey(id))
		{
			(hashtable[id] as Hashtable)[eventtype] = iswin;
		}
		else
		{
			hashtable[id] = new Hashtable();
			(hashtable[id] as Hashtable)[eventtype] = iswin;
		}
		string value = URL_JSON.JsonEncode(hashtable);
		PlayerPrefs.SetString(EVENT_REWARD_FILE, value);
		Debug.Log("/*/PlayerPrefs set event rewards/*/" + value);
		PlayerPrefs.Save();
	}
}
