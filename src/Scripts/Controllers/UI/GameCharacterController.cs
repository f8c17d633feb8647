/*
 * After the base Awake runs, sets Sorting to a fixed table of 15 values that rise and then fall.
 */
using UnityEngine;

public class GameCharacterController : LWFActorController {
     protected override void Awake() {
        base.Awake();

        Sorting = new int[] { 160, 260, 360, 460, 540, 640, 740, 840, 840, 740, 640, 540, 460, 360, 260 };
    }
}
