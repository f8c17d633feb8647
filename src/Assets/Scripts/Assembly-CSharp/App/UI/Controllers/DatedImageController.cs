/*
 * Picks a sprite for the attached Image by date. Each entry names a day-of-year range, and the
 * first range containing the current time supplies the sprite. With no match, or an empty list,
 * the Image keeps its current sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class DatedImageController : UIController
{
    [Serializable]
    public struct DatedImageStruct
    {
        public string Description;      // Just for the dev
        // Inclusive Days (first day of the year is 1)
        public int StartDay;
        public int EndDay;
        public Sprite ImageToDisplay;
    }

    public List<DatedImageStruct> DatedImageList;

    void Start()
    {
        LoadDatedImage();
    }

    public void LoadDatedImage()
    {
        if (DatedImageList == null || DatedImageList.Count < 1) return;

        foreach (DatedImageStruct datedImage in DatedImageList)
        {
            DateTime startDate = TimeUtils.GetFirstDayOfYear(DateTime.Now);
            startDate = startDate.AddDays(datedImage.StartDay - 1);
            DateTime endDate = TimeUtils.GetFirstDayOfYear(DateTime.Now);
            // A start day after the end day means the range wraps past year end, so the end moves
            // into next year. If now is still before this year's start, both bounds shift back a
            // year, which places now in the span that began last year.
            if (datedImage.StartDay > datedImage.EndDay)
            {
                endDate = endDate.AddYears(1);
            }
            endDate = endDate.AddDays(datedImage.EndDay);
            if (datedImage.StartDay > datedImage.EndDay && DateTime.Now < startDate)
            {
                startDate = startDate.AddYears(-1);
                endDate = endDate.AddYears(-1);
            }

            if (DateTime.Now > startDate && DateTime.Now < endDate)
            {
                Image img = GetComponent<Image>();
                if (img != null)
                {
                    img.sprite = datedImage.ImageToDisplay;
                }
                break;
            }
        }
    }
}
