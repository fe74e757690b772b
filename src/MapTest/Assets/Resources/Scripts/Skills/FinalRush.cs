/*
 * Runs a ground-pound skill. The monster squashes, then springs toward the camera's vertical
 * centre while growing, holds, and drops back. On landing it deals area damage, spawns a looping
 * Spine explosion, and shows a pit sprite, both scaled by the gene table's effect value, with map
 * vibration and camera shake. Start captures the map, the monster's body and shadow, and their
 * original transforms. It then builds both DOTween sequences, hides the pit sprite, and starts the
 * tweens and the roll animation. StopAll later relies on those saved transforms to undo the
 * tweens, so Start must run first.
 */
using Spine.Unity;
using PelbeRio;
using DG.Tweening;
using Game;
using Game.City;
using Game.Effect;
using Game.User;
using Table;
using UnityEngine;
using Tween = DG.Tweening.Tween;

public class FinalRush : SkillEffectBase
{
    public SpriteRenderer _sp;
    private GameObject objSp;
    private CityMap _map;
    private CameraCtrl _camera;
    private Monster _monster;
    private GameObject _body;
    private SpriteRenderer _shaddow;
    private Vector3 _objSpScale;
    private Vector3 _boomScale;

    private Vector3 _bodyPrePos;
    private Vector3 _shaddowPrePos;
    private Vector3 _bodyPreScale;
    private Vector3 _shadowPreScale;
    private Sequence _bodyAni;
    private Sequence _shaddowAni;
    private BattleCtrl _ctrl;
    private SkeletonAnimation _spineBoom;
    /// <summary>
    /// Spine animation name played on the pooled explosion; PlayAniBoom loops it until StopAll
    /// returns the object to the pool.
    /// </summary>
    private readonly string ANI_NAME = "boom";


    public FinalRush() : base(SkillType.PERFECT_START)
    {
    }

    public override void InitConfig(TableGene skillCfg)
    {
        base.InitConfig(skillCfg);
    }

    public override void Start()
    {
        base.Start();
        _map = BattleMgr.I.GetMap();
        _camera = BattleMgr.I.GetCamera();
        _monster = _map.GetMonster();
        _body = _monster._body;
        _shaddow = _monster._shaddow;
        _ctrl = _map.GetBattleController();
        // Faces the monster toward the origin: any x below 0 passes 1, while x at or above 0
        // (including exactly 0) passes -1.
        if (_monster.transform.localPosition.x < 0f)
        {
            _monster.SetMonsterDirection(1);
        }
        else
        {
            _monster.SetMonsterDirection(-1);     
        }
        _bodyPreScale = _body.transform.localScale;
        _shadowPreScale = _shaddow.transform.localScale;
        _bodyPrePos = _body.transform.localPosition;
        _shaddowPrePos = _shaddow.transform.localPosition;
        
        _monster.StopAnimation();
        _bodyAni = DOTween.Sequence();
        _shaddowAni = DOTween.Sequence();
        // The pit sprite is created now but kept hidden until PlayAniBoom; its unscaled size is
        // saved so the landing scale is computed from a fixed base.
        objSp = Utils.NewSpriteObject(_map.gameObject, "city/other/keng_new", 1, "");
        _objSpScale = objSp.transform.localScale;
        objSp.SetActive(false);
        // Both sequences are filled in this same frame, which DOTween requires because nested
        // tweens can't be added once a sequence has started playing.
        OnAnimationStart();
        PlayAniRoll();
    }

    public void OnAnimationStart()
    {
        RunBodyAction();
        RunShadowAction();
    }

    public void PlayAniBoom()
    {
        GameObject boom = SpineFactory.I.GetSpineObject(City.RES_SPINE_FINAL, null);
        _spineBoom = boom.GetComponent<SkeletonAnimation>();
        // A higher sorting order than the monster's draws the explosion on top of it.
        _spineBoom.gameObject.GetComponent<MeshRenderer>().sortingOrder = City.Z_MONSTER + 50;
        _spineBoom.state.SetAnimation(0, ANI_NAME, true);
        // The pooled object's unscaled size is saved before multiplying, so StopAll can reset it
        // on recovery and the next user isn't left enlarged.
        _boomScale = _spineBoom.transform.localScale;
        MonsterInfo monsterInfo = ClientData.I.GetMonsterInfo(1001);
        TableMonster monCfg =
            DataCache.GetTableData<TableMonster>((m) => { return m.id == monsterInfo.id; });
        TableGene geneCfg =
            DataCache.GetTableData<TableGene>((s) => { return s.id == monCfg.gene && s.level == monsterInfo.level; });
        Vector3 baseScale = _spineBoom.transform.localScale;
        // Uniform scale by the gene effect, e.g. base (1,1,1) with effect 1.5 gives (1.5,1.5,1.5);
        // the pit sprite below uses the same factor.
        Vector3 scale = new Vector3(baseScale.x * geneCfg.effect, baseScale.y * geneCfg.effect, baseScale.z * geneCfg.effect);
        _spineBoom.transform.localScale = scale;
        // Placed at (0, camera y, 0), the same point the monster was moved to during the rise.
        float y = Camera.main.transform.localPosition.y;
        Vector3 pos = new Vector3(0f, y, 0f);
        _spineBoom.transform.localPosition = pos;
        Vector3 pitScale = new Vector3(_objSpScale.x * geneCfg.effect, _objSpScale.y * geneCfg.effect,
            _objSpScale.z * geneCfg.effect);
        objSp.transform.localScale = pitScale;
        objSp.SetActive(true);
        objSp.transform.localPosition = pos;
        _map.Vibrate();
        BMonoSingleton<CameraShake>.I.shakeCamera();
    }
    

    public void PlayAniRoll()
    {
        _monster.ChangeAnimation(Monster.ANIMATION_ROLL, true);
    }

    private Vector3 DoTweenGetter()
    {
        return _body.transform.localScale;
    }

    /// <summary>
    /// DOTween.To reads through DoTweenGetter and writes each step here, so the x component goes
    /// through the monster's GetFactScaleX instead of being assigned raw.
    /// </summary>
    private void DoTweenSetter(Vector3 scale)
    {
        scale.x = _monster.GetFactScaleX(scale.x);
        _body.transform.localScale = scale;
    }

    public void RunBodyAction()
    {
        float bodyScale = City.SKILL_FINAL_BODY_SCALE;
        // Target is the saved scale times the skill constant, e.g. (2,2,1) with 1.5 gives
        // (3,3,1.5).
        Vector3 bodyTgtScale = new Vector3(_bodyPreScale.x * bodyScale, _bodyPreScale.y * bodyScale,
            _bodyPreScale.z * bodyScale);
        float upTime = City.SKILL_FINAL_UP_TIME;
        Sequence upSeq = DOTween.Sequence();
        var upScale = DOTween.To(DoTweenGetter, DoTweenSetter, bodyTgtScale, upTime)
            .SetEase(Ease.OutBack);
        upSeq.Append(upScale);
        float y = Camera.main.transform.localPosition.y;
        Vector3 tgtPos = new Vector3(0f, y, 0f);
        var moveToCenter = _monster.transform.DOLocalMove(tgtPos, upTime).SetEase(Ease.OutBack);
        var moveY = _body.transform.DOLocalMoveY(City.SKILL_FINAL_HEIGHT, upTime)
            .SetEase(Ease.OutBack);
        // Join and Insert(0) both start at the sequence's beginning, so the growth, the move of
        // the monster root to the camera's centre line and the body's rise share upTime.
        upSeq.Join(moveToCenter);
        upSeq.Insert(0f, moveY);
        Sequence downSeq = DOTween.Sequence();
        float downTime = City.SKILL_FINAL_DOWN_TIME;
        var downScale = DOTween.To(DoTweenGetter, DoTweenSetter, _bodyPreScale, downTime)
            .SetEase(Ease.InQuint);
        // Both down tweens last downTime, so PlayAniBoom (scale finished) and CalcHarm (body back
        // at y 0) fire at the landing.
        downSeq.Append(downScale.OnComplete(PlayAniBoom));
        moveY = _body.transform.DOLocalMoveY(0f, downTime).SetEase(Ease.InQuint);
        downSeq.Insert(0f, moveY.OnComplete(CalcHarm));
        // Timeline: squash, rise, Y stretch, fall, final squash, a 0.6 s pause, then
        // OnAnimationEnd.
        _bodyAni.Append(_body.transform.DOScaleY(_bodyPreScale.y * City.FINAL_BEFORE_SCALE, City.FINAL_BEFORE_TIME));
        _bodyAni.Append(upSeq);
        _bodyAni.Append(_body.transform.DOScaleY(_bodyPreScale.y * City.FINAL_Y_SCALE, City.FINAL_Y_TIME));
        _bodyAni.Append(downSeq);
        _bodyAni.Append(_body.transform.DOScaleY(_bodyPreScale.y * City.FINAL_FINALLY_SCALE,
            City.FINAL_FINALLY_TIME));
        _bodyAni.AppendInterval(0.6f);
        _bodyAni.AppendCallback(OnAnimationEnd);
    }

    public void RunShadowAction()
    {
        float shadowScale = City.SKILL_FINAL_SHADOW_SCALE;
        Vector3 shadowTgtScale = new Vector3(_shadowPreScale.x * shadowScale, _shadowPreScale.y * shadowScale,
            _shadowPreScale.z * shadowScale);
        Sequence upSeq = DOTween.Sequence();
        // The shadow sequence has no leading interval, so its growth starts when the body's squash
        // starts.
        var upScale = _shaddow.transform.DOScale(shadowTgtScale, City.SKILL_FINAL_UP_TIME)
            .SetEase(Ease.InQuart);
        upSeq.Append(upScale);
        Sequence downSeq = DOTween.Sequence();
        var downScale = _shaddow.transform.DOScale(_shadowPreScale, City.SKILL_FINAL_DOWN_TIME)
            .SetEase(Ease.InQuart);
        downSeq.Append(downScale);
        _shaddowAni.Append(upSeq);
        _shaddowAni.Append(downSeq);
    }

    public void CalcHarm()
    {
        if (SkillConfig != null)
        {
            Vector3 monsterPos = _monster.transform.localPosition;
            // The hit area is the monster's area widened by the skill value on each side, e.g.
            // _areaX 4 and value 3 give w = 10.
            int w = _monster._areaX + SkillConfig.value * 2;
            int h = _monster._areaY + SkillConfig.value * 2;
            _map.CalcAreaDamage(monsterPos, w, h);
        }
    }

    public void OnAnimationEnd()
    {
        // Once AllOver has set IsOver, a late call does not tear down a second time.
        if (!IsOver)
        {
            StopAll();
        }
    }

    public override void StopAll()
    {
        // A stop is a no-op before Start or after AllOver, when _body and the saved transforms may
        // not be valid.
        if (!Started)
        {
            return;
        }
        // _spineBoom is only set once PlayAniBoom has run, so stopping before the landing skips
        // the pool return.
        if (_spineBoom != null)
        {
            SpineFactory.I.RecoveryToPool(_spineBoom.gameObject);
            _spineBoom.transform.localScale = _boomScale;
            _spineBoom = null;
        }
       
        // The sequences are killed before the transforms are restored; otherwise running tweens
        // would overwrite the restored values on their next update.
        if (_bodyAni != null)
        {
            _bodyAni.Kill();
            _bodyAni = null;
        }

        if (_shaddowAni != null)
        {
            _shaddowAni.Kill();
            _shaddowAni = null;
        }

        // Only the body and shadow local transforms are restored; the monster root stays where the
        // rise moved it.
        _body.transform.localPosition = _bodyPrePos;
        _body.transform.localScale = _bodyPreScale;
        _shaddow.transform.localPosition = _shaddowPrePos;
        _shaddow.transform.localScale = _shadowPreScale;
        // Delayed destroy leaves the pit visible for two seconds after the effect ends.
        Object.Destroy(objSp, 2f);
        AllOver();
    }
}
