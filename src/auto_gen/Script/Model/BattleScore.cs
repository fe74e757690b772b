/*
 * A marker that shows a distance score and sits at the vertical screen position of that distance
 * on the map. UpdateScore writes the number into one of two text fields, chosen by ScoreMode, and
 * shows the line. UpdatePosition turns the map's world Y for the distance into screen space and
 * measures it from the bottom of GRoot.
 */
using PelbeRio;
using FairyGUI;
using UnityEngine;

public class BattleScore : GComponent
{
	Controller statType;
	Controller lineIsVisible;
	GTextField score1;
	GTextField score2;
	GLoader tag;
	GLoader line;
	private CityMap _map;
	public float yPosition;
	public ScoreMode scoreMode;
	public override void ConstructFromXML(FairyGUI.Utils.XML xml)
	{
		statType = GetController("type");
		lineIsVisible = GetController("isVisible");
		score1 = GetChild("score1").asTextField;
		score2 = GetChild("score2").asTextField;
		tag = GetChild("n9").asLoader;
		line = GetChild("line").asLoader;
		_map = BattleMgr.I.GetMap();
		base.ConstructFromXML(xml);
	}

    public void UpdateScore(int distance, ScoreMode scoremode)
    {
        switch (scoremode)
        {
            case ScoreMode.PRE:
                lineIsVisible.SetSelectedIndex(1);
                score1.text = distance.ToString();
                break;
            case ScoreMode.NEW:
                lineIsVisible.SetSelectedIndex(1);
                score2.text = distance.ToString();
                break;
        }
    }
    public void UpdatePosition(int distance)
    {
		Vector3 vec = Vector3.zero;
		vec.y = _map.GetScoreTruePositionY(distance);
		vec = Camera.main.WorldToScreenPoint(vec);
		Vector3 vec2 = GRoot.inst.GlobalToLocal(vec);
		yPosition = vec2.y;
		// The projected Y is flipped against the GRoot height: with a height of 1334 and a
		// yPosition of 400, y becomes 934.
		y = GRoot.inst.height - yPosition;
    }
}
