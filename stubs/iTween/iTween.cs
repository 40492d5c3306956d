// Stand-in for iTween, written from the game's calls: MoveTo, MoveBy, ScaleTo and PunchScale with Hashtables.
// Each call adds an iTween component to the target that, after "delay", changes its transform over "time" (or at
// "speed"), eased by "easetype", then sends "oncomplete" to "oncompletetarget" (default: the target) with
// "oncompleteparams", and removes itself. Looptype pingPong goes back and forth for ever, with no oncomplete.
// A new move (or scale) on an object stops the move (or scale) already running there.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInCirc, easeOutCirc, easeInOutCirc, easeInOutElastic }
	public enum LoopType { none, loop, pingPong }

	enum Kind { Move, MoveBy, Scale, PunchScale }

	Kind kind;
	Hashtable args;
	bool local, running, done, forward = true;
	float time, delay, elapsed;
	EaseType ease;
	LoopType loop;
	Vector3 start, end;

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchScale); }

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		bool moves = kind == Kind.Move || kind == Kind.MoveBy;
		foreach (iTween other in target.GetComponents<iTween>())
			if (!other.done && (other.kind == Kind.Move || other.kind == Kind.MoveBy) == moves)
			{
				other.done = true;
				Destroy(other);
			}
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
		tween.local = Flag(args, "islocal") || Flag(args, "isLocal");
		tween.time = Number(args, "time", 1f);
		tween.delay = Number(args, "delay", 0f);
		// A missing easetype gives linear in this stub, unlike iTween, whose default is
		// easeOutExpo; an easetype given as a string throws an InvalidCastException here, where
		// iTween also accepts the name.
		tween.ease = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.linear;
		// Looptype must be the enum here too, while iTween also accepts its name as a string.
		tween.loop = args.ContainsKey("looptype") ? (LoopType)args["looptype"] : LoopType.none;
	}

	static bool Flag(Hashtable args, string key) { return args.ContainsKey(key) && Convert.ToBoolean(args[key]); }
	static float Number(Hashtable args, string key, float otherwise) { return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : otherwise; }

	Vector3 Current
	{
		get
		{
			if (kind == Kind.Scale || kind == Kind.PunchScale)
				return transform.localScale;
			return local || kind == Kind.MoveBy ? transform.localPosition : transform.position;
		}
		set
		{
			if (kind == Kind.Scale || kind == Kind.PunchScale)
				transform.localScale = value;
			else if (local || kind == Kind.MoveBy)
				transform.localPosition = value;
			else
				transform.position = value;
		}
	}

	// The end value, read when the tween starts (after its delay): a Vector3 or a Transform, or x/y/z alone.
	Vector3 Target()
	{
		string key = kind == Kind.Scale ? "scale" : kind == Kind.Move ? "position" : "amount";
		object v = args.ContainsKey(key) ? args[key] : null;
		if (kind == Kind.MoveBy || kind == Kind.PunchScale)
			return v is Vector3 ? (Vector3)v : Vector3.zero;
		if (v is Transform)
			return kind == Kind.Scale ? ((Transform)v).localScale : local ? ((Transform)v).localPosition : ((Transform)v).position;
		if (v is Vector3)
			return (Vector3)v;
		Vector3 to = start;
		to.x = Number(args, "x", to.x);
		to.y = Number(args, "y", to.y);
		to.z = Number(args, "z", to.z);
		return to;
	}

	void Update()
	{
		if (done)
			return;
		elapsed += Time.deltaTime;
		if (!running)
		{
			if (elapsed < delay)
				return;
			running = true;
			elapsed -= delay;
			start = Current;
			end = kind == Kind.MoveBy ? start + Target() : Target();
			if (args.ContainsKey("speed") && kind != Kind.PunchScale)
			{
				float speed = Number(args, "speed", 0f);
				time = speed > 0f ? Vector3.Distance(start, end) / speed : 0f;
			}
		}
		float f = time > 0f ? elapsed / time : 1f;
		if (f < 1f)
		{
			Current = Value(forward ? f : 1f - f);
			return;
		}
		Current = Value(forward ? 1f : 0f);
		if (loop != LoopType.none)
		{
			elapsed = 0f;
			if (loop == LoopType.pingPong)
				forward = !forward;
			else
				Current = Value(0f);
			return;
		}
		done = true;
		Destroy(this);
		if (args.ContainsKey("oncomplete"))
		{
			GameObject receiver = args.ContainsKey("oncompletetarget") ? args["oncompletetarget"] as GameObject : gameObject;
			if (receiver != null)
				receiver.SendMessage((string)args["oncomplete"], args.ContainsKey("oncompleteparams") ? args["oncompleteparams"] : null, SendMessageOptions.DontRequireReceiver);
		}
	}

	Vector3 Value(float f)
	{
		// PunchScale here is a single sine arch, going from start out to start plus amount at half
		// time and back, whereas iTween shakes the object with a wave that dies down over the
		// time.
		if (kind == Kind.PunchScale)
			return start + end * Mathf.Sin(f * (float)Math.PI);
		return start + (end - start) * Ease(f);
	}

	float Ease(float t)
	{
		switch (ease)
		{
			case EaseType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
			case EaseType.easeOutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
			case EaseType.easeInOutCirc:
				return t < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f : (Mathf.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f) / 2f;
			case EaseType.easeInOutElastic:
				if (t <= 0f || t >= 1f)
					return t;
				float s = Mathf.Sin((20f * t - 11.125f) * 2f * (float)Math.PI / 4.5f);
				return t < 0.5f ? -(float)Math.Pow(2, 20 * t - 10) * s / 2f : (float)Math.Pow(2, -20 * t + 10) * s / 2f + 1f;
			default: return t;
		}
	}
}
