/*
 * Shakes the main camera by jittering its viewport rect each frame while isshakeCamera is set. The
 * jitter shrinks until it drops below 0.05, then the rect and amplitude reset.
 */
using PelbeRio;
using UnityEngine;

public class CameraShake : BMonoSingleton<CameraShake>
{
    public Camera cam;
    public bool isshakeCamera;

    public float mScaleRate = 0.1f; //力度系数
    public float mReduction = 1.1f; //衰减系数
    public float shakeSet = 0.2f; //晃动强度

    float mShakeSwing = 0;

    void Start()
    {
        cam = Camera.main;
        mShakeSwing = shakeSet;
    }

    private void Update()
    {
        if (isshakeCamera)
        {
            // With the defaults each offset is at most 0.1 × 0.2 = 0.02 of the viewport, and
            // dividing by 1.1 per frame ends the shake after 15 frames.
            cam.rect = new Rect(mScaleRate * (Random.Range(0f, mShakeSwing * 2) - mShakeSwing),
                mScaleRate * (Random.Range(0f, mShakeSwing * 2) - mShakeSwing), 1f, 1f);
            mShakeSwing /= mReduction;
            if (mShakeSwing < 0.05f)
            {
                mShakeSwing = shakeSet;
                isshakeCamera = false;
                cam.rect = new Rect(0, 0, 1, 1);
            }
        }

    }
    public void shakeCamera()
    {
        isshakeCamera = true;
    }


}
