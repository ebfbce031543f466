// Stand-in for Unity's coroutine types (UnityEngine engine): Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, AsyncOperation.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_isDone;

		public bool isDone
		{
			get { return m_isDone; }
		}
	}

	// One running coroutine: steps its enumerator whenever what it last yielded is satisfied.
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		readonly IEnumerator routine;
		internal bool done;
		object waitObj;
		int readyFrame;
		float readyTime;
		bool endOfFrame;
		Coroutine waiter;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
		}

		internal void Stop()
		{
			if (!done)
			{
				done = true;
				owner.routines.Remove(this);
			}
		}

		internal bool ReadyAtEndOfFrame()
		{
			return !done && endOfFrame && Time.frameCount >= readyFrame;
		}

		internal bool Ready()
		{
			if (done || endOfFrame || Time.frameCount < readyFrame)
			{
				return false;
			}
			Coroutine nested = waitObj as Coroutine;
			if (nested != null)
			{
				return nested.done;
			}
			AsyncOperation op = waitObj as AsyncOperation;
			if (op != null)
			{
				return op.isDone;
			}
			WWW www = waitObj as WWW;
			if (www != null)
			{
				return www.isDone;
			}
			return Time.time >= readyTime;
		}

		// Runs the routine up to its next yield and records what it waits for.
		internal void Advance()
		{
			if (done)
			{
				return;
			}
			bool more;
			try
			{
				more = routine.MoveNext();
			}
			catch (Exception e)
			{
				Player.Report(e);
				more = false;
			}
			if (!more || !Object.IsAlive(owner))
			{
				Stop();
				if (waiter != null && waiter.Ready())
				{
					waiter.Advance();
				}
				return;
			}
			object y = routine.Current;
			waitObj = null;
			readyTime = 0f;
			endOfFrame = false;
			readyFrame = Time.frameCount + 1;
			WaitForSeconds wait = y as WaitForSeconds;
			IEnumerator inner = y as IEnumerator;
			if (wait != null)
			{
				readyTime = Time.time + wait.seconds;
			}
			else if (y is WaitForEndOfFrame)
			{
				endOfFrame = true;
				readyFrame = Player.inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
			}
			else if (inner != null)
			{
				y = owner.StartCoroutine(inner);
			}
			Coroutine nested = y as Coroutine;
			if (nested != null)
			{
				waitObj = nested;
				if (!nested.done)
				{
					nested.waiter = this;
					readyFrame = 0;
				}
			}
			else if (y is AsyncOperation || y is WWW)
			{
				waitObj = y;
			}
		}

		internal void ResumeAtEndOfFrame()
		{
			endOfFrame = false;
			Advance();
		}
	}
}
