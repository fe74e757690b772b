/*
 * Plays background music and one-shot sound effects, and keeps a mute flag stored in PlayerPrefs.
 * Awake restores the mute flag and subscribes pause and resume to the app pause and resume events,
 * and focus changes trigger the same calls. Music plays through a lazily created AudioControl and
 * effects through a lazily created AudioSource. Both are loaded from one prefab path and parented
 * under this object. While muted, the play, pause and resume calls return early.
 */
using UnityEngine;

namespace PelbeRio
{
    public class AudioMgr : BMonoSingleton<AudioMgr>
    {
        public static string AUDIO_SOURCE_PATH = "Prefabs/Audio Source";
        /// <summary>
        /// PlayerPrefs key for the mute flag: -1 means sound on, and any value of 0 or more means
        /// muted (setMuted writes 1).
        /// </summary>
        private string AUDIO_KEY = "local_audio";
        private float bgmVolume = 1f;
        private float soundVolume = 1f;

        private AudioControl bgmCtrl;
        private bool muted = false;

        public AudioSource audioEffect;

        /// <summary>
        /// 初始化音乐状态
        /// </summary>
        private void initAudioState()
        {
            // A missing key reads as the default -1, so a first run counts as unmuted and writes
            // -1 so the key exists from then on.
            if (PlayerPrefs.GetInt(AUDIO_KEY, -1) < 0)
            {
                muted = false;
                PlayerPrefs.SetInt(AUDIO_KEY, -1);
            }
            else
            {
                muted = true;
            }
        }

        public void setMuted(bool muted)
        {
            // Returning on an unchanged value skips the PlayerPrefs write and the log line.
            if (this.muted == muted)
            {
                return;
            }
            this.muted = muted;
            if (muted)
            {
                PlayerPrefs.SetInt(AUDIO_KEY, 1);
                BLog.Log("设置静音~");
            }
            else
            {
                BLog.Log("开启声音~");
                PlayerPrefs.SetInt(AUDIO_KEY, -1);
            }
            // bgmCtrl stays null until the first unmuted PlayBGM, so before that only the stored
            // flag changes.
            if (bgmCtrl != null)
            {
                bgmCtrl.Muted = muted;
            }
        }

        public override void Awake()
        {
            base.Awake();
            initAudioState();
            // Both handlers are registered with this manager as their target, so the app pause and
            // resume events pause and resume music and effects together.
            BSingleton<BEventMgr>.I.addEvent(SDKEvent.OnAppPause, this, () =>
            {
                PauseAll();
            });
            BSingleton<BEventMgr>.I.addEvent(SDKEvent.OnAppResume, this, () =>
            {
                this.ResumeAll();
            });
        }

        #region BGM 背景音乐
        /// <summary>
        /// 播放背景音乐
        /// </summary>
        public void PlayBGM(string bgmPath, bool isLoop = true)
        {
            if (muted)
            {
                return;
            }
            // The first call loads the prefab, parents it under this manager and adds an
            // AudioControl if the prefab has none. Later calls reuse that controller.
            if (bgmCtrl == null)
            {
                GameObject go = BMonoSingleton<ResMgr>.I.LoadGoSync(AUDIO_SOURCE_PATH);
                go.transform.SetParent(this.transform);
                bgmCtrl = go.GetComponent<AudioControl>();
                if (bgmCtrl == null)
                {
                    bgmCtrl = go.AddComponent<AudioControl>();
                }
            }
            bgmCtrl.transform.position = Vector3.zero;
            bgmCtrl.Volume = bgmVolume;
            // The current track is stopped before the new path starts loading asynchronously.
            bgmCtrl.Stop();
            bgmCtrl.PlayAsync(bgmPath, isLoop);
        }

        public void PauseBGM(float duration = 0)
        {
            if (muted || bgmCtrl == null)
            {
                return;
            }
            bgmCtrl.Pause(duration);
        }

        public void ResumeBGM()
        {
            if (muted || bgmCtrl == null)
            {
                return;
            }
            bgmCtrl.Resume();
        }

        public void StopBGM(float duration = 0)
        {
            // There is no mute check here, so a call while muted still stops a track that was
            // started earlier.
            if (bgmCtrl == null)
            {
                return;
            }
            bgmCtrl.Stop(duration);
        }
        #endregion

        #region 音效
        public void PlaySound(string audioPath, bool isLoop = false)
        {
            if (muted)
            {
                return;
            }
            // All effects share one AudioSource. Unlike the music path, no component is added
            // here, so the AudioSource has to come from the prefab.
            if (audioEffect == null)
            {
                GameObject go = BMonoSingleton<ResMgr>.I.LoadGoSync(AUDIO_SOURCE_PATH);
                go.transform.SetParent(this.transform);
                go.transform.position = Vector3.zero;
                audioEffect = go.GetComponent<AudioSource>();
            }
            // The clip is loaded from Resources by path on every call and played with PlayOneShot,
            // which lets clips overlap on the shared source.
            AudioClip clip = Resources.Load<AudioClip>(audioPath);
            audioEffect.PlayOneShot(clip);
        }

        public void PauseSound(float duration = 0)
        {
            if (muted || audioEffect == null)
            {
                return;
            }
            audioEffect.Pause();
        }

        public void ResumeSound()
        {
            if (muted || audioEffect == null)
            {
                return;
            }
            audioEffect.UnPause();
        }

        /// <summary>
        /// Pauses music first, then effects, and hands the same duration to both.
        /// </summary>
        public void PauseAll(float duration = 0)
        {
            this.PauseBGM(duration);
            this.PauseSound(duration);
        }

        public void ResumeAll()
        {
            this.ResumeBGM();
            this.ResumeSound();
        }

        public void StopSound(float duration = 0)
        {
            if (muted || audioEffect == null)
            {
                return;
            }
            audioEffect.Stop();
        }
        #endregion

        /// <summary>
        /// Unity calls this when the app gains or loses focus. It pauses and resumes music and
        /// effects the same way as the app pause and resume event handlers.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                this.ResumeBGM();
                this.ResumeSound();
            }
            else
            {
                this.PauseBGM();
                this.PauseSound();
            }
        }
    }
}
