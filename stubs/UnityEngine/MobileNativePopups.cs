// Stand-in for the "mobile native popups" plug-in (MNDialogResult, MNPopup, MobileNativeDialog,
// MobileNativeMessage, MobileNativeRateUs) and the event library it is built on
// (UnionAssets.FLE.EventDispatcher). A popup prints its title and text and, on the next frame (as the
// native callback would arrive), fires OnComplete with the answer the host queued (yes/no/cancel;
// yes when none; a one-button message is answered ok).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnionAssets.FLE
{
	public class EventDispatcher : MonoBehaviour
	{
		private readonly Dictionary<string, List<Action<object>>> listeners_ = new Dictionary<string, List<Action<object>>>();

		public void addEventListener(string eventName, Action handler)
		{
			addEventListener(eventName, data => handler());
		}

		public void addEventListener(string eventName, Action<object> handler)
		{
			List<Action<object>> list;
			if (!listeners_.TryGetValue(eventName, out list))
			{
				listeners_[eventName] = list = new List<Action<object>>();
			}
			list.Add(handler);
		}

		public void dispatch(string eventName)
		{
			dispatch(eventName, null);
		}

		/// <summary>Calls every listener of eventName with data.</summary>
		public void dispatch(string eventName, object data)
		{
			List<Action<object>> list;
			if (listeners_.TryGetValue(eventName, out list))
			{
				foreach (Action<object> handler in list.ToArray())
				{
					handler(data);
				}
			}
		}
	}
}

public enum MNDialogResult
{
	YES = 0,
	NO = 1,
	RATED = 2,
	REMIND = 3,
	DECLINED = 4
}

public class MNPopup : UnionAssets.FLE.EventDispatcher
{
	public string title;
	public string message;
}

public class MobileNativeDialog
{
	public event Action<MNDialogResult> OnComplete;

	public MobileNativeDialog(string title, string message, string yes, string no)
	{
		string answer = EngineHost.nextAnswer(false);
		MNDialogResult result = answer == "no" ? MNDialogResult.NO : MNDialogResult.YES;
		EngineHost.print("[Popup] " + title + ": " + message + " [" + yes + "/" + no + "] -> " + result);
		EngineHost.invokeNextFrame(() => OnComplete?.Invoke(result));
	}
}

public class MobileNativeMessage
{
	public event Action OnComplete;

	public MobileNativeMessage(string title, string message, string ok)
	{
		EngineHost.nextAnswer(true);
		EngineHost.print("[Popup] " + title + ": " + message + " [" + ok + "] -> ok");
		EngineHost.invokeNextFrame(() => OnComplete?.Invoke());
	}
}

public class MobileNativeRateUs
{
	public event Action<MNDialogResult> OnComplete;

	/// <summary>Answers: yes = rate, no = remind later, cancel = declined.</summary>
	public MobileNativeRateUs(string title, string message, string rate, string remind, string declined)
	{
		string answer = EngineHost.nextAnswer(false);
		MNDialogResult result = answer == "no" ? MNDialogResult.REMIND : (answer == "cancel" ? MNDialogResult.DECLINED : MNDialogResult.RATED);
		EngineHost.print("[Popup] " + title + ": " + message + " [" + rate + "/" + remind + "/" + declined + "] -> " + result);
		EngineHost.invokeNextFrame(() => OnComplete?.Invoke(result));
	}
}
