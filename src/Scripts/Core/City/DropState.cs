/*
 * Holds a distance, a drop chance and an on/off flag together.
 */
using UnityEngine;

public class DropState
{
    public int distance;
    public float dropChance;
    public bool state;
}
