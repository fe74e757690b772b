using UnityEngine;

namespace PelbeRio
{
    public class BMonoSingleton<T> : MonoBehaviour where T : MonoBehaviour  
    {
        static T _Instance;
        public static T I {
            get
            {
                Instantiation();
                return _Instance;
            }
        }
        public static void Instantiation() {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType(typeof(T)) as T;
                if (_Instance == null)
                {
                    GameObject go=new GameObject();
                    go.AddComponent<T>();
                    go.name=typeof(T).ToString(); //设置GO竟然不能传类型
                    _Instance = go.GetComponent(typeof(T)) as T;
                }
            }
        }
        
        public virtual void Awake()
        {
            DontDestroyOnLoad(gameObject);
            
            // The first component to wake becomes the instance; one built by Instantiation has
            // already set it, because AddComponent runs Awake.
            if (_Instance == null)  
            {  
               _Instance = this as T;  
            }
            else if (_Instance != this){
                //防止多次创建 现阶段，我们切换场景先不销毁 get只是调用init方法，实例已经存在直接返回
                Destroy(gameObject);
            }
        }
    }
}
