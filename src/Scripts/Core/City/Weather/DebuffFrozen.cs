/*
 * Runs a freeze debuff on the map's monster as a small state machine driven by repeated Process
 * calls. Start captures the monster's renderer along with its original fill color and phase.
 * Process fades the fill in, then stops the monster under an ice Spine effect for
 * FREEZE_LASTS_TIME, then fades out and asks the monster to remove the debuff. Remove restores the
 * original fill values and returns any live effect to the pool. Start must run before Process,
 * because Process uses the property block and renderer that Start sets up.
 */
using PelbeRio;
using Newtonsoft.Json;
using Spine.Unity;
using UnityEngine;

public class DebuffFrozen : DebuffBase
{
    private Color _originColor = Color.white;
    private Color _destColor = new Color(0.0588f, 0.1216f, 0.7216f, 0.6f);
    private Monster _monster;
    private SkeletonAnimation _spine;
    private int _step = 0;
    private float _passTime = 0;
    private MaterialPropertyBlock _mpb;
    private MeshRenderer _meshRenderer;

    private readonly string ANI_NAME = "freeze";
    private readonly string fillPhaseProperty = "_FillPhase";
    private readonly string fillColorProperty = "_FillColor";
    private int _fillPhaseID;
    private int _fillColorID;
    private float _originFillPhase;
    private float _curFill = 0;
    public DebuffFrozen() : base(WeatherType.SNOW)
    {
        _reduce = 0f;
    }

    public override void Start()
    {
        BLog.Log("开始冰冻特效！");
        _monster = BattleMgr.I.GetMap().GetMonster();
        _stopMonsterRun = false;
        _passTime = 0;
        _reduce = 0f;
        _step = 0;
        if (_mpb == null)
        {
            _mpb = new MaterialPropertyBlock();
        }
        // The renderer is fetched only on the first Start and reused on later ones.
        if(_meshRenderer == null)
        {
            _meshRenderer = _monster._body.GetComponent<MeshRenderer>();
        }
        _meshRenderer.GetPropertyBlock(_mpb);
        _fillPhaseID = Shader.PropertyToID(fillPhaseProperty);
        _fillColorID = Shader.PropertyToID(fillColorProperty);
        // The original values are saved before being overwritten so Remove can restore them. The
        // new color and zero phase sit in the block but reach the renderer only at the first
        // Process call.
        _originColor = _mpb.GetColor(_fillColorID);
        _originFillPhase = _mpb.GetFloat(_fillPhaseID);
        _mpb.SetColor(_fillColorID, _destColor);
        _mpb.SetFloat(_fillPhaseID, 0f);
        _curFill = 0f;
    }

    public override void Remove()
    {
        _stopMonsterRun = false;
        if (_spine != null)
        {
            SpineFactory.I.RecoveryToPool(_spine.gameObject);
            _spine = null;
        }
        if (_mpb != null)
        {
            _mpb.SetColor(_fillColorID, _originColor);
            _mpb.SetFloat(_fillPhaseID, _originFillPhase);
            _meshRenderer.SetPropertyBlock(_mpb);
        }

    }

    public override void Process()
    {
        switch (_step)
        {
            case 0:
                // Fill rises at half the rate of _reduce. When _reduce passes 1 after roughly 100
                // calls, the fill is snapped to its peak of 0.5.
                _reduce += 0.01f;
                _curFill += 0.005f;
                if (_reduce > 1f)
                {
                    _reduce = 1f;
                    _curFill = 0.5f;
                    _stopMonsterRun = true;
                    _step++;
                    _monster.StopAnimation();
                    PlayFreezeAnimation();
                }
                _mpb.SetFloat(_fillPhaseID, _curFill);
                _meshRenderer.SetPropertyBlock(_mpb);
                break;
            case 1:
                _passTime += City.DELTA_TIME;
                // PlayFreezeAnimation reset _passTime, so the hold counts from the moment the ice
                // effect appears.
                if (_passTime >= City.FREEZE_LASTS_TIME)
                {
                    _stopMonsterRun = false;
                    _passTime = 0;
                    _step++;
                    if (_spine != null)
                    {
                        SpineFactory.I.RecoveryToPool(_spine.gameObject);
                        _spine = null;
                    }
                    _monster.StartToRun(_monster._dir);

                }
                break;
            case 2:
                _reduce -= 0.01f;
                _curFill -= 0.005f;
                // This mirrors step 0. Step 3 matches no case, so later Process calls do nothing.
                if (_reduce < 0f)
                {
                    _reduce = 0f;
                    _curFill = 0f;
                    _step++;
                    _monster.RemoveDebuff();
                }
                _mpb.SetFloat(_fillPhaseID, _curFill);
                _meshRenderer.SetPropertyBlock(_mpb);
                break;
        }
    }

    private void PlayFreezeAnimation()
    {
        _passTime = 0f;
        GameObject go = SpineFactory.I.GetSpineObject(City.RES_DEBUFF_FREEZE);
        _spine = go.GetComponent<SkeletonAnimation>();
        // 2021.6.11 为了防止魔王图片在石头的下面添加的
        _spine.gameObject.GetComponent<MeshRenderer>().sortingOrder = City.Z_MONSTER + 2;
        _spine.state.SetAnimation(0, ANI_NAME, false);
        _spine.transform.localPosition = _monster.transform.localPosition;
        AudioMgr.I.PlaySound(City.MUSIC_BUFF_FREEZE);
    }

    private void PlayUnFreezeAnimation()
    {

    }
}
