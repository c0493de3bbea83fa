using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

/// <summary>
/// The tutorials of Resources/TutorialConfig: each has an id, an optional trigger (a *TutorialTrigger
/// class name and a value; none means it starts on the main scene) and steps. A step runs its
/// Actions (TutorialActions methods) on entry and is left when all its Conditions (TutorialConditions
/// methods) hold, or, with none, when an action skips it (e.g. a redirected click).
/// </summary>
public static class TutorialConfig
{
    public class Call
    {
        public string method;
        public string[] parameters;
    }

    public class Step
    {
        public List<Call> actions = new List<Call>();
        public List<Call> conditions = new List<Call>();
    }

    public class Tutorial
    {
        public int id;
        public string trigger;
        public int value;
        public List<Step> steps = new List<Step>();
    }

    public static List<Tutorial> tutorials = new List<Tutorial>();

    public static void LoadXML()
    {
        var doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(Resources.Load<TextAsset>("TutorialConfig").text);
        tutorials = doc.DocumentElement.SelectNodes("Tutorial").Cast<XmlElement>().Select(t => new Tutorial
        {
            id = int.Parse(t.GetAttribute("Id")),
            trigger = t.GetAttribute("Trigger"),
            value = t.HasAttribute("Value") ? int.Parse(t.GetAttribute("Value")) : 0,
            steps = t.SelectNodes("Step").Cast<XmlElement>().Select(s => new Step
            {
                actions = Calls(s, "Action"),
                conditions = Calls(s, "Condition"),
            }).ToList(),
        }).ToList();
    }

    static List<Call> Calls(XmlElement step, string kind)
    {
        return step.SelectNodes(kind).Cast<XmlElement>().Select(c => new Call
        {
            method = c.GetAttribute("Name"),
            parameters = c.HasAttribute("Params") ? c.GetAttribute("Params").Split(',') : null,
        }).ToList();
    }
}
