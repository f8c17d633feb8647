/*
 * Chooses background music by date: after stopping the current track, it plays the MusicName of
 * the first entry whose day-of-year range contains now, or DefaultMusic when none matches or the
 * list is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DatedMusicController : UIController
{
    [Serializable]
    public struct DatedMusicStruct
    {
        public string Description;      // Just for the dev
		public int StartDay;            // Inclusive Days (first day of the year is 1)
        public int EndDay;              // Inclusive Days (first day of the year is 1)
        public string MusicName;
    }

    public string DefaultMusic;
    public List<DatedMusicStruct> DatedMusicList;
    
    void Start()
    {
        PlayDatedMusic();
    }

    public void PlayDatedMusic()
    {
        StopMusic();

        string currentDatedMusicName = DefaultMusic;

        if (DatedMusicList == null || DatedMusicList.Count < 1)
        {
            PlayMusic(currentDatedMusicName);
            return;
        }

        foreach (DatedMusicStruct datedMusic in DatedMusicList)
        {
            DateTime startDate = TimeUtils.GetFirstDayOfYear(DateTime.Now);
            // Start is StartDay - 1 days after the year's first date and end is EndDay days after
            // it, so StartDay 1 and EndDay 31 span from that date to 31 days later; both
            // comparisons below are strict.
            startDate = startDate.AddDays(datedMusic.StartDay - 1);
            DateTime endDate = TimeUtils.GetFirstDayOfYear(DateTime.Now);
            // Wrapping ranges are handled as in DatedImageController.
            if (datedMusic.StartDay > datedMusic.EndDay)
            {
                endDate = endDate.AddYears(1);
            }
            endDate = endDate.AddDays(datedMusic.EndDay);
            if (datedMusic.StartDay > datedMusic.EndDay && DateTime.Now < startDate)
            {
                startDate = startDate.AddYears(-1);
                endDate = endDate.AddYears(-1);
            }
            
            if (DateTime.Now > startDate && DateTime.Now < endDate)
            {
                currentDatedMusicName = datedMusic.MusicName;
                break;
            }
        }
		PlayMusic(currentDatedMusicName);
    }
}
