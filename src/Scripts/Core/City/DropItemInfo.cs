/*
 * Pairs an item id with a world-space position; it has no behavior.
 */
using PelbeRio.Uiy;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class DropItemInfo
{
    public int id;
    public Vector3 worldPos;
}
