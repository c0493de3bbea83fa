/*
 * Shows one reward in a login-reward column. The icon and amount are set when LoginReward is
 * assigned, a glow toggles on demand, and Update fades the tick's alpha toward the checked state
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Lorvelin.Net;

public class UILoginRewardItem : MonoBehaviour {

    [SerializeField]
    private Sprite spriteCoin;
    [SerializeField]
    private Sprite spriteGem;
    [SerializeField]
    private Sprite spriteBronzeBox;
    [SerializeField]
    private Sprite spriteSilverBox;
    [SerializeField]
    private Sprite spriteGoldBox;

    [SerializeField]
    private Image rewardCheck;

    [SerializeField]
    private Image rewardIcon;

    [SerializeField]
    private Text rewardAmount;

    [SerializeField]
    private GameObject rewardGlow;

    private bool isChecked;

    float checkAlpha;

    private LoginRewardDataManager.LoginReward loginReward;

    public LoginRewardDataManager.LoginReward LoginReward
    {
        get
        {
            return loginReward;
        }
        set
        {
            loginReward = value;
            UpdateUI();
        }
    }

    /// <summary>
    /// Reward ids SC and HC show the coin and gem sprites, and the three store box ids map to the
    /// three box sprites. Any other id clears the icon.
    /// </summary>
    private void UpdateUI()
    {
        switch (loginReward.ItemId)
        {
            case "SC":
                rewardIcon.sprite = spriteCoin;
                break;
            case "HC":
                rewardIcon.sprite = spriteGem;
                break;
            case "Bx_Store_Silver":
                rewardIcon.sprite = spriteBronzeBox;
                break;
            case "Bx_Store_Gold":
                rewardIcon.sprite = spriteSilverBox;
                break;
            case "Bx_Store_Platinum":
                rewardIcon.sprite = spriteGoldBox;
                break;
            default:
                rewardIcon.sprite = null;
                break;
        }

        rewardAmount.text = loginReward.ItemAmount.ToString();
    }

    public void SetCheckState(bool value, bool instantly)
    {
        this.isChecked = value;

        // With instantly false only the target changes, and Update does the fade.
        if (instantly)
            rewardCheck.color = new Color(1, 1, 1, value ? 1 : 0);
    }

    public void SetGlowState(bool value)
    {
        this.rewardGlow.SetActive(value);
    }

    void Update()
    {
        // Alpha moves at 1 per second toward 1 when checked or toward 0 when not, so a full fade
        // takes one second; at 60 fps that is about 0.017 per frame.
        checkAlpha = Mathf.MoveTowards(checkAlpha, isChecked ? 1 : 0, 1f * Time.deltaTime);
        rewardCheck.color = new Color(1, 1, 1, checkAlpha);
    }
}
