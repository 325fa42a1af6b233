// Stand-in for the Unity engine's MonoBehaviour and coroutines: StartCoroutine runs to the first
// yield at once; null or any plain object waits a frame, WaitForSeconds, WaitForEndOfFrame, a
// ResourceRequest and a Coroutine wait as in the engine.
using System.Collections;
using System.Linq;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awake, started;

		public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine((IEnumerator)Engine.FindMethod(GetType(), methodName).Invoke(this, null), methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var coroutine = new Coroutine(this, routine, methodName);
			Engine.routines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public void StopCoroutine(string methodName)
		{
			Engine.routines.RemoveAll(r => r.owner == this && r.methodName == methodName);
		}

		public void StopAllCoroutines()
		{
			Engine.routines.RemoveAll(r => r.owner == this);
		}
	}

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		readonly IEnumerator routine;
		int resumeFrame;
		float resumeTime;
		bool endOfFrame;
		Coroutine waitingOn;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
		}

		internal bool Done => !Engine.routines.Contains(this);

		internal bool Ready(bool atEndOfFrame)
		{
			return !Done && endOfFrame == atEndOfFrame && waitingOn == null
				&& Engine.frameCount >= resumeFrame && Time.time + 0.0001f >= resumeTime;
		}

		internal void Step()
		{
			bool more;
			try
			{
				more = routine.MoveNext();
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (Done)
			{
				return;
			}
			if (!more)
			{
				Engine.routines.Remove(this);
				foreach (Coroutine waiting in Engine.routines.Where(r => r.waitingOn == this).ToArray())
				{
					waiting.waitingOn = null;
					waiting.Step();
				}
				return;
			}
			object current = routine.Current;
			resumeFrame = Engine.frameCount + 1;
			resumeTime = 0f;
			endOfFrame = current is WaitForEndOfFrame;
			waitingOn = current is Coroutine c && !c.Done ? c : null;
			// A WaitForEndOfFrame yielded while Frame is running resumes at the end of that same
			// frame, as in Unity; one yielded between frames, such as from a test call, resumes at
			// the end of the next Frame.
			if (endOfFrame && Engine.inFrame)
			{
				resumeFrame = Engine.frameCount;
			}
			if (current is WaitForSeconds wait)
			{
				resumeTime = Time.time + wait.seconds;
			}
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame
	{
	}
}
