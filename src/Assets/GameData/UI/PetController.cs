/*
 * Sets the pets' seat sorting orders, peaking at 845 for seats 7 and 8.
 */
using UnityEngine;

public class PetController : LWFActorController
{
    protected override void Awake()
    {
        base.Awake();
        Sorting = new int[] { 155, 255, 355, 455, 545, 645, 745, 845, 845, 745, 645, 545, 455, 355, 255 };
    }
}
