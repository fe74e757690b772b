/*
 * Keeps a singleton pool of visual effects, grouped by type under one "effect" root object.
 * PrepareAllEffectCache fills each type's queue once with hidden instances. PlayEffect reuses them
 * round-robin: dequeue, position, mirror, play, then enqueue at the back. Instances therefore
 * never leave the queue, and the oldest one is replayed when the queue wraps. Process, called with
 * the map each frame, steers flying coins to the monster's middle and advances the speed effect.
 * The speed effect is not pooled; it is created on first use under the main camera.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using PelbeRio;


public class GameEffectFactory : BSingleton<GameEffectFactory>
{
    public GameObject _cacheRoot;
    public Dictionary<GameEffectType, Queue<GameEffectBase>> _cache;

    public EffectSpeed _speedEff;
    
    private Spine.Unity.SkeletonAnimation _spineImpact;

    protected override void Init()
    {
        _cacheRoot = new GameObject();
        _cacheRoot.name = "effect";
        _cache = new Dictionary<GameEffectType, Queue<GameEffectBase>>();
    }

    public void PrepareAllEffectCache()
    {
        // Dictionary.Add throws on a duplicate key, so the queues are built only once per factory.
        if (_cache.Count > 0)
            return;

        _cache.Add(GameEffectType.EXPLODE, new Queue<GameEffectBase>());
        for (int i = 0; i < City.MAX_EXPLODE_CACHE; i++)
        {
            EffectExplode effect = new EffectExplode(i);
            // Every instance sits hidden at the root's origin until PlayEffect moves and plays it.
            effect._obj.transform.parent = _cacheRoot.transform;
            effect._obj.transform.localPosition = Vector3.zero;
            effect._obj.SetActive(false);
            _cache[GameEffectType.EXPLODE].Enqueue(effect);
        }

        _cache.Add(GameEffectType.IMPACT, new Queue<GameEffectBase>());
        for (int i = 0; i < City.MAX_IMPACT_CACHE; i++)
        {
            EffectImpact effect = new EffectImpact(i);
            effect._obj.transform.parent = _cacheRoot.transform;
            effect._obj.transform.localPosition = Vector3.zero;
            effect._obj.SetActive(false);
            _cache[GameEffectType.IMPACT].Enqueue(effect);
        }

        _cache.Add(GameEffectType.RUSH, new Queue<GameEffectBase>());
        for (int i = 0; i < City.MAX_RUSH_CACHE; i++)
        {
            EffectRush effect = new EffectRush(i);
            effect._obj.transform.parent = _cacheRoot.transform;
            effect._obj.transform.localPosition = Vector3.zero;
            effect._obj.SetActive(false);
            _cache[GameEffectType.RUSH].Enqueue(effect);
        }

        _cache.Add(GameEffectType.FLYCOIN, new Queue<GameEffectBase>());
        for (int i = 0; i < City.MAX_RUSH_CACHE; i++)
        {
            EffectFlyCoin effect = new EffectFlyCoin(i);
            effect._obj.transform.parent = _cacheRoot.transform;
            effect._obj.transform.localPosition = Vector3.zero;
            effect._obj.SetActive(false);
            _cache[GameEffectType.FLYCOIN].Enqueue(effect);
        }

        _cache.Add(GameEffectType.GHOST, new Queue<GameEffectBase>());
        for (int i = 0; i < City.MAX_GHOST_CACHE; i++)
        {
            EffectGhost effect = new EffectGhost(i);
            effect._obj.transform.parent = _cacheRoot.transform;
            effect._obj.transform.localPosition = Vector3.zero;
            effect._obj.SetActive(false);
            _cache[GameEffectType.GHOST].Enqueue(effect);
        }


        _cache.Add(GameEffectType.CLOUD, new Queue<GameEffectBase>());
        for (int i = 0; i < City.MAX_CLOUD_CACHE; i++)
        {
            EffectCloud effect = new EffectCloud(i);
            effect._obj.transform.parent = _cacheRoot.transform;
            effect._obj.transform.localPosition = Vector3.zero;
            effect._obj.SetActive(false);
            _cache[GameEffectType.CLOUD].Enqueue(effect);
        }
    }

    public void ChangeGhostTexture(string res)
    {
        string resName = City.RES_ICON_MONSTER + res;
        // Retextures every pooled ghost, playing or not. PrepareAllEffectCache must run first, or
        // the indexer throws KeyNotFoundException.
        foreach (GameEffectBase effect in _cache[GameEffectType.GHOST])
        {
            (effect as EffectGhost).ChangeTexture(resName);
        }
    }

    public void ResetAll()
    {
        // The speed effect lives outside the queues, so it is reset separately.
        if (_speedEff != null)
            _speedEff.Reset();

        foreach (var pair in _cache)
        {
            foreach (var eff in pair.Value)
            {
                eff.Reset();
            }
        }
    }

    public void Process(CityMap map)
    {
        Monster monster = map.GetMonster();
        Vector3 pos = monster.gameObject.transform.localPosition;
        // Coins aim at the monster's vertical middle: its pivot plus half its height.
        ProcessFlyCoins(pos.x, pos.y + monster._height / 2);

        if (_speedEff != null && _speedEff._isPlaying)
        {
            _speedEff.Process();
        }
    }

    public void ProcessFlyCoins(float x, float y)
    {
        EffectFlyCoin effect;
        foreach (var eff in _cache[GameEffectType.FLYCOIN])
        {
            effect = eff as EffectFlyCoin;
            // Only coins that are playing and past their first step (_aniStep > 0) are steered.
            if (effect._isPlaying && effect._aniStep > 0)
            {
                effect.FlyToTarget(x, y);
            }
        }
    }

    public void PlayEffect(GameEffectType type, float x, float y, int num = 1, int dir = 1)
    {
        // Types that were never cached, such as SPEED, are ignored.
        if (!_cache.ContainsKey(type))
            return;

        Vector3 pos = Vector3.zero;
        Vector3 scale = Vector3.one;
        for (int i = 0; i < num; i++) //多重效果
        {
            // If num exceeds the queue length, the same instance is played again within this call
            // and ends up at the last position.
            GameEffectBase eff = _cache[type].Dequeue();
            GameObject obj = eff._obj;

            pos.x = x;
            pos.y = y;
            obj.transform.localPosition = pos;

            scale = obj.transform.localScale;
            // Taking the absolute value before applying dir makes the flip repeatable: scale.x
            // -0.8 becomes 0.8 with dir 1 and stays -0.8 with dir -1.
            scale.x = Mathf.Abs(scale.x) * dir;
            obj.transform.localScale = scale;

            eff.Play();
            _cache[type].Enqueue(eff);//再次放入队列
        }
    }

    public void Recover(GameEffectBase effect)
    {
        // Only resets the effect. It never left its queue, because PlayEffect re-enqueues it right
        // away.
        effect.Reset();
    }

    public void PlayCloudEffect(float x, float y)
    {
        // Plays ten cloud instances at the same point.
        PlayEffect(GameEffectType.CLOUD, x, y, 10);
    }

    public void PlaySpeedEffect()
    {
        if (_speedEff == null)
        {
            _speedEff = new EffectSpeed();
            // Parented to the camera so the effect stays in view as the camera moves.
            _speedEff._obj.transform.parent = Camera.main.transform;
            _speedEff._obj.transform.localPosition = Vector3.zero;
        }
        _speedEff.Play();
    }

    public void HideSpeedEffect()
    {
        if (_speedEff != null)
        {
            _speedEff.Hide();
        }
    }
}
