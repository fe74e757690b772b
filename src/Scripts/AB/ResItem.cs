/*
 * A cache entry holding a loaded Unity asset and its creation time.
 */
using UnityEngine;

namespace PelbeRio
{
    /// <summary>
    /// 缓存的资源项
    /// </summary>
    public class ResItem
    {
        public Object asset;
        public System.DateTime createTime;
    }
}
