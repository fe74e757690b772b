/*
 * Holds the shared state of a pooled effect: id, type, playing flag and root object. Subclasses
 * override Play and Reset, and OnAnimationOver hides a playing effect and resets it through
 * GameEffectFactory.Recover.
 */
using UnityEngine;

public class GameEffectBase
{
    public int _id;
    public bool _isPlaying;
    public GameEffectType _type;
    public GameObject _obj;

    public GameEffectBase(int id, GameEffectType type)
    {
        _id = id;
        _type = type;
        _isPlaying = false;
    }

    public virtual void OnAnimationOver()
    {
        if (!_isPlaying)
            return;

        _obj.SetActive(false);
        GameEffectFactory.I.Recover(this);
        _isPlaying = false;
    }

    public virtual void Reset()
    {
    }

    public virtual void Play()
    {
    }
}
