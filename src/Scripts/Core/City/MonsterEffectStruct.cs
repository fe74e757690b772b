/*
 * Describes one monster effect's Spine animation and display settings; OnEffComplete passes a
 * finished track to the callback and does nothing when none is set.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class MonsterEffectStruct
{
    public string aniName = "";
    public bool visible = false;
    public Vector3 offset = Vector3.zero;
    public MonsterEffectType effType;
    public SkeletonAnimation spine;
    public Spine.AnimationState.TrackEntryDelegate callback; 

    public void OnEffComplete(TrackEntry trackEntry)
    {
        if (callback != null)
            callback(trackEntry);
    }
}
