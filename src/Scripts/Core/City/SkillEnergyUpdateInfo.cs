/*
 * Reports a skill energy change: amount, add or subtract, and world position.
 */
using UnityEngine;

public class SkillEnergyUpdateInfo
{
    public SkillType skType;
    public int energy;
    public bool isAdd;
    public Vector3 worldPos;
}
