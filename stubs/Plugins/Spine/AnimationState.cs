// Stand-in for Spine's AnimationState and TrackEntry: tracks of timed animations raising Start/Interrupt/End/Dispose/Complete; no mixing or posing.
using System;

namespace Spine
{
	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);

		public event TrackEntryDelegate Start, Interrupt, End, Dispose, Complete;

		private readonly SkeletonData data;
		private readonly ExposedList<TrackEntry> tracks = new ExposedList<TrackEntry>();

		public float TimeScale { get; set; } = 1f;
		public SkeletonData Data { get { return data; } }
		public ExposedList<TrackEntry> Tracks { get { return tracks; } }

		public AnimationState(SkeletonData data)
		{
			if (data == null) throw new ArgumentNullException("data");
			this.data = data;
		}

		/// <summary>The named animation; a name the data does not declare is taken as an animation of 1 second.</summary>
		private Animation Find(string animationName)
		{
			if (animationName == null) throw new ArgumentNullException("animationName");
			Animation a = data.FindAnimation(animationName);
			if (a == null)
			{
				// A name the data lacks is added to it here as a new animation, so later
				// FindAnimation calls return it; Spine's SetAnimation and AddAnimation throw an
				// ArgumentException for an unknown animation name instead.
				a = new Animation(animationName, 1f);
				data.Animations.Add(a);
			}
			return a;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			// A negative index gives null here; Spine's GetCurrent checks only the upper bound, so
			// a negative index throws there.
			return trackIndex >= 0 && trackIndex < tracks.Count ? tracks.Items[trackIndex] : null;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			return SetAnimation(trackIndex, Find(animationName), loop);
		}

		/// <summary>Sets the current animation of a track, discarding any queued animations.</summary>
		public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
		{
			if (trackIndex < 0) throw new ArgumentOutOfRangeException("trackIndex");
			if (animation == null) throw new ArgumentNullException("animation");
			TrackEntry entry = new TrackEntry(this, trackIndex, animation, loop);
			Replace(trackIndex, entry);
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			return AddAnimation(trackIndex, Find(animationName), loop, delay);
		}

		/// <summary>
		/// Queues an animation after the track's last entry. A delay above 0 is the time from the start
		/// of the previous entry; 0 or less is added to the previous entry's duration (for a looping one,
		/// to its next loop completion). On an empty track the entry becomes current at once.
		/// </summary>
		public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
		{
			if (trackIndex < 0) throw new ArgumentOutOfRangeException("trackIndex");
			if (animation == null) throw new ArgumentNullException("animation");
			TrackEntry entry = new TrackEntry(this, trackIndex, animation, loop);
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null)
			{
				entry.Delay = Math.Max(0f, delay);
				Replace(trackIndex, entry);
				return entry;
			}
			while (last.Next != null) last = last.Next;
			if (delay <= 0f)
			{
				float duration = last.AnimationEnd - last.AnimationStart;
				if (duration > 0f)
					delay += last.Loop ? duration * (1f + (float)Math.Floor(last.TrackTime / duration)) : Math.Max(duration, last.TrackTime);
				else
					delay = last.TrackTime;
			}
			entry.Delay = delay;
			last.Next = entry;
			return entry;
		}

		public void ClearTracks()
		{
			for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
			tracks.Clear();
		}

		public void ClearTrack(int trackIndex)
		{
			TrackEntry current = GetCurrent(trackIndex);
			if (current == null) return;
			DisposeQueued(current);
			tracks.Items[trackIndex] = null;
			FireEnd(current);
		}

		/// <summary>Advances every track by delta (scaled by TimeScale and each entry's TimeScale).</summary>
		public void Update(float delta)
		{
			delta *= TimeScale;
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry entry = tracks.Items[i];
				if (entry == null) continue;
				float real = delta;
				// Each pass advances the current entry; what is left of the step carries into a queued entry.
				for (int guard = 0; guard < 64 && entry != null && real > 0f; guard++)
				{
					float step = real * entry.TimeScale;
					if (entry.Delay > 0f)
					{
						if (step <= entry.Delay || entry.TimeScale <= 0f) { entry.Delay -= step; break; }
						real -= entry.Delay / entry.TimeScale;
						entry.Delay = 0f;
						step = real * entry.TimeScale;
					}
					TrackEntry next = entry.Next;
					float advance = step;
					if (next != null && entry.TimeScale > 0f && entry.TrackTime + step >= next.Delay)
						advance = Math.Max(0f, next.Delay - entry.TrackTime);
					real -= entry.TimeScale > 0f ? advance / entry.TimeScale : real;
					Advance(entry, advance);
					if (tracks.Items[i] != entry) break;
					if (next == null || entry.TrackTime < next.Delay) break;
					next.Delay = 0f;
					entry.Next = null;
					Replace(i, next);
					if (tracks.Items[i] != next) break;
					entry = next;
				}
			}
		}

		private void Advance(TrackEntry entry, float step)
		{
			float old = entry.TrackTime;
			entry.TrackTime = old + step;
			float duration = entry.AnimationEnd - entry.AnimationStart;
			int completions;
			if (duration <= 0f) completions = old == 0f && step > 0f ? 1 : 0;
			else if (entry.Loop) completions = (int)Math.Floor(entry.TrackTime / duration) - (int)Math.Floor(old / duration);
			else completions = old < duration && entry.TrackTime >= duration ? 1 : 0;
			// Complete is raised here at once, during Update; Spine's AnimationState queues it and
			// raises it from Apply.
			for (int c = 0; c < completions && tracks.Items[entry.TrackIndex] == entry; c++) FireComplete(entry);
		}

		private void Replace(int trackIndex, TrackEntry entry)
		{
			while (tracks.Count <= trackIndex) tracks.Add(null);
			TrackEntry current = tracks.Items[trackIndex];
			tracks.Items[trackIndex] = entry;
			if (current != null && current != entry)
			{
				DisposeQueued(current);
				current.Next = null;
				FireInterrupt(current);
				FireEnd(current);
			}
			if (tracks.Items[trackIndex] == entry) FireStart(entry);
		}

		private void DisposeQueued(TrackEntry entry)
		{
			TrackEntry next = entry.Next;
			entry.Next = null;
			while (next != null)
			{
				TrackEntry after = next.Next;
				next.Next = null;
				FireDispose(next);
				next = after;
			}
		}

		private void FireStart(TrackEntry e) { e.RaiseStart(); if (Start != null) Start(e); }
		private void FireInterrupt(TrackEntry e) { e.RaiseInterrupt(); if (Interrupt != null) Interrupt(e); }
		private void FireComplete(TrackEntry e) { e.RaiseComplete(); if (Complete != null) Complete(e); }
		private void FireEnd(TrackEntry e) { e.RaiseEnd(); if (End != null) End(e); FireDispose(e); }
		private void FireDispose(TrackEntry e) { e.RaiseDispose(); if (Dispose != null) Dispose(e); }
	}

	public class TrackEntry
	{
		public event AnimationState.TrackEntryDelegate Start, Interrupt, End, Dispose, Complete;

		internal TrackEntry(AnimationState state, int trackIndex, Animation animation, bool loop)
		{
			State = state;
			TrackIndex = trackIndex;
			Animation = animation;
			Loop = loop;
			AnimationStart = 0f;
			AnimationEnd = animation.Duration;
			TimeScale = 1f;
		}

		internal AnimationState State { get; private set; }
		public int TrackIndex { get; private set; }
		public Animation Animation { get; private set; }
		public bool Loop { get; set; }
		/// <summary>Seconds before this entry plays; for a queued entry, the previous entry's track time at which it becomes current.</summary>
		public float Delay { get; set; }
		public float TrackTime { get; set; }
		public float AnimationStart { get; set; }
		public float AnimationEnd { get; set; }
		public float TimeScale { get; set; }
		public TrackEntry Next { get; internal set; }

		internal void RaiseStart() { if (Start != null) Start(this); }
		internal void RaiseInterrupt() { if (Interrupt != null) Interrupt(this); }
		internal void RaiseEnd() { if (End != null) End(this); }
		internal void RaiseDispose() { if (Dispose != null) Dispose(this); }
		internal void RaiseComplete() { if (Complete != null) Complete(this); }

		public override string ToString() { return Animation == null ? "<none>" : Animation.Name; }
	}
}
