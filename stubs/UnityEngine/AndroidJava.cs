// Stand-in for UnityEngine.AndroidJavaObject, AndroidJavaClass and AndroidJavaException, and for the
// Java classes the game reaches through them: com.unity3d.player.UnityPlayer (currentActivity), the
// studio plug-in's bririlin.android.ui.Dialog (native modal dialog: prints its text and answers with
// the host's queued answer), bririlin.android.util.Toast (prints "[Toast] text") and
// bririlin.android.licensing.LicenseChecker (always answers NOT licensed). Any other class name
// throws, as a missing Java class does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AndroidJavaException : Exception
	{
		internal AndroidJavaException(string message) : base(message)
		{
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		internal readonly string className_;
		internal readonly JavaObject instance_;

		public AndroidJavaObject(string className, params object[] args)
		{
			className_ = className;
			instance_ = JavaObject.create(className, args ?? new object[0]);
		}

		internal AndroidJavaObject(string className, JavaObject instance)
		{
			className_ = className;
			instance_ = instance;
		}

		public void Call(string methodName, params object[] args)
		{
			target().call(methodName, args ?? new object[0]);
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return (ReturnType)target().call(methodName, args ?? new object[0]);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			JavaObject.callStatic(className_, methodName, args ?? new object[0]);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			return (ReturnType)JavaObject.callStatic(className_, methodName, args ?? new object[0]);
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			return (FieldType)JavaObject.getStatic(className_, fieldName);
		}

		/// <summary>
		/// Empty in this stub, so nothing is released; in Unity, Dispose releases the Java
		/// reference that the object holds.
		/// </summary>
		public void Dispose()
		{
		}

		private JavaObject target()
		{
			if (instance_ == null)
			{
				throw new AndroidJavaException("java.lang.NullPointerException: no instance of " + className_);
			}
			return instance_;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, JavaObject.checkClass(className))
		{
		}
	}

	/// <summary>Base of the C# stand-ins for Java objects.</summary>
	internal abstract class JavaObject
	{
		private static readonly HashSet<string> classes_ = new HashSet<string>
		{
			"com.unity3d.player.UnityPlayer", "bririlin.android.ui.Dialog", "bririlin.android.util.Toast",
			"bririlin.android.licensing.LicenseChecker"
		};
		private static readonly JavaObject activity_ = new Activity();

		internal abstract object call(string method, object[] args);

		internal static JavaObject checkClass(string className)
		{
			if (!classes_.Contains(className))
			{
				throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
			}
			return null;
		}

		internal static JavaObject create(string className, object[] args)
		{
			checkClass(className);
			switch (className)
			{
				case "bririlin.android.ui.Dialog":
					return new Dialog((int)args[0], (string)args[1]);
				case "bririlin.android.licensing.LicenseChecker":
					return new LicenseChecker();
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: no public constructor of " + className);
		}

		internal static object callStatic(string className, string method, object[] args)
		{
			checkClass(className);
			if (className == "bririlin.android.util.Toast" && method == "show")
			{
				EngineHost.print("[Toast] " + args[0]);
				return null;
			}
			throw noMethod(className, method);
		}

		internal static object getStatic(string className, string field)
		{
			checkClass(className);
			if (className == "com.unity3d.player.UnityPlayer" && field == "currentActivity")
			{
				return new AndroidJavaObject("android.app.Activity", activity_);
			}
			throw new AndroidJavaException("java.lang.NoSuchFieldError: no static field '" + field + "' in " + className);
		}

		internal static AndroidJavaException noMethod(string className, string method)
		{
			return new AndroidJavaException("java.lang.NoSuchMethodError: no method with name='" + method + "' in " + className);
		}

		/// <summary>The game's activity: the game only passes it on.</summary>
		private sealed class Activity : JavaObject
		{
			internal override object call(string method, object[] args)
			{
				throw noMethod("android.app.Activity", method);
			}
		}

		/// <summary>
		/// Modal dialog: show() blocks on the device until a button is pressed and returns that
		/// button as the game's Dialog.BUTTON_* value. Types 0-2 (info, warning, error) have one
		/// OK button, 3 YES/NO, 4 YES/NO/CANCEL.
		/// </summary>
		private sealed class Dialog : JavaObject
		{
			private const int BUTTON_OK = 0x0001, BUTTON_CANCEL = 0x0002, BUTTON_YES = 0x0004, BUTTON_NO = 0x0008;
			private readonly int type_;
			private readonly string title_;
			private string text_ = string.Empty;

			internal Dialog(int type, string title)
			{
				type_ = type;
				title_ = title;
			}

			internal override object call(string method, object[] args)
			{
				switch (method)
				{
					case "setText":
						text_ = (string)args[0];
						return null;
					case "show":
						return show();
				}
				throw noMethod("bririlin.android.ui.Dialog", method);
			}

			private int show()
			{
				bool oneButton = type_ != 3 && type_ != 4;
				string answer = EngineHost.nextAnswer(oneButton);
				int result;
				if (oneButton)
				{
					result = BUTTON_OK;
				}
				else if (answer == "no")
				{
					result = BUTTON_NO;
				}
				else if (answer == "cancel" && type_ == 4)
				{
					result = BUTTON_CANCEL;
				}
				else
				{
					answer = "yes";
					result = BUTTON_YES;
				}
				EngineHost.print("[Dialog] " + title_ + ": " + text_.Replace("\n", "\\n") + " -> " + answer);
				return result;
			}
		}

		/// <summary>Google Play licence check: this build is never licensed.</summary>
		private sealed class LicenseChecker : JavaObject
		{
			private const int STATE_CHECKING = 0, STATE_RECEIVED = 1;
			private const int RESULT_DONT_ALLOW = 2;
			private const int RESPONSE_NOT_LICENSED = 1;
			private int state_ = STATE_CHECKING;

			internal override object call(string method, object[] args)
			{
				switch (method)
				{
					case "doCheck":
						state_ = STATE_RECEIVED;
						EngineHost.print("[LicenseChecker] not licensed");
						return null;
					case "getState":
						return state_;
					case "getResult":
						return RESULT_DONT_ALLOW;
					case "getResponseCode":
						return RESPONSE_NOT_LICENSED;
					case "getErrorCode":
						return string.Empty;
				}
				throw noMethod("bririlin.android.licensing.LicenseChecker", method);
			}
		}
	}
}
