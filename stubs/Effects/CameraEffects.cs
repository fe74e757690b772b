// Stand-in for the asset-store camera effects Amplify Color (AmplifyColorEffect) and Camera Play (CameraPlay):
// they keep what the game sets and draw nothing.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
	/// <summary>
	/// Only holds the texture; nothing is graded, unlike Amplify Color, which applies this LUT to
	/// the camera.
	/// </summary>
	public Texture LutTexture;
}

public static class CameraPlay
{
	public static void Shockwave(float x, float y, float time, float speed, float size)
	{
		Debug.Log("[CameraPlay] shockwave at (" + x + ", " + y + ") for " + time + " s, speed " + speed + ", size " + size);
	}
}
