namespace PelbeRio
{
    /// <summary>
    /// 无参事件回调
    /// </summary>
    public delegate void BEventCallback0();

    /// <summary>
    /// 带参事件回调
    /// </summary>
    public delegate void BEventCallback1(object data);
}
