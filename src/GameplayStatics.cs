/*
 * Holds a global score and its increment rate as static fields.
 */
using UnityEngine;

public class GameplayStatics {
    public static float Score;

    public static float ScoreIncrementRate = 2.0f;
}
