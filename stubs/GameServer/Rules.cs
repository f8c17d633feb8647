// Stand-in for the game server's rules: the modes, role lists, random role lists, role factions and
// timings, read from the same GameRules.xml the client ships (copied beside the program).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace GameServer
{
    public static class Rules
    {
        private static readonly Lazy<XmlDocument> Doc = new Lazy<XmlDocument>(() =>
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(AppContext.BaseDirectory, "GameRules.xml"));
            return doc;
        });

        private static XmlNode Mode(int mode)
        {
            return Doc.Value.SelectSingleNode(string.Format("/GameRules/Modes/Mode[@id='{0}']", mode));
        }

        public static bool IsCustom(int mode)
        {
            return Mode(mode)["LobbyType"].InnerText == "Custom";
        }

        public static int MaximumPlayers(int mode)
        {
            return int.Parse(Mode(mode)["MaximumPlayers"].InnerText);
        }

        /// The trials a day of the mode allows.
        public static int TrialCount(int mode)
        {
            return int.Parse(Mode(mode)["TrialCount"].InnerText);
        }

        /// The mode's fixed role list (empty for a custom mode).
        public static List<int> RoleList(int mode)
        {
            XmlElement list = Mode(mode)["RoleList"];
            if (list == null) return new List<int>();
            return Doc.Value.SelectNodes(string.Format("/GameRules/RoleLists/RoleList[@id='{0}']/Role", list.GetAttribute("id")))
                .Cast<XmlElement>().Select(r => int.Parse(r.GetAttribute("id"))).ToList();
        }

        /// Seconds of a timing of the mode's profile.
        public static int Timing(int mode, string id)
        {
            string profile = ((XmlElement)Mode(mode)["TimingProfile"]).GetAttribute("id");
            XmlElement timing = (XmlElement)Doc.Value.SelectSingleNode(string.Format("/GameRules/TimingProfiles/TimingProfile[@id='{0}']/Timing[@id='{1}']", profile, id));
            return int.Parse(timing.GetAttribute("value"));
        }

        /// The roles a random role stands for, or null for a role that is not random.
        public static List<int> RandomList(int roleId)
        {
            XmlNodeList roles = Doc.Value.SelectNodes(string.Format("/GameRules/RandomLists/RandomList[@id='{0}']/Role", roleId));
            return roles.Count == 0 ? null : roles.Cast<XmlNode>().Select(r => int.Parse(r.InnerText)).ToList();
        }

        public static int Faction(int roleId)
        {
            XmlNode faction = Doc.Value.SelectSingleNode(string.Format("/GameRules/Roles/Role[@id='{0}']/Faction", roleId));
            return faction == null ? 0 : int.Parse(faction.InnerText);
        }
    }
}
