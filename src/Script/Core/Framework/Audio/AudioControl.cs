/*
 * Wraps one AudioSource on a pooled object and plays clips loaded through ResMgr, either
 * synchronously or through a coroutine. The private volume field is the level that each play and
 * Resume applies. Fades in TweenVolume move only the AudioSource's live volume, so a fade to zero
 * for Pause or Stop leaves the stored level intact. Only one fade runs at a time: starting another
 * one or calling Resume kills the current fade, and a killed fade never runs its completion
 * callback.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace PelbeRio
{
    public class AudioControl : BPoolable
    {
        public AudioSource audioSource { get; private set; }
        /// <summary>
        /// Reuses an AudioSource already on the object or adds one, so the other members normally
        /// find audioSource set.
        /// </summary>
        void Awake()
        {
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }
        }

        public System.Action<AudioControl> audioPlayEnd;

        Tween dampingTween;
        /// <summary>
        /// This is the level applied by Play, PlayAsync and Resume. It stays 0 until Volume is
        /// assigned, so clips start silent before then.
        /// </summary>
        float volume;
        bool muted;

        /// <summary>
        /// Interpolates audioSource.volume from its current value to end over duration, with
        /// DOTween reading and writing the live volume directly. onComplete runs only if the fade
        /// finishes without being killed.
        /// </summary>
        public void TweenVolume(float end, float duration, Action onComplete = null)
        {
            if (audioSource == null)
            {
                return;
            }
            if (dampingTween != null)
            {
                // Kill without completion skips the old fade's OnComplete, so a Pause or Stop
                // queued behind that fade is dropped.
                dampingTween.Kill();
            }
            dampingTween = DOTween.To(() =>
                                 {
                                     return audioSource.volume;
                                 }, x =>
                                 {
                                     audioSource.volume = x;
                                 }, end, duration)
                                 .OnComplete(() =>
                                 {
                                     if (onComplete != null)
                                     {
                                         onComplete();
                                     }
                                     // Cleared only on natural completion, so Resume and the next
                                     // TweenVolume see no fade still active.
                                     dampingTween = null;
                                 });
        }

        public void Play(string audioPath, bool isLoop = false)
        {
            if (audioSource == null)
                return;
            // Loads synchronously. A missing clip returns early and leaves the current playback
            // untouched.
            AudioClip clip = BMonoSingleton<ResMgr>.I.LoadAssetSync<AudioClip>(audioPath);
            if (clip == null)
            {
                return;
            }
            audioSource.volume = volume;
            audioSource.clip = clip;
            audioSource.loop = isLoop;
            audioSource.Play();
        }

        public void PlayAsync(string audioPath, bool isLoop = false)
        {
            if (audioSource == null)
                return;
            // The clip is applied when the load callback fires, using the value the volume field
            // has at that moment.
            StartCoroutine(BMonoSingleton<ResMgr>.I.LoadAssetAsync<AudioClip>(audioPath, (AudioClip audioClip) =>
            {
                if (audioClip == null)
                {
                    return;
                }
                audioSource.volume = volume;
                audioSource.clip = audioClip;
                audioSource.loop = isLoop;
                audioSource.Play();
            }));
        }

        public void Pause(float duration = 0)
        {
            if (audioSource == null)
            {
                return;
            }
            if (duration <= 0)
            {
                audioSource.Pause();
                return;
            }
            // Fades to zero, then pauses. The live volume stays at zero until Resume restores the
            // stored level.
            this.TweenVolume(0, duration, () =>
           {
               audioSource.Pause();
           });
        }

        public void Resume()
        {
            if (audioSource == null)
            {
                return;
            }
            // Restores the stored level before unpausing, then kills any fade still running so it
            // cannot pull the volume back down or pause or stop the source afterwards.
            audioSource.volume = volume;
            audioSource.UnPause();
            if (dampingTween != null)
            {
                dampingTween.Kill();
                dampingTween = null;
            }
        }

        public void Stop(float duration = 0)
        {
            if (audioSource == null)
            {
                return;
            }
            if (duration <= 0)
            {
                audioSource.Stop();
                return;
            }
            // Uses the same fade-then-act pattern as Pause. If Resume runs during the fade, the
            // Stop never happens.
            this.TweenVolume(0, duration, () =>
           {
               audioSource.Stop();
           });
        }

        public float Volume
        {
            get { return volume; }
            // Sets both the stored level and the live one. A running fade overwrites the live
            // value again on its next update.
            set { volume = value; if (audioSource != null) { audioSource.volume = value; } }
        }
        public bool Muted
        {
            get { return muted; }
            // Muting is independent of volume, so fades and Resume leave it as set.
            set { muted = value; if (audioSource != null) { audioSource.mute = muted; } }
        }
    }
}
