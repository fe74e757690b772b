/*
 * Flashing marker placed at a given x; when its "twinkle" transition ends it dispatches
 * BOMB_TWINKLE_END and hides itself.
 */
using PelbeRio;
using FairyGUI;
using Game.User;

public class BombLine : GComponent
{
	Transition twinkle;
	public override void ConstructFromXML(FairyGUI.Utils.XML xml)
	{
		base.ConstructFromXML(xml);
		twinkle = GetTransition("twinkle");
		// Lets the flash follow the engine time scale.
		twinkle.ignoreEngineTimeScale = false;
	}

	public void Show(float positionX)
	{
		x = positionX;
		visible = true;
		twinkle.Play(OnTwinkleEnd);
	}

	public void Hide()
	{
		visible = false;
		twinkle.Stop();
	}

	public void OnTwinkleEnd()
	{
		BEventMgr.I.dispatchEvent(GameEvent.BOMB_TWINKLE_END);
		Hide();
	}
}
