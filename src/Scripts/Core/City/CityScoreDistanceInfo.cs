/*
 * Pairs an integer score with the world position it belongs to.
 */
using UnityEngine;

public class CityScoreDistanceInfo
{
    public int score;
    public Vector3 worldPos;
}
