/*
 * Lookups over achievement data loaded from an XmlDocument: all genres, all achievements, the
 * achievements of one genre or role, or one achievement by id.
 */
using System.Collections.Generic;
using System.Xml;

public interface IAchievementService : ILoaded<XmlDocument>
{
    List<Achievements.Genre> GetGenres();
    List<Achievements.Achievement> GetAchievements();
    List<Achievements.Achievement> GetAchievements(Achievements.Genre genre);
    List<Achievements.Achievement> GetAchievements(Achievements.Role role);
    Achievements.Achievement GetAchievement(int id);
}
