using UnityEngine;

namespace PelbeRio
{
    /// <summary>
    /// 可回收到对象池的物体，path 为所属池子的资源路径
    /// </summary>
    public class BPoolable : MonoBehaviour
    {
        public string path { get; set; }
    }
}
