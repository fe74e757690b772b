// Stand-in for the Spine runtime (namespace Spine): AnimationState with its tracks and Complete event,
// TrackEntry, Animation and Skeleton. Nothing is drawn; animations only run their time.
using System.Collections.Generic;

namespace Spine
{
	public class Animation
	{
		public string Name { get; }
		public float Duration { get; }

		public Animation(string name, float duration)
		{
			Name = name;
			Duration = duration;
		}
	}

	public class TrackEntry
	{
		public Animation Animation { get; internal set; }
		public bool Loop { get; set; }
		public float TrackTime { get; set; }
	}

	public class Skeleton
	{
		// bones and slots back to their setup pose: there are none to move here
		public void SetToSetupPose()
		{
		}
	}

	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);

		public event TrackEntryDelegate Complete;

		readonly Dictionary<int, TrackEntry> _tracks = new Dictionary<int, TrackEntry>();
		readonly System.Func<string, float> _durationOf;

		internal AnimationState(System.Func<string, float> durationOf)
		{
			_durationOf = durationOf;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			var entry = new TrackEntry
			{
				Animation = new Animation(animationName, _durationOf(animationName)),
				Loop = loop
			};
			_tracks[trackIndex] = entry;
			return entry;
		}

		public void ClearTracks()
		{
			_tracks.Clear();
		}

		// advances every track; Complete fires when an animation reaches its end (each loop's end when looping)
		public void Update(float delta)
		{
			var completed = new List<TrackEntry>();
			foreach (TrackEntry entry in _tracks.Values)
			{
				float last = entry.TrackTime, duration = entry.Animation.Duration;
				entry.TrackTime += delta;
				if (delta <= 0) continue;
				if (entry.Loop ? duration <= 0 || (int)(entry.TrackTime / duration) > (int)(last / duration)
					: (last < duration || last == 0) && entry.TrackTime >= duration)
					completed.Add(entry);
			}
			foreach (TrackEntry entry in completed)
				if (Complete != null) Complete(entry);
		}
	}
}
