/*
 * Turns an achievements XML document into sorted in-memory lists and answers lookups over them.
 * Load deserializes through AchievementXML.Load, copies each record with null text replaced by
 * empty strings, sorts the achievements, then builds genres and their sorted roles. Load must run
 * before the getters, since only GetAchievement checks for an unloaded list. The getters hand out
 * the service's own lists, so changes made by callers show up in later calls.
 */
using System;
using System.Xml;
using System.Collections.Generic;

public class AchievementService : IAchievementService, ILoaded<XmlDocument>
{

    List<Achievements.Achievement> m_achievements;
    List<Achievements.Genre> m_genres;

    public void Load(XmlDocument xmlData)
    {

        AchievementXML.Achievements achievements = AchievementXML.Load(xmlData);

        // The list is rebuilt on each Load, replacing any earlier data.
        m_achievements = new List<Achievements.Achievement>(achievements.achievements.Length);

        foreach (var achievement in achievements.achievements)
        {
            Achievements.Achievement ach = new Achievements.Achievement();
            // Convert.ToInt32 turns a null id into 0 and throws FormatException on non-numeric
            // text, which aborts the whole load.
            ach.id = Convert.ToInt32(achievement.id);
            ach.steam = achievement.steam == null ? "" : achievement.steam;
            ach.icon = achievement.icon == null ? "" : achievement.icon;
            ach.points = achievement.points == null ? "" : achievement.points;
            ach.genre = achievement.genre == null ? "" : achievement.genre;
            ach.role = achievement.role;
            ach.roleName = achievement.roleName == null ? "" : achievement.roleName;
            ach.isShadowAchievement = achievement.shadowAchievement;
            m_achievements.Add(ach);
        }

        // Sorting runs before genres are built, and the FindAll and FindLast lookups follow this
        // order.
        SortAchievements();

        m_genres = new List<Achievements.Genre>(achievements.genres.Length);

        foreach (var genre in achievements.genres)
        {
            //Create root Genre object
            var g = new Achievements.Genre();

            g.id = genre.id;
            g.name = genre.name;
            g.color = genre.color;
            // Roles start as an empty list when the XML genre has none, so callers can iterate
            // g.roles without a null check.
            g.roles = new List<Achievements.Role>(genre.roles != null ? genre.roles.Length : 0);

            m_genres.Add(g);

            //If this genre has no roles, it is all for the genre we have now.
            if (genre.roles != null)
            {
                //We have some roles, create appropriate Role object for each one
                foreach (var role in genre.roles)
                {
                    var r = new Achievements.Role();
                    r.id = role.id;
                    r.name = role.name;
                    // A role whose color is null or empty inherits its genre's color.
                    if (string.IsNullOrEmpty(role.color))
                    {
                        r.color = g.color;
                    }
                    else
                    {
                        r.color = role.color;
                    }
                    g.roles.Add(r);
                }

                SortRoles(g);
            }
        }
    }

    private void SortRoles(Achievements.Genre g)
    {
        g.roles.Sort(
          (Achievements.Role a, Achievements.Role b) =>
            {
                // Names compare ignoring case, and id breaks ties: "beta" with id 3 and "Beta"
                // with id 5 compare equal, so 3 - 5 = -2 puts id 3 first.
                int cs = String.Compare(a.name, b.name, true);
                if (cs != 0)
                    return cs;
                return a.id - b.id;
            }
        );
    }

    public List<Achievements.Genre> GetGenres()
    {
        return m_genres;
    }

    public List<Achievements.Achievement> GetAchievements()
    {
        return m_achievements;
    }

    public List<Achievements.Achievement> GetAchievements(Achievements.Genre genre)
    {
        // Matches the achievement's genre text against the genre's id, not its name; results keep
        // the sorted order.
        return m_achievements.FindAll(delegate (Achievements.Achievement a)
        {
            return a.genre == genre.id;
        });
    }

    public List<Achievements.Achievement> GetAchievements(Achievements.Role role)
    {
        return m_achievements.FindAll(delegate (Achievements.Achievement a)
        {
            return a.role == role.id;
        });
    }

    /// <summary>
    /// Returns null before Load; with duplicate ids, FindLast picks the one the sort placed last.
    /// </summary>
    public Achievements.Achievement GetAchievement(int id)
    {
        if (m_achievements != null)
        {
            return m_achievements.FindLast(delegate (Achievements.Achievement a)
            {
                return a.id == id;
            });
        }
        return null;
    }

    private void SortAchievements()
    {
        m_achievements.Sort(
            (Achievements.Achievement a, Achievements.Achievement b) =>
            {
                // Orders by genre, then roleName, both ignoring case, then by ascending id; e.g.
                // genre "a" comes before "B", and equal genre and role put id 2 before id 7.
                int cs = String.Compare(a.genre, b.genre, true);
                if (cs != 0)
                    return cs;

                cs = String.Compare(a.roleName, b.roleName, true);
                if (cs != 0)
                    return cs;

                return a.id - b.id;
            }
            );
    }

}
