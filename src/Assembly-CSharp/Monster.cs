/*
 * Drives the player monster's Spine body. It places the body at a start point above the screen
 * bottom, moves it sideways and bounces it off the edges, swaps skeletons and animations, and
 * keeps a debuff and attached effects in step with it. Skeleton and animation changes are
 * deferred: ChangeMonster and ChangeAnimation record _nextSkeName or _nextAniName, and Process
 * applies them through CheckSkeletonChange. A skeleton swap therefore takes one call to return the
 * old body to the pool and a later call to build the new one. InitComponent runs once, must
 * precede any use of _effects, and registers the guide hand event that RemoveGuideNode
 * unregisters.
 */
using System.Collections.Generic;
using UnityEngine;
using PelbeRio;
using Spine;
using Spine.Unity;

public class Monster : MonoBehaviour
{
    public static readonly string ANIMATION_IDLE = "loading";
    public static readonly string ANIMATION_RUN = "run";
    public static readonly string ANIMATION_LIGHT = "lighting";
    public static readonly string ANIMATION_ROLL = "roll";

    /// <summary>
    /// Guards InitComponent so the effect dictionary and the event registration are created only
    /// once.
    /// </summary>
    public bool _inited;

    public SpriteRenderer _shaddow;
    public GameObject _body;
    public SkeletonAnimation _skeleton;
    public GameObject _guideObj;

    public string _curSkeName;
    public string _curAniName;
    /// <summary>
    /// Pending skeleton and animation names waiting for CheckSkeletonChange; null or empty means
    /// nothing is pending.
    /// </summary>
    public string _nextSkeName;
    public string _nextAniName;

    public Table.TableMonster _cfg;
    public int _areaX;
    public int _areaY;
    public float _width;
    public float _height;
    /// <summary>
    /// Facing sign. It is multiplied with _skeDir, the skeleton's own facing from config, to give
    /// the sign of the body's scale.x.
    /// </summary>
    public int _dir;
    public int _skeDir;
    /// <summary>
    /// Limit on the absolute x of the monster's centre, set by SetEdge and enforced by CheckEdge.
    /// </summary>
    public float _edge;

    public Vector3 _originPos;

    public DebuffBase _debuff;

    /// <summary>
    /// Attached effect spines by type, created on the first ShowEffect and reused afterwards.
    /// </summary>
    public Dictionary<MonsterEffectType, MonsterEffectStruct> _effects;
    
    /// <summary>
    ///  init without resource.
    /// </summary>
    public void InitComponent()
    {
        if (_inited)
        {
            return;
        }
        _inited = true;
        _cfg = null;
        _debuff = null;
        _effects = new Dictionary<MonsterEffectType, MonsterEffectStruct>();
        
        // The shadow's height scale is twice its width scale.
        Vector3 scale = _shaddow.transform.localScale;
        scale.x = City.SHADDOW_SCALE;
        scale.y = City.SHADDOW_SCALE * 2;
        _shaddow.transform.localScale = scale;
        
        // The start point sits City.ARROW_POS/GameCfg.SCREEN_HEIGHT of the view height above the
        // bottom. With an orthographic size of 5 and a fraction of 0.2, y = -5 + 2 = -3.
        float size = Camera.main.orthographicSize * 2;
        float pos = (float)City.ARROW_POS * 1 / GameCfg.SCREEN_HEIGHT;
        _originPos = Vector3.zero;
        _originPos.y = -size / 2 + size * pos;

        BEventMgr.I.addEvent(GameEvent.SHOW_GUIDE_HAND, this, AddGuideNode);
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
    }

    public void SetEdge(float size)
    {
        // Subtracts half the body width so that the body's outer side, not its centre, stops at
        // size.
        _edge = size - _width / 2;
    }

    public void Process()
    {
        CheckSkeletonChange();
        ProcessEffect();
        if (_debuff != null)
        {
            _debuff.Process();
        }
    }

    public void ChangeMonster(Table.TableMonster cfg)
    {
        InitComponent();

        _cfg = cfg;
        // The grid footprint comes from config; a size array with one element means a square
        // footprint.
        int[] size = _cfg.size;
        _areaX = size[0];
        _areaY = size.Length > 1 ? size[1] : _areaX;
        // World size multiplies grid cells by City.GRID_SIZE and 0.01, the same scaling StageRoot
        // uses for stage dimensions.
        _width = (float)_areaX * City.GRID_SIZE * 0.01f;
        _height = (float)_areaY * City.GRID_SIZE * 0.01f;
        _nextSkeName = City.RES_SPINE_MONSTER + cfg.spine;
        _skeDir = cfg.dir;
        ResetAnimation();
    }

    public void ResetAnimation()
    {
        // _dir is cleared and then set to -1 by SetMonsterDirection, so the idle pose always faces
        // the negative side.
        _dir = 0;
        _nextAniName = ANIMATION_IDLE;
        gameObject.transform.localPosition = _originPos;
        SetMonsterDirection(-1);
        RemoveDebuff();
        HideAllEffect();
    }
    
    public void StartToRun(int dir)
    {
        SetMonsterDirection(dir);
        ChangeAnimation(ANIMATION_RUN, true);
    }

    public void StopRunning()
    {
        ChangeAnimation(ANIMATION_IDLE);
    }

    public void SetMonsterDirection(int dir)
    {
        _dir = dir;
        if (_body != null)
        {
            Vector3 scale = _body.transform.localScale;
            scale.x = _dir * _skeDir * Mathf.Abs(scale.x);
            _body.transform.localScale = scale;
        }
    }

    /// <summary>
    /// A pending skeleton takes priority. A pending animation is applied only when no skeleton
    /// change is waiting, so it lands on the new body.
    /// </summary>
    public void CheckSkeletonChange()
    {
        if (!string.IsNullOrEmpty(_nextSkeName))
        {
            ChangeSkeleton(_nextSkeName);
        }
        else if (!string.IsNullOrEmpty(_nextAniName))
        {
            ChangeAnimation(_nextAniName);
        }
    }

    public void ChangeSkeleton(string name)
    {
        if (_body != null)
        {
            // If a different skeleton is loaded, the old body goes back to the pool and the fields
            // are cleared, leaving _nextSkeName set so the next call reaches the creation path
            // below. If it is the same skeleton, the request is simply dropped.
            if (_curSkeName != name)
            {
                ClearAnimation();
                SpineFactory.I.RecoveryToPool(_body);
                _curSkeName = null;
                _body = null;
                _skeleton = null;
            }
            else
            {
                _nextSkeName = null;
            }
            return;
        }
        _curSkeName = name;
        _nextSkeName = null;
        _body = SpineFactory.I.GetSpineObject(name, gameObject);
        _body.transform.localPosition = Vector3.zero;
        _body.transform.localScale = Vector3.one;
        _skeleton = _body.GetComponent<SkeletonAnimation>();
        _skeleton.transform.localPosition = Vector3.zero;
        Vector3 scale = _skeleton.transform.localScale;
        scale.x = City.MONSTER_SCALE;
        scale.y = City.MONSTER_SCALE;
        _skeleton.transform.localScale = scale;
        MeshRenderer meshRenderer = _body.GetComponent<MeshRenderer>();
        // Sorting orders stack around City.Z_MONSTER: the perfect effect sits at -1, the body at
        // +1 and the guide hand at +2.
        meshRenderer.sortingOrder = City.Z_MONSTER + 1;
        // Reapplies the stored facing to the fresh body, whose scale was just reset.
        SetMonsterDirection(_dir);

        if (!Game.User.ClientData.I.GuideOver)
        {
            EffectManager.I.ChangeLayerToGuide(_body);
        }
    }

    /// <summary>
    /// Handler for GameEvent.SHOW_GUIDE_HAND. It creates the looping hand spine once and keeps it
    /// until RemoveGuideNode.
    /// </summary>
    private void AddGuideNode()
    {
        if (_guideObj == null)
        {
            _guideObj = SpineFactory.I.GetSpineObject(City.RES_SPINE_GUIDE, gameObject);
            if (_guideObj != null)
            {
                _guideObj.transform.localPosition = new Vector3(1.5f, 1f, 1f);
                _guideObj.transform.localScale = Vector3.one;
                MeshRenderer meshRenderer = _guideObj.GetComponent<MeshRenderer>();
                meshRenderer.sortingOrder = City.Z_MONSTER + 2;
                EffectManager.I.ChangeLayerToGuide(_guideObj);
                
                SkeletonAnimation skeleton = _guideObj.GetComponent<SkeletonAnimation>();
                skeleton.state.SetAnimation(0, "animation", true);
            }
        }
    }

    public void RemoveGuideNode()
    {
        if (_guideObj != null)
        {
            SpineFactory.I.RecoveryToPool(_guideObj);
            _guideObj = null;
        }
        BEventMgr.I.removeEvent(GameEvent.SHOW_GUIDE_HAND, this);
    }

    public void ResetSkeleton(string name, bool loop = true)
    {
        _skeleton.timeScale = 1;
        _skeleton.skeleton.SetToSetupPose();
        _skeleton.state.ClearTracks();
        _skeleton.state.SetAnimation(0, ANIMATION_IDLE, true);
    }

    //播放动画
    public void ChangeAnimation(string name, bool loop = true)
    {
        // The name is stored first, so a request made before a skeleton exists is replayed later
        // by CheckSkeletonChange.
        _nextAniName = name;
        if (_skeleton == null)
        {
            return;
        }
        
        _nextAniName = null;
        _skeleton.enabled = true;
        // Asking for the current animation again does not restart it, though the skeleton is still
        // re-enabled above.
        if (_curAniName != null && _curAniName == name)
        {
            return;
        }
        _curAniName = name;
        _skeleton.timeScale = 1;
        _skeleton.skeleton.SetToSetupPose();
        _skeleton.state.ClearTracks();
        _skeleton.state.SetAnimation(0, name, loop);
    }

    //根据怪物方向计算真实的scaleX
    public float GetFactScaleX(float wantScaleX)
    {
        return System.Math.Abs(wantScaleX) * _skeDir * _dir;
    }

    //停止播放动画
    public void StopAnimation()
    {
        _skeleton.enabled = false;
    }

    public void ClearAnimation()
    {
        if (_skeleton != null && !string.IsNullOrEmpty(_curAniName))
        {
            _curAniName = null;
            _skeleton.state.ClearTracks();
        }
    }

    /// <summary>
    /// Moves by speed times dt scaled by 0.01, with horizontal speed halved and signed by _dir;
    /// ratio becomes the animation time scale. Returns true on the step that hit an edge, after
    /// flipping the direction.
    /// </summary>
    public bool Run(float dt, float speedX, float speedY, float ratio)
    {
        if (_skeleton == null)
        {
            return false;
        }
        speedX = speedX * _dir / 2;
        Vector3 pos = transform.localPosition;
        pos.x += speedX * dt * 0.01f;
        pos.y += speedY * dt * 0.01f;
        transform.localPosition = pos;
        _skeleton.timeScale = ratio;
        if (CheckEdge())
        {
            SetMonsterDirection(-1 * _dir);
            return true;
        }
        return false;
    }

    public void RunToPos(float x, float y)
    {
        if (_skeleton == null)
        {
            return;
        }
        Vector3 pos = transform.localPosition;
        pos.x = x;
        pos.y = y;
        transform.localPosition = pos;
    }

    public bool CheckEdge()
    {
        bool hit = false;
        Vector3 pos = transform.localPosition;
        // Only the edge in the direction of travel is checked, so a monster that has just turned
        // around at one side is not caught there again.
        if (_dir < 0 && pos.x < -_edge)
        {
            pos.x = -_edge;
            hit = true;
        }
        if (_dir > 0 && pos.x > _edge)
        {
            pos.x = _edge;
            hit = true;
        }
        if (hit)
        {
            transform.localPosition = pos;
        }
        return hit;
    }

    /// <summary>
    /// Any existing debuff is removed through its Remove before the new one starts; passing null
    /// just clears it.
    /// </summary>
    public void SetDebuff(DebuffBase debuff)
    {
        RemoveDebuff();
        if (debuff != null)
        {
            _debuff = debuff;
            _debuff.Start();
        }
        BLog.Log("我被套上debuff啦！");
    }

    public void RemoveDebuff()
    {
        if (_debuff != null)
        {
            _debuff.Remove();
            _debuff = null;
            BLog.Log("我debuff没啦！");
        }
    }

    /// <summary>
    /// Running is blocked only by a debuff whose _stopMonsterRun is set.
    /// </summary>
    public bool DebuffRunAble()
    {
        return _debuff == null || !_debuff._stopMonsterRun;
    }

    /// <summary>
    /// Effects are placed in the same local space as the monster plus their offset, so they follow
    /// it on every Process.
    /// </summary>
    public void ProcessEffect()
    {
        foreach (KeyValuePair<MonsterEffectType, MonsterEffectStruct> pair in _effects)
        {
            if (pair.Value.visible && pair.Value.spine != null)
            {
                pair.Value.spine.gameObject.transform.localPosition = transform.localPosition + pair.Value.offset;
            }
        }
    }

    public void ShowEffect(MonsterEffectType effType, bool loop = true, Spine.AnimationState.TrackEntryDelegate callback = null)
    {
        MonsterEffectStruct eff;
        // Only PERFECT has a creation path; any other type not already present leaves eff null,
        // and the check below returns.
        if (_effects.ContainsKey(effType))
        {
            eff = _effects[effType];
        }
        else
        {
            eff = new MonsterEffectStruct();
            eff.effType = effType;
            if (effType == MonsterEffectType.PERFECT)
            {
                eff.spine = SpineFactory.I.GetSpineAnimation(City.RES_EFFECT_PERFECT, null);
                MeshRenderer meshRenderer = eff.spine.GetComponent<MeshRenderer>();
                meshRenderer.sortingOrder = City.Z_MONSTER - 1;
                eff.aniName = "juqi";
                eff.offset = Vector3.zero;
                // The offset puts the effect at the monster's feet, half its height below the
                // centre.
                eff.offset.y = -_height / 2;
                eff.spine.state.Complete += eff.OnEffComplete;
                eff.spine.transform.localScale = new Vector3(City.MONSTER_PERFECT_SCALE, City.MONSTER_PERFECT_SCALE, 1);
                _effects.Add(effType, eff);
            }
        }
        
        // An effect that is already visible is not restarted, and its callback is not replaced.
        if (eff == null || eff.spine == null || eff.visible)
        {
            return;
        }
        eff.visible = true;
        eff.callback = callback;
        eff.spine.gameObject.SetActive(true);
        eff.spine.transform.localPosition = transform.localPosition + eff.offset;
        eff.spine.skeleton.SetToSetupPose();
        eff.spine.state.ClearTracks();
        eff.spine.state.SetAnimation(0, eff.aniName, loop);
    }

    public void HideEffect(MonsterEffectType effType)
    {
        if (!_effects.ContainsKey(effType))
        {
            return;
        }

        MonsterEffectStruct eff = _effects[effType];
        if (eff == null || eff.spine == null || !eff.visible)
        {
            return;
        }
        eff.visible = false;
        eff.spine.gameObject.SetActive(false);
    }

    public void HideAllEffect()
    {
        foreach (KeyValuePair<MonsterEffectType, MonsterEffectStruct> pair in _effects)
        {
            if (pair.Value.visible)
            {
                HideEffect(pair.Value.effType);
            }
        }
    }
}
