// Stand-in for spine-unity (namespace Spine.Unity): SkeletonAnimation and the data assets SpineFactory builds.
// An animation lasts the "duration" given under animations.<name> in the skeleton JSON, else its latest key
// "time" there, else (no JSON, or no such animation) 1 s.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Spine.Unity
{
	public class SpineAtlasAsset : ScriptableObject
	{
		public TextAsset atlasFile;
		public Material[] materials;
	}

	public class SkeletonDataAsset : ScriptableObject
	{
		public SpineAtlasAsset[] atlasAssets;
		public TextAsset skeletonJSON;
		public float scale;
		public string[] fromAnimation;
		public string[] toAnimation;
		public float[] duration;
		public float defaultMix;

		Dictionary<string, float> _durations;

		internal float GetAnimationDuration(string name)
		{
			if (_durations == null) _durations = ReadDurations(skeletonJSON != null ? skeletonJSON.text : null);
			float d;
			return _durations.TryGetValue(name, out d) ? d : 1f;
		}

		static Dictionary<string, float> ReadDurations(string json)
		{
			var result = new Dictionary<string, float>();
			if (string.IsNullOrEmpty(json)) return result;
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				JsonElement animations;
				if (doc.RootElement.ValueKind != JsonValueKind.Object || !doc.RootElement.TryGetProperty("animations", out animations)
					|| animations.ValueKind != JsonValueKind.Object)
					return result;
				foreach (JsonProperty animation in animations.EnumerateObject())
				{
					JsonElement d;
					result[animation.Name] = animation.Value.ValueKind == JsonValueKind.Object && animation.Value.TryGetProperty("duration", out d)
						? d.GetSingle() : LatestTime(animation.Value);
				}
			}
			return result;
		}

		static float LatestTime(JsonElement e)
		{
			float max = 0;
			if (e.ValueKind == JsonValueKind.Object)
			{
				foreach (JsonProperty p in e.EnumerateObject())
					max = System.Math.Max(max, p.Name == "time" && p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetSingle() : LatestTime(p.Value));
			}
			else if (e.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement item in e.EnumerateArray())
					max = System.Math.Max(max, LatestTime(item));
			}
			return max;
		}
	}

	public class SkeletonAnimation : MonoBehaviour
	{
		public AnimationState state;
		public Skeleton skeleton;
		public float timeScale = 1;
		// runs on unscaled time, so the animation goes on while Time.timeScale is 0; timeScale still applies
		public bool unscaledTime;

		public static SkeletonAnimation AddToGameObject(GameObject gameObject, SkeletonDataAsset skeletonDataAsset)
		{
			// Unlike spine-unity, no MeshFilter is added and the asset is not kept on the
			// component; the skeleton is a bare new Skeleton, the state only gets the asset's
			// duration lookup, and a null asset throws here instead of leaving the component
			// uninitialized.
			gameObject.AddComponent<MeshRenderer>();
			SkeletonAnimation animation = gameObject.AddComponent<SkeletonAnimation>();
			animation.skeleton = new Skeleton();
			animation.state = new AnimationState(skeletonDataAsset.GetAnimationDuration);
			return animation;
		}

		void Update()
		{
			if (state != null)
				state.Update((unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * timeScale);
		}
	}
}
