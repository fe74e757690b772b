/*
 * Bundles a screen position with a width and height into one mutable object.
 */
using UnityEngine;

	public class GuideParam 
	{
		public Vector2 pos;
		public float width;
		public float height;
		public GuideParam(Vector2 pos, float width, float height) {
			this.pos = pos;
			this.width = width;
			this.height = height;
		}
	}
