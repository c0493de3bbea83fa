/*
 * Plain data rows for reward boxes, power cards and lorvelin cards, made only of public fields.
 * The string fields start as empty strings, so they are never null before a row is filled. The
 * array fields start null until something assigns them.
 */
using System.Security.Cryptography;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RewardBoxTemplateInfo
{
    public string id = string.Empty;
    public string displayName = string.Empty;
    public int chapterId;
    public bool isPurchase;
    public string lorvelinCategory = string.Empty;
    public string powerCategory = string.Empty;
    public string goldCategory = string.Empty;
    public string icon = string.Empty;
    public int boxValue;
    public float lorvelinDropRate;
    public float powerDropRate;
    public int dropItemNum;
    public int[] firstDropPromise;
    public int[] basePromise;
    public float duplicateChance;
    public bool isDropSymbol;
    public int symbolNum;
}

public class PowerCardTemplateInfo
{
    public string id = string.Empty;
    public string powerId = string.Empty;
    public int rarity;
    public int[] birthPlaces;
    public int[] chapterIds;
}

/// <summary>
/// Lorvelin card data row with the same fields as a power card.
/// </summary>
public class LorvelinCardTemplateInfo
{
    public string id = string.Empty;
    public string lorvelinId = string.Empty;
    public int rarity;
    public int[] birthPlaces;
    public int[] chapterIds;
}
