/*
 * Shows a pair of looping Spine streaks, one at each side of the camera view, that slide in, stay
 * pinned and slide out. The constructor builds both animations and two paused, reusable DOTween
 * sequences. The first moves both streaks from 2 units outside the camera's half-width to its
 * edges in ANI_TIME; the second moves them back out in 1.5 times that. Play restarts the slide-in
 * at alpha 0, Process fades alpha up, and OnShowInEnd switches to SCROLL, where Process pins the
 * streaks to the edges. Hide starts the slide-out and fade-down, OnHideEnd deactivates the object,
 * and fades only advance while Process is called each frame.
 */
using UnityEngine;
using DG.Tweening;
using Spine;
using Spine.Unity;

public class EffectSpeed : GameEffectBase
{
    /// <summary>
    /// Seconds for the slide-in. FADE_SPEED is alpha per second, so a full fade takes 0.5 s.
    /// </summary>
    private float ANI_TIME = 0.5f;
    private float FADE_SPEED = 2f;
    public readonly string ANI_NAME = "animation";

    public EffectSpeedStep _step;
    private Sequence[] _ani;

    private SkeletonAnimation[] _spine;
    private MeshRenderer[] _meshRenderer;
    private MaterialPropertyBlock[] _mpb;
    private int _colorID;
    private Color _tintColor;
    /// <summary>
    /// Tint goes through MaterialPropertyBlocks so alpha can change per renderer without instancing
    /// the shared material.
    /// </summary>
    private readonly string tintColorProperty = "_Color";

    public EffectSpeed() : base(0, GameEffectType.SPEED)
    {
        _obj = new GameObject("speedeffect");
        _spine = new SkeletonAnimation[2];
        _mpb = new MaterialPropertyBlock[2];
        _meshRenderer = new MeshRenderer[2];
        _tintColor = Color.white;

        _colorID = Shader.PropertyToID(tintColorProperty);

        for (int i = 0; i < 2; i++)
        {
            _spine[i] = SpineFactory.I.GetSpineAnimation(i == 0 ? City.RES_EFFECT_SPEED_LEFT : City.RES_EFFECT_SPEED_RIGHT, _obj);
            _spine[i].transform.localPosition = new Vector3(0, 0, 1f);
            _meshRenderer[i] = _spine[i].GetComponent<MeshRenderer>();
            _meshRenderer[i].sortingOrder = City.Z_TOP + 100;
            _mpb[i] = new MaterialPropertyBlock();
            // Copies whatever the renderer's block already holds, so later SetPropertyBlock calls
            // keep those values alongside the tint.
            _meshRenderer[i].GetPropertyBlock(_mpb[i]);
        }

        // w is half the camera width. Streaks rest exactly at ±w when shown and sit 2 units
        // further out when hidden.
        float w = BattleMgr.I.GetCamera()._width / 2;
        Vector3[] showIn = {
            new Vector3(-w, 0, 1f),
            new Vector3(w, 0, 1f) };
        Vector3[] showOut = {
            new Vector3(-w - 2, 0, 1f),
            new Vector3(w + 2, 0, 1f) };

        _ani = new Sequence[2];
        _ani[0] = DOTween.Sequence();
        _ani[0].Append(DOTween.To(() =>
        {
            return _spine[0].transform.localPosition;
        }, p =>
        {
            _spine[0].transform.localPosition = p;
        }, showIn[0], ANI_TIME));
        // Join runs the right streak's slide at the same time as the left one's.
        _ani[0].Join(DOTween.To(() =>
        {
            return _spine[1].transform.localPosition;
        }, p =>
        {
            _spine[1].transform.localPosition = p;
        }, showIn[1], ANI_TIME));
        _ani[0].AppendCallback(OnShowInEnd);
        // SetAutoKill(false) keeps the sequence alive after completion so Restart can replay it.
        // Pause stops it from playing on creation.
        _ani[0].SetAutoKill(false);
        _ani[0].Pause();

        _ani[1] = DOTween.Sequence();
        _ani[1].Append(DOTween.To(() =>
        {
            return _spine[0].transform.localPosition;
        }, p =>
        {
            _spine[0].transform.localPosition = p;
        }, showOut[0], ANI_TIME * 1.5f));
        _ani[1].Join(DOTween.To(() =>
        {
            return _spine[1].transform.localPosition;
        }, p =>
        {
            _spine[1].transform.localPosition = p;
        },  showOut[1], ANI_TIME * 1.5f));
        _ani[1].AppendCallback(OnHideEnd);
        _ani[1].SetAutoKill(false);
        _ani[1].Pause();
    }

    public override void Reset()
    {
        // Acts only on a playing effect. It stops the Spine tracks and both slides mid-way and
        // hides the object without running OnHideEnd.
        if (_isPlaying)
        {
            _isPlaying = false;
            for (int i = 0; i < 2; i++)
            {
                _spine[i].state.ClearTracks();
                _ani[i].Pause();
            }
            _obj.SetActive(false);
        }
    }

    public override void Play()
    {
        _isPlaying = true;
        _obj.SetActive(true);
        _step = EffectSpeedStep.START;
        _tintColor.a = 0;

        float w = BattleMgr.I.GetCamera()._width / 2;
        Vector3[] pos = new Vector3[2]
        {
            new Vector3(-w - 2, 0, 1f),
            new Vector3(w + 2, 0, 1f)
        };

        for (int i = 0; i < 2; i++)
        {
            _spine[i].gameObject.transform.localPosition = pos[i];
            // Resets the pose before restarting the loop so each play starts from the setup pose.
            _spine[i].skeleton.SetToSetupPose();
            _spine[i].state.SetAnimation(0, ANI_NAME, true);
            _mpb[i].SetColor(_colorID, _tintColor);
            _meshRenderer[i].SetPropertyBlock(_mpb[i]);
        }

        _ani[0].Restart();
    }

    public void OnShowInEnd()
    {
        // Ignores a slide-in callback that lands after Reset.
        if (!_isPlaying)
            return;
        _step = EffectSpeedStep.SCROLL;
    }

    public void Hide()
    {
        if (!_isPlaying)
            return;

        // Alpha jumps to 1 so the END fade always starts opaque: hiding at alpha 0.4 flashes to
        // full, then fades out over 0.5 s.
        _tintColor.a = 1;
        for (int i = 0; i < 2; i++)
        {
            _mpb[i].SetColor(_colorID, _tintColor);
            _meshRenderer[i].SetPropertyBlock(_mpb[i]);
        }
        // Pausing the slide-in stops it fighting the slide-out over positions. It also keeps
        // OnShowInEnd from switching back to SCROLL.
        _ani[0].Pause();
        _ani[1].Restart();
        _step = EffectSpeedStep.END;
    }

    public void OnHideEnd()
    {
        if (!_isPlaying)
            return;
        _isPlaying = false;
        _obj.SetActive(false);
    }

    public void Process()
    {
        if (!_isPlaying)
            return;

        if (_step == EffectSpeedStep.SCROLL)
        {
            // Re-pinned every tick to the current camera half-width. The return skips the fade
            // branches.
            float w = BattleMgr.I.GetCamera()._width / 2;
            _spine[0].gameObject.transform.localPosition = new Vector3(-w, 0, 1f);
            _spine[1].gameObject.transform.localPosition = new Vector3(w, 0, 1f);
            return;
        }
        else if (_step == EffectSpeedStep.START)
        {
            if (_tintColor.a < 1)
            {
                // With DELTA_TIME 0.02 each tick adds 0.04, so alpha reaches 1 after 25 ticks; the
                // clamp stops any overshoot.
                _tintColor.a += City.DELTA_TIME * FADE_SPEED;
                if (_tintColor.a > 1)
                    _tintColor.a = 1;

                for (int i = 0; i < 2; i++)
                {
                    _mpb[i].SetColor(_colorID, _tintColor);
                    _meshRenderer[i].SetPropertyBlock(_mpb[i]);
                }
            }
        }
        else if (_step == EffectSpeedStep.END)
        {
            if (_tintColor.a > 0)
            {
                _tintColor.a -= City.DELTA_TIME * FADE_SPEED;
                if (_tintColor.a < 0)
                    _tintColor.a = 0;

                for (int i = 0; i < 2; i++)
                {
                    _mpb[i].SetColor(_colorID, _tintColor);
                    _meshRenderer[i].SetPropertyBlock(_mpb[i]);
                }
            }       
        }
    }
}
