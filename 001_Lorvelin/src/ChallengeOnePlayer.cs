/*
 * Sends DemoMessageBattle up the hierarchy as attacker against the name in the text label, and
 * ignores an empty name.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeOnePlayer : MonoBehaviour {

    public Text text;

    void Awake()
    {
    }

    public void ChallengePlayerById()
    {
        if( string.IsNullOrEmpty(this.text.text) == true)
            return;

                                            
        // With RequireReceiver, Unity logs an error if no ancestor handles the message.
        this.SendMessageUpwards(
            "DemoMessageBattle", new BattleArgs(this.text.text, BattleArgs.BattleType.Attacker), 
            SendMessageOptions.RequireReceiver);
    }
}
