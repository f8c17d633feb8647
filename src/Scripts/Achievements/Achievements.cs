using System.Collections.Generic;

/// The achievements as AchievementService hands them out: each achievement, and the genres with their roles.
public static class Achievements
{
    public class Achievement
    {
        public int id;
        public string steam;
        public string icon;
        public string points;
        public string genre;
        public int role;
        public string roleName;
        public bool isShadowAchievement;
        public bool isEarned;
    }

    public class Genre
    {
        public string id;
        public string name;
        public string color;
        public List<Role> roles;
    }

    public class Role
    {
        public int id;
        public string name;
        public string color;
    }
}
