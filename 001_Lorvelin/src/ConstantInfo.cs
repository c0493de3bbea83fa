/*
 * Holds fixed titles and builds the message bodies for attack, defence and result notices.
 */
using System;

class ConstantInfo{
    public const string AttackTitle = "I Attacked someone else";
    public const string DefenderTitle = "Someone attacked me";
    public const string ResultTitile = "The battle result";

    public static string GetAttackerContent(string defender)
    {
        return string.Format("I attacked {0}", defender);
    }

    public static string GetDefenderContent(string attacker)
    {
        return string.Format("{0} attacked you",attacker);
    }

    public static string GetResultContent(string winner, string loser)
    {
        return string.Format("{0} win {1}",winner,loser);
    }

    public static string GetAttackerFromDefenderTitledContent(string content)
    {
        // Takes the text before the first space, so "P1 attacked you" yields "P1"; a name that
        // contains a space comes back cut, and null content throws.
        return content.Split(' ')[0];
    }
}
