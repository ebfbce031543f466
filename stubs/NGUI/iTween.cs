// Stand-in for the iTween tweening library: a component on the target moves, scales or shakes it over "time", frame by frame; paths are Catmull-Rom curves through their points.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Only time, easetype, looptype, islocal, x, y, z, position and scale are read from the argument
/// table, unlike iTween, which also honours keys such as delay, speed and the completion callbacks.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		spring,
		bounce,
		easeInBack,
		easeOutExpo,
	}

	/// <summary>
	/// iTween also has a pingPong loop type; only none and loop exist here.
	/// </summary>
	public enum LoopType
	{
		none,
		loop,
	}

	enum Kind
	{
		Move,
		Scale,
		Shake,
	}

	static System.Random sRandom = new System.Random();

	Kind mKind;
	bool mLocal;
	float mTime = 1f;
	float mElapsed;
	bool mDone;
	EaseType mEase = EaseType.easeOutExpo;
	LoopType mLoop = LoopType.none;
	Vector3 mFrom;
	Vector3 mTo;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		bool local = IsLocal(args);
		Vector3 from = GetPosition(target.transform, local);
		Launch(target, Kind.Move, local, from, Goal(from, args, "position"), args);
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, Hash("position", position, "time", time));
	}

	public static void MoveFrom(GameObject target, Hashtable args)
	{
		bool local = IsLocal(args);
		Vector3 to = GetPosition(target.transform, local);
		Vector3 from = Goal(to, args, "position");
		SetPosition(target.transform, local, from);
		Launch(target, Kind.Move, local, from, to, args);
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		Launch(target, Kind.Scale, true, target.transform.localScale, scale, Hash("time", time));
	}

	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		Vector3 to = target.transform.localScale;
		Vector3 from = Goal(to, args, "scale");
		target.transform.localScale = from;
		Launch(target, Kind.Scale, true, from, to, args);
	}

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Kind.Shake, false, target.transform.position, amount, Hash("time", time));
	}

	public static void PutOnPath(GameObject target, Vector3[] path, float percent)
	{
		target.transform.position = PointOnPath(path, percent);
	}

	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		if (path.Length == 1)
		{
			return path[0];
		}
		int last = path.Length - 1;
		Vector3[] pts = new Vector3[path.Length + 2];
		Array.Copy(path, 0, pts, 1, path.Length);
		pts[0] = path[0] + (path[0] - path[1]);
		pts[pts.Length - 1] = path[last] + (path[last] - path[last - 1]);
		int sections = pts.Length - 3;
		int cur = Math.Max(0, Math.Min((int)Math.Floor(percent * sections), sections - 1));
		float u = percent * sections - cur;
		Vector3 a = pts[cur];
		Vector3 b = pts[cur + 1];
		Vector3 c = pts[cur + 2];
		Vector3 d = pts[cur + 3];
		return ((d - a + (b - c) * 3f) * (u * u * u) + (a * 2f - b * 5f + c * 4f - d) * (u * u) + (c - a) * u + b * 2f) * 0.5f;
	}

	public static float PathLength(Vector3[] path)
	{
		float length = 0f;
		int steps = path.Length * 20;
		Vector3 prev = PointOnPath(path, 0f);
		for (int i = 1; i <= steps; i++)
		{
			Vector3 next = PointOnPath(path, (float)i / steps);
			length += Vector3.Distance(prev, next);
			prev = next;
		}
		return length;
	}

	public static void LookUpdate(GameObject target, Vector3 looktarget, float time)
	{
		Transform t = target.transform;
		Vector3 dir = looktarget - t.position;
		float flat = (float)Math.Sqrt(dir.x * dir.x + dir.z * dir.z);
		if (flat == 0f && dir.y == 0f)
		{
			return;
		}
		float pitch = (float)(-Math.Atan2(dir.y, flat) * 180.0 / Math.PI);
		float yaw = (float)(Math.Atan2(dir.x, dir.z) * 180.0 / Math.PI);
		float f = (time > 0f) ? Math.Min(1f, Time.deltaTime / time) : 1f;
		Vector3 cur = t.localEulerAngles;
		t.localEulerAngles = new Vector3(LerpAngle(cur.x, pitch, f), LerpAngle(cur.y, yaw, f), LerpAngle(cur.z, 0f, f));
	}

	void Update()
	{
		if (mDone)
		{
			return;
		}
		mElapsed += Time.deltaTime;
		if (mTime > 0f && mElapsed < mTime)
		{
			Apply(mElapsed / mTime);
			return;
		}
		if (mLoop == LoopType.loop && mTime > 0f)
		{
			mElapsed = mElapsed % mTime;
			Apply(mElapsed / mTime);
			return;
		}
		Apply(1f);
		mDone = true;
		Destroy(this);
	}

	void Apply(float percent)
	{
		if (mKind == Kind.Shake)
		{
			Vector3 pos = mFrom;
			if (percent < 1f)
			{
				float left = 1f - percent;
				pos = mFrom + new Vector3(Shake(mTo.x * left), Shake(mTo.y * left), Shake(mTo.z * left));
			}
			transform.position = pos;
			return;
		}
		float e = Ease(mEase, percent);
		Vector3 v = mFrom + (mTo - mFrom) * e;
		if (mKind == Kind.Scale)
		{
			transform.localScale = v;
		}
		else
		{
			SetPosition(transform, mLocal, v);
		}
	}

	static void Launch(GameObject target, Kind kind, bool local, Vector3 from, Vector3 to, Hashtable args)
	{
		iTween[] running = target.GetComponents<iTween>();
		for (int i = 0; i < running.Length; i++)
		{
			if (running[i].mKind == kind && !running[i].mDone)
			{
				running[i].mDone = true;
				Destroy(running[i]);
			}
		}
		iTween tween = target.AddComponent<iTween>();
		tween.mKind = kind;
		tween.mLocal = local;
		tween.mFrom = from;
		tween.mTo = to;
		if (args.Contains("time"))
		{
			tween.mTime = Convert.ToSingle(args["time"]);
		}
		if (args.Contains("easetype"))
		{
			tween.mEase = (EaseType)args["easetype"];
		}
		if (args.Contains("looptype"))
		{
			tween.mLoop = (LoopType)args["looptype"];
		}
	}

	static bool IsLocal(Hashtable args)
	{
		return args.Contains("islocal") && (bool)args["islocal"];
	}

	static Vector3 Goal(Vector3 current, Hashtable args, string whole)
	{
		Vector3 v = args.Contains(whole) ? (Vector3)args[whole] : current;
		float x = args.Contains("x") ? Convert.ToSingle(args["x"]) : v.x;
		float y = args.Contains("y") ? Convert.ToSingle(args["y"]) : v.y;
		float z = args.Contains("z") ? Convert.ToSingle(args["z"]) : v.z;
		return new Vector3(x, y, z);
	}

	static Vector3 GetPosition(Transform t, bool local)
	{
		return local ? t.localPosition : t.position;
	}

	static void SetPosition(Transform t, bool local, Vector3 v)
	{
		if (local)
		{
			t.localPosition = v;
		}
		else
		{
			t.position = v;
		}
	}

	static float Ease(EaseType ease, float t)
	{
		switch (ease)
		{
			case EaseType.linear:
				return t;
			// Spring here is a damped cosine that settles at 1, not iTween's own spring curve, so
			// the overshoot has a different shape.
			case EaseType.spring:
				return 1f - (float)(Math.Cos(t * Math.PI * 2.5) * Math.Exp(-6.0 * t));
			case EaseType.easeInBack:
				return t * t * (2.70158f * t - 1.70158f);
			case EaseType.bounce:
				if (t < 1f / 2.75f)
				{
					return 7.5625f * t * t;
				}
				if (t < 2f / 2.75f)
				{
					t -= 1.5f / 2.75f;
					return 7.5625f * t * t + 0.75f;
				}
				if (t < 2.5f / 2.75f)
				{
					t -= 2.25f / 2.75f;
					return 7.5625f * t * t + 0.9375f;
				}
				t -= 2.625f / 2.75f;
				return 7.5625f * t * t + 0.984375f;
			default:
				return (t >= 1f) ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t);
		}
	}

	static float Shake(float amount)
	{
		return (float)(sRandom.NextDouble() * 2.0 - 1.0) * amount;
	}

	static float LerpAngle(float from, float to, float f)
	{
		float delta = ((to - from) % 360f + 540f) % 360f - 180f;
		return from + delta * f;
	}
}
