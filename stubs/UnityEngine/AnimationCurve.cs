// Stand-in for Unity's AnimationCurve (UnityEngine): keys sorted by time, evaluated by cubic Hermite interpolation
// from each key's tangents, clamped to the first/last key outside the range.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		readonly List<Keyframe> m_keys = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys) { if (keys != null) foreach (Keyframe k in keys) AddKey(k); }

		public Keyframe[] keys
		{
			get => m_keys.ToArray();
			set { m_keys.Clear(); if (value != null) foreach (Keyframe k in value) AddKey(k); }
		}

		// Adds a key with its own tangents; returns its index, or -1 if a key already sits at that time.
		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < m_keys.Count && m_keys[i].time < key.time) i++;
			if (i < m_keys.Count && m_keys[i].time == key.time) return -1;
			m_keys.Insert(i, key);
			return i;
		}

		// Adds a key whose tangents are smoothed from its neighbours.
		public int AddKey(float time, float value)
		{
			int i = AddKey(new Keyframe(time, value));
			if (i >= 0) SmoothTangents(i);
			return i;
		}

		public void RemoveKey(int index) => m_keys.RemoveAt(index);

		void SmoothTangents(int index)
		{
			if (m_keys.Count < 2) return;
			Keyframe k = m_keys[index];
			float m;
			if (index == 0) m = Slope(m_keys[0], m_keys[1]);
			else if (index == m_keys.Count - 1) m = Slope(m_keys[index - 1], k);
			else m = 0.5f * (Slope(m_keys[index - 1], k) + Slope(k, m_keys[index + 1]));
			k.inTangent = m;
			k.outTangent = m;
			m_keys[index] = k;
		}

		static float Slope(Keyframe a, Keyframe b)
		{
			float dx = b.time - a.time;
			return Math.Abs(dx) > 1E-6f ? (b.value - a.value) / dx : 0f;
		}

		public float Evaluate(float time)
		{
			int n = m_keys.Count;
			if (n == 0) return 0f;
			if (time <= m_keys[0].time) return m_keys[0].value;
			if (time >= m_keys[n - 1].time) return m_keys[n - 1].value;
			int i = 1;
			while (m_keys[i].time < time) i++;
			Keyframe k0 = m_keys[i - 1], k1 = m_keys[i];
			float dt = k1.time - k0.time;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
			float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * m1;
		}
	}
}
