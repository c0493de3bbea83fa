/*
 * Waits for PVPManager's world or bot match events, shows the rival found and enables the fight
 * button. The static NewBattle and Fight are shared with the friend page. NewBattle builds a
 * battle against a rival, and Fight spends energy, attaches the player's team and passive powers,
 * and starts the battle on PVPManager.
 */
using Lorvelin.Net;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lobby's match page: shows the rival a world match or bot match found, and fights it as attacker.
/// </summary>
public class UIControlMatchBattlePage : MonoBehaviour
{
    [SerializeField] private UIControlDuelOpponentCell _uiOpponentCell;
    [SerializeField] private Button _btnFight;
    [SerializeField] private Button _btnBack;

    /// <summary>
    /// Null until a match succeeds, and the fight button stays disabled until then.
    /// </summary>
    private PVPBattleInfo _info;
    private BotInfo _botInfo;

    void Awake()
    {
        _btnFight.onClick.AddListener(OnClickFight);
        _btnBack.onClick.AddListener(OnClickBack);
    }

    void OnEnable()
    {
        // Each time the page is shown, the previous rival is hidden and fighting is blocked until
        // a new match result arrives.
        _btnFight.interactable = false;
        _uiOpponentCell.gameObject.SetActive(false);
        // Subscribing while enabled and unsubscribing in OnDisable lets only the visible page
        // react to match results. It also keeps the manager's events from holding a disabled page.
        MonoSingleton<PVPManager>.instance.onFinishWorldMatch += OnFinishWorldMatch;
        MonoSingleton<PVPManager>.instance.onFinishBotMatch += OnFinishBotMatch;
    }

    void OnDisable()
    {
        MonoSingleton<PVPManager>.instance.onFinishWorldMatch -= OnFinishWorldMatch;
        MonoSingleton<PVPManager>.instance.onFinishBotMatch -= OnFinishBotMatch;
    }

    /// <summary>
    /// Failed matches are ignored, so the page keeps waiting with the fight button disabled.
    /// </summary>
    private void OnFinishWorldMatch(bool success, string rivalId, string nickName, int duelPoint, int level)
    {
        if (success) ShowRival(rivalId, nickName, duelPoint, level, null);
    }

    private void OnFinishBotMatch(bool success, BotInfo bot)
    {
        // Bots carry no level, so the player's own level is shown for them.
        if (success) ShowRival(bot.id, bot.nickName, bot.duelPoint, UserProfile.current.gameInfo.level, bot);
    }

    private void ShowRival(string rivalId, string nickName, int duelPoint, int level, BotInfo bot)
    {
        _info = NewBattle(PVPBattleType.NormalBattle, rivalId, nickName, duelPoint, level);
        if (bot != null)
        {
            // The bot battle id is what the lobby cells check to treat a battle as the tutorial.
            // It also blocks a rematch from the record list.
            _info.id = PVPManager.BOT_BATTLE_ID;
            _info.defenderDobbles = bot.dobbles;
            _info.defenderPowers = bot.powers;
        }
        _botInfo = bot;
        _uiOpponentCell.gameObject.SetActive(true);
        _uiOpponentCell.info = _info;
        _btnFight.interactable = true;
    }

    /// <summary>
    /// A new battle on a random game and theme, the player attacking the rival; both scores -1 (not played).
    /// </summary>
    public static PVPBattleInfo NewBattle(PVPBattleType type, string rivalId, string nickName, int duelPoint, int level)
    {
        var games = PVPDataManager.instance.gameInfos;
        var themes = PVPDataManager.instance.pvpThemes;
        var record = new PVPBattleInfo();
        // Random.Range with ints excludes the upper bound, so with 3 games the index is 0, 1 or 2.
        // An empty list makes the indexing throw.
        record.gameId = games[Random.Range(0, games.Count)].gameId;
        record.themeId = themes[Random.Range(0, themes.Count)].id;
        record.BattleType = type;
        record.defenderId = record.rivalId = rivalId;
        record.defenderName = nickName;
        record.defenderLevel = level;
        record.defenderDuelPoint = duelPoint;
        record.defenderDobbles = new List<string>();
        record.defenderPowers = new List<string>();
        // The battle that is returned is the prepared one, not the record built above, which is
        // why the type is set again on it.
        var info = PVPManager.PrepareBattleInfo(record);
        info.BattleType = type;
        return info;
    }

    /// <summary>
    /// Fights the battle with the player's chosen team and passive powers for one match's energy, as the lobby's
    /// fight button does; short of energy, the buy-energy dialog opens instead.
    /// </summary>
    public static void Fight(PVPBattleInfo info, BotInfo bot)
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        if (UserProfileManager.instance.energy < 1)
        {
            MonoSingleton<UIContextManager>.instance.Push(MonoSingleton<GameManager>.instance.uiDialogBuyEnergyVC.gameObject, AnalyticsLogger.EScreenType.DIALOG_BUY_ENERGY);
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLICK_CURRENCY);
            return;
        }
        int energy = 1;
        // The cost stays 1 unless GameConfig supplies EnergyCostPerMatch.
        GameConfig.TryGetValue("EnergyCostPerMatch", ref energy);
        MonoSingleton<EnergyManager>.instance.UseEnergy(energy);
        // The chosen team is applied and saved before its ids are read, so the battle carries the
        // current choice.
        MonoSingleton<LorvelinInBattle>.instance.SetLorvelinInBattleWithChoice();
        MonoSingleton<LorvelinInBattle>.instance.SaveEquip();
        info.attackerDobbles.AddRange(MonoSingleton<LorvelinInBattle>.instance.GetLorvelinInBattleID());
        var powers = MonoSingleton<LorvelinDataManager>.instance;
        foreach (int id in MonoSingleton<LorvelinInBattle>.instance.GetLorvelinInBattleSkillID())
        {
            LorvelinSkillProperty skill;
            // Each skill is looked up at level 1 only to check its type. Active skills are left
            // out, so attackerPowers gets only passive powers, each mapped back to its power key
            // by value. First throws if no key maps to that id.
            if (powers.lorvelinPowerUpDictionary.TryGetValue(new Skill_ID_Level { id = id, level = 1 }, out skill) && skill.skillType != LorvelinSkill.ESkillType.ACTIVE)
                info.attackerPowers.Add(powers.lorvelinPowerDictionary.First(p => p.Value == id).Key);
        }
        // Battle data is set before the session is shown. The coroutine runs on PVPManager, so it
        // keeps going after this page is disabled.
        BattleManager.Instance.battleData = PVPDataManager.instance.GetInfoByGameId(info.gameId);
        MonoSingleton<GameManager>.instance.battleSession.SetActive(true);
        MonoSingleton<PVPManager>.instance.StartCoroutine(MonoSingleton<PVPManager>.instance.StartBattle(info, bot));
    }

    private void OnClickFight()
    {
        Fight(_info, _botInfo);
    }

    private void OnClickBack()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        gameObject.SetActive(false);
        MonoSingleton<GameManager>.instance.uisceneDuel.uiControlduelMainPage.gameObject.SetActive(true);
    }
}
