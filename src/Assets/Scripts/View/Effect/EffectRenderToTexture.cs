/*
 * Copies a camera's render texture into a sprite after each render while unlocked, and keeps this
 * object and the sprite renderer positioned over a target. RenderStart and RenderStop toggle the
 * lock, and no capture happens until RenderStart is called.
 */
using UnityEngine;


    public class EffectRenderToTexture : MonoBehaviour
    {
        public GameObject target;
        public Camera shotCam;
        public SpriteRenderer sr;

        private Texture2D tex;
        private bool renderLock = true;

        void OnPostRender()
        {
            if (renderLock) return;
            // The previous sprite is destroyed before its texture, and only once a texture exists,
            // so at most one sprite-texture pair is alive at a time.
            if (tex != null) GameObject.Destroy(sr.sprite);
            if (tex != null) GameObject.Destroy(tex);
            RenderTexture rt = shotCam.targetTexture;//从rt相机引入已经生成好的RT图就可以了
            // ReadPixels reads from the active render texture, so rt must be made active first.
            RenderTexture.active = rt;
            tex = new Texture2D(rt.width, rt.height);
            tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
            tex.Apply();
            sr.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            sr.sprite.name = "RttSprite";
            // Set one below City.Z_TOP so the copy draws just under that layer.
            sr.sortingOrder = City.Z_TOP - 1;
        }

        public void RenderStop()
        {
            renderLock = true;
        }

        public void RenderStart()
        {
            renderLock = false;
        }

        void Update()
        {
            //反推，使reshotCam的TargetTexture俯视每帧能够跟随主摄像机的小地图视野
            this.transform.position = target.transform.position + new Vector3(0, 0.4f, -1);
            sr.transform.position = target.transform.position + new Vector3(0, 0.4f, -1);//使得场上小地图能够随主摄像机移动而移动
        }
    }
