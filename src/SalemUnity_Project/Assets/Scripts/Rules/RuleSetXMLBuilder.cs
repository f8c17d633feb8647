using System;
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class RuleSetXMLBuilder
{
    /*
    *This class is designed to rebuild rulesets from they VoteSystemTemplates
    *It will be used to create the ruleset at initial game set up.
    *It is designed to only read from the config at game start
    *It assumes the VoteSystemTemplate have been validated
    */
    private const string MATCH_ANY = "any"; // == OR
    private const string MATCH_ALL = "all";// == AND
    private const string MATCH_SOME = "some";// == XOR
    private const string MATCH_NONE = "none";// == NOT
    private const string NODE_NAME = "Name";
    private const string ATTRIB_MATCH = "match";
    private const string ATTRIB_COUNT = "count";
    private const string ATTRIB_ID = "id";
    private const string ATTRIB_NAME = "name";
    //Attributes
    //"count" if Some is selected

	private Dictionary<string, Rules.MatchType> matchTypes;

	/// <summary>
	/// Keys are lowercase because node names are lowercased before lookup.
	/// </summary>
	public RuleSetXMLBuilder()
	{
        Dictionary<string, Rules.MatchType> mt = new Dictionary<string, Rules.MatchType>();
        mt.Add(MATCH_ALL, Rules.MatchType.All);
        mt.Add(MATCH_ANY, Rules.MatchType.Any);
        mt.Add(MATCH_SOME, Rules.MatchType.Some);
        mt.Add(MATCH_NONE, Rules.MatchType.None);
        matchTypes = mt;
	}

    /*
    *This function has the RuleSet Builder take an xml usually passed from the VoteSystemTemplate
    *and convert it into a RuleSet
    */
    public Rules.RuleSet FromXML(XmlNode xml)
    {
        Rules.RuleSet ruleSet = new Rules.RuleSet();
        ruleSet.Type = GetMatchType(xml);
        if (xml[NODE_NAME] != null)
        {
            ruleSet.Name = xml[NODE_NAME].InnerText;
        }

        if (xml.HasAttribute(ATTRIB_ID))
        {
            ruleSet.Id = xml.Attributes[ATTRIB_ID].Value;
        }

        foreach (XmlNode i in xml["Rules"].ChildNodes)
        {
            // The comparison ignores case, so "Any" and "ANY" both match.
            string name = i.Name.ToLower();
            if (name == MATCH_ANY || name == MATCH_ALL ||
                name == MATCH_SOME || name == MATCH_NONE)
            {
                //Found a ruleset use recursion
                ruleSet.Rules.Add(GetRule(i));
            }
        }
        return ruleSet;
    }

    /// <summary>
    /// Match elements become nested rules, found by recursion. Any other element becomes a
    /// condition keyed by its lowercased name with its attributes, and non-element nodes are
    /// skipped.
    /// </summary>
    private Rules.Rule GetRule(XmlNode node)
    {
        Rules.Rule rule = new Rules.Rule();

        if (node.HasAttribute(ATTRIB_NAME))
        {
            rule.Name = node.Attributes[ATTRIB_NAME].Value;
        }

        rule.Type = GetMatchType(node);
        rule.Count = GetMatchCount(node);

        foreach (XmlNode i in node.ChildNodes)
        {
            if (i.NodeType == XmlNodeType.Element)
            {
                string name = i.Name.ToLower();
                if (name == MATCH_ANY || name == MATCH_ALL || name == MATCH_SOME || name == MATCH_NONE)
                {
                    rule.Rules.Add(GetRule(i));
                }
                else
                {
                    Dictionary<string, string> attr = new Dictionary<string, string>();

                    foreach (XmlAttribute j in i.Attributes)
                    {
                        // Well-formed XML has no duplicate attribute names, so Add cannot throw
                        // here.
                        attr.Add(j.Name, j.Value);
                    }

                    rule.Conditions.Add(new KeyValuePair<string, Dictionary<string, string>>(name, attr));
                }
            }
        }

        return rule;
    }

    private bool IsRuleNode(XmlNode node)
    {
        return matchTypes.ContainsKey(node.Name.ToLower());
    }

    private Rules.MatchType GetMatchType(XmlNode node)
    {
        // Unknown element names fall back to All.
        Rules.MatchType mt = Rules.MatchType.All;
        string temp = "";

        temp = node.Name.ToLower();

        if (matchTypes.ContainsKey(temp))
        {
            mt = matchTypes[temp];
        }

        return mt;
    }

    private int GetMatchCount(XmlNode node)
    {
        int count = 0;

        if (node.HasAttribute(ATTRIB_COUNT))
        {
            // A missing or unparsable count gives 0, since TryParse sets count to 0 on failure.
            int.TryParse(node.Attributes[ATTRIB_COUNT].Value, out count);
        }

        return count;
    }
}
