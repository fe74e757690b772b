/// <summary>
/// Delegate taking one TouchStruct; touch phases numbered down through cancel.
/// </summary>
public delegate void TouchEventHandler(TouchStruct touch);

public enum TouchHandlerType {
	OnTouchDown = 0,
	OnTouchMove = 1,
	OnTouchUp = 2,
	OnTouchCancel = 3,
}
