// 帧动画播放完成回调
public delegate void FrameAnimatureCallBack(object userData);
