/*
 * Clamps progress to 0–100 and can slide the "sign" image along the bar to match the new value.
 */
using FairyGUI;
using FairyGUI.Utils;
using DG.Tweening;

public class BattleBar : GProgressBar
{
    GImage barHead;

	public override void ConstructFromXML(XML xml)
	{
		base.ConstructFromXML(xml);
		barHead = GetChild("sign").asImage;
	}

	public void progressTo(float newValue, bool moveTag=false)
	{
		if(newValue < 0)
		{
			newValue = 0;
		}
		if(newValue > 100)
		{
			newValue = 100;
		}
		value = newValue;
		if(moveTag)
		{
			int offset = 35;
			// offset / 2 is integer division, giving 17; at value 50 and width 235 the head sits
			// at 0.5 * 200 + 17 = 117.
			barHead.x = (float)((value / 100.0d) * (width - offset) + offset / 2);
		}
	}
}
