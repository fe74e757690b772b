/*
 * A GLoader icon animated by a DOTween sequence. DropEffect shows an item icon at a projected
 * world position, scales it up three times, then moves it to a fixed offset. SkillEffect scales
 * up, pauses, then moves to a target while shrinking back. Both sequences end by setting isOver,
 * which BattleMainUI checks each frame to detach the icon.
 */
using DG.Tweening;
using FairyGUI;
using Table;
using UnityEngine;
using Random = UnityEngine.Random;
using PelbeRio;
public class ItemEffect : GLoader {
	public bool isOver;
	public Sequence itemEffect;
	public Sequence skillEffect;
	public ItemEffect()
	{
		this.isOver = false;
	}
	public void SkillEffect(Vector3 worldPos, Vector3 toPos, string iconUrl)
	{
		skillEffect = DOTween.Sequence();
		Vector3 tmpVec = Camera.main.WorldToScreenPoint(worldPos);
		Vector3 fromPos = GRoot.inst.GlobalToLocal(tmpVec);

		Vector3 toPos1 = GRoot.inst.GlobalToLocal(toPos);
		this.url = iconUrl;
		this.x = fromPos.x;
		this.y = fromPos.y;
		this.autoSize = true;
		this.pivotX = 0.5F;
		this.pivotY = 0.5F;
		this.pivotAsAnchor = true;
		this.sortingOrder = 1000;
		Vector3 oldScale = this.displayObject.gameObject.transform.localScale;
		Vector3 oldPosition = this.displayObject.gameObject.transform.localPosition;
		// The tween writes the Unity transform's localPosition, whose Y axis points opposite to
		// FairyGUI's, so the target Y is negated.
		toPos1.y = -toPos1.y;
		float rate = 3.0f;
		Vector3 newScale = new Vector3(oldScale.x*rate, oldScale.y*rate, oldScale.z*rate);
		skillEffect.Append(this.displayObject.gameObject.transform.DOScale(newScale, 0.5f));
		skillEffect.AppendInterval(0.2f);
		// The move starts from the position captured before the tween began.
		skillEffect.Append(DOTween.To(() => oldPosition, p => this.displayObject.gameObject.transform.localPosition = p, toPos1, 0.5f));
		// Join runs the shrink back to the original scale at the same time as the move.
		skillEffect.Join(this.displayObject.gameObject.transform.DOScale(oldScale, 0.5f));
		skillEffect.SetAutoKill(true);
		skillEffect.AppendCallback(RemoveItem);
	}
	public void DropEffect(object data)
	{
		itemEffect = DOTween.Sequence();
		DropItemInfo dropData = data as DropItemInfo;
		Vector3 tmpVec = Camera.main.WorldToScreenPoint(dropData.worldPos);
		Vector3 vec = GRoot.inst.GlobalToLocal(tmpVec);
		TableItem itemData = DataCache.GetTableData<TableItem>(t => t.id == dropData.id);
		this.url = GameCfg.ITEM_ICON_PATH + itemData.pic;
		this.x = vec.x;
		this.y = vec.y;
		this.autoSize = true;
		this.pivotX = 0.5F;
		this.pivotY = 0.5F;
		this.pivotAsAnchor = true;
		Vector3 oldScale = this.displayObject.gameObject.transform.localScale;
		Vector3 oldPosition = this.displayObject.gameObject.transform.localPosition;
		float rate = 3.0f;
		Vector3 newScale = new Vector3(oldScale.x*rate, oldScale.y*rate, oldScale.z*rate);
		itemEffect.Append(this.displayObject.gameObject.transform.DOScale(newScale, 0.5f));
		// The target is offset by half the scaled icon size. For a 750x1334 root and a 40x40 icon,
		// that gives (375-60, -(667-60)) = (315, -607).
		Vector3 oFar = new Vector3(GRoot.inst.width/2 - this.width*rate/2, -(GRoot.inst.height/2 - this.height*rate/2));
		itemEffect.Append(DOTween.To(() => oldPosition, p => this.displayObject.gameObject.transform.localPosition = p, oFar, 0.5f));
		itemEffect.SetAutoKill(true);
		itemEffect.AppendCallback(RemoveItem);
	}
	/// <summary>
	/// Setting isOver lets the next RemoveEffect pass detach the icon from GRoot.
	/// </summary>
	public void ForceStop()
	{
		itemEffect.Kill();
		skillEffect.Kill();
		this.isOver = true;
	}

	private void RemoveItem()
	{
		this.isOver = true;
	}
}
