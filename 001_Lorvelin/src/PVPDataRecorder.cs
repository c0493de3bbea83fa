/*
 * Keeps per-account flags that mark battles as read. They live in recordBattleDic for the current
 * account and in PlayerPrefs under one key, as JSON mapping each account ID to a table of battle
 * key and bool. LoadBattleRecord rebuilds the in-memory map from storage. The save and clear
 * methods rewrite the stored JSON for UserProfile.current's account, so they need a current
 * profile.
 */
using UnityEngine;
using System.Collections.Generic;

using Hashtable = System.Collections.Hashtable;
using System.Linq; 
using System;

public class PVPDataRecorder 
{
	public const string FILE_BATTLE_RECORD = "BattleRecord";

	/// <summary>
	/// Holds only the current account's flags after LoadBattleRecord; a key absent here counts as
	/// unread.
	/// </summary>
	static public Dictionary<string,bool> recordBattleDic = new Dictionary<string,bool>();
    /// <summary>
    /// Updates memory first, then reads, changes and writes back the whole stored JSON, so other
    /// accounts' entries are kept.
    /// </summary>
    static public void SaveBattleRecord(string key, bool record)
    {
        recordBattleDic[key] = record;

        string curAccountId = UserProfile.current.account.id;

        Hashtable table = null;
        if (PlayerPrefs.HasKey(FILE_BATTLE_RECORD))
        {
            string jsonStr = PlayerPrefs.GetString(FILE_BATTLE_RECORD);
            table = URL_JSON.JsonDecode(jsonStr) as Hashtable;
        }
        else
        {
            table = new Hashtable();
        }

        if (table.ContainsKey(curAccountId))
        {
            (table[curAccountId] as Hashtable)[key] = record;
        }
        else
        {
            table[curAccountId] = new Hashtable();
            (table[curAccountId] as Hashtable)[key] = record;
        }

        string json = URL_JSON.JsonEncode(table);
        PlayerPrefs.SetString(FILE_BATTLE_RECORD, json);
        PlayerPrefs.Save();
    }

	static public void LoadBattleRecord()
	{
	    // Returns before Clear when no profile is set, so the map keeps whatever it held.
	    if (UserProfile.current == null)
	        return;

	    string curAccountId = UserProfile.current.account.id;

		recordBattleDic.Clear();

		Hashtable table = null;
		if(PlayerPrefs.HasKey (FILE_BATTLE_RECORD))
		{
			string jsonStr = PlayerPrefs.GetString(FILE_BATTLE_RECORD);
	        Hashtable root = URL_JSON.JsonDecode(jsonStr) as Hashtable;
            if (root.ContainsKey(curAccountId))
            {
                table = root[curAccountId] as Hashtable;
            }
		}

		if(table != null)
		{
			foreach(System.Collections.DictionaryEntry de in table)
			{
				recordBattleDic[de.Key.ToString()] = false;
				if(table.ContainsKey(de.Key.ToString()))
				{
					recordBattleDic[de.Key.ToString()] = Convert.ToBoolean(table[de.Key.ToString()]);
				}
    		}
		}

		Debug.Log(string.Format("<color=orange>/*/PlayerPrefs load battle record /*/{0}</color>",URL_JSON.JsonEncode(table)));
	}

	/// <summary>
	/// Clears the whole in-memory map, not only key, and does not reload it. Until LoadBattleRecord
	/// runs, HasReadedBattle is false for every key and HasReadedAllBattle is true.
	/// </summary>
	static public void ClearKey(string key)
	{
		recordBattleDic.Clear();

	    string curAccountId = UserProfile.current.account.id;

		if (PlayerPrefs.HasKey(FILE_BATTLE_RECORD))
		{
			string jsonStr = PlayerPrefs.GetString(FILE_BATTLE_RECORD);
	        Hashtable root = URL_JSON.JsonDecode(jsonStr) as Hashtable;
            if (root.ContainsKey(curAccountId))
            {
                if ((root[curAccountId] as Hashtable).ContainsKey(key))
                {
                    (root[curAccountId] as Hashtable).Remove(key);
                }

                string json = URL_JSON.JsonEncode(root);
                PlayerPrefs.SetString(FILE_BATTLE_RECORD, json);
                PlayerPrefs.Save();
            }
		}
	}

	static public void ClearKeysBut(List<string> keys)
	{
	    string curAccountId = UserProfile.current.account.id;

		if (PlayerPrefs.HasKey(FILE_BATTLE_RECORD))
		{
			string jsonStr = PlayerPrefs.GetString(FILE_BATTLE_RECORD);
	        Hashtable root = URL_JSON.JsonDecode(jsonStr) as Hashtable;
            if (root.ContainsKey(curAccountId))
            {
                Hashtable table = (root[curAccountId] as Hashtable);

                // The query is lazy and the account table is cleared next, so it runs over a copy;
                // without new Hashtable(table) it would find nothing to keep.
                IEnumerable<System.Collections.DictionaryEntry> deList = (from s in new Hashtable(table).Cast<System.Collections.DictionaryEntry>() where keys.Contains(s.Key.ToString()) select s);

                (root[curAccountId] as Hashtable).Clear();

                foreach(System.Collections.DictionaryEntry de in deList)
                {
                    (root[curAccountId] as Hashtable)[de.Key] = de.Value;
                }
            }

            string json = URL_JSON.JsonEncode(root);
			PlayerPrefs.SetString(FILE_BATTLE_RECORD, json);
			PlayerPrefs.Save();
			
			// Reloads so the in-memory map matches the kept keys.
			LoadBattleRecord();
		}
	}
	
	static public bool HasReadedBattle(string key)
	{
		return recordBattleDic.ContainsKey(key) && recordBattleDic[key];
	}
	
	/// <summary>
	/// An empty map counts as all read.
	/// </summary>
	static public bool HasReadedAllBattle()
	{
		bool allRead = true;
		foreach(KeyValuePair<string,bool> kvp in recordBattleDic)
		{
			if(!kvp.Value)
			{
				allRead = false;
				break;
			}
		}
		return allRead;
	}
}
