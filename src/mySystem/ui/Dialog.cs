/*
 * Wraps a native message box. The constructor translates the title and stores Yes, No and Cancel
 * callbacks, which default to no-ops, and setText fills in the message. show builds the Android
 * bririlin.android.ui.Dialog object, takes the BUTTON_ code its show call returns, and runs the
 * matching callback. The nested DialogThread instead shows the box modeless on its next Update; it
 * maps the native close result into result_ and clears open_, which the async coroutine waits on.
 */
using bririlin.unity.ui;
using mySystem.surface;
using mySystem.util;
using UnityEngine;

namespace mySystem.ui
{

	public class Dialog
	{
		/// <summary>
		/// Dialog types. They decide the button set and whether a positive answer maps to BUTTON_OK
		/// or BUTTON_YES.
		/// </summary>
		public static readonly int DIALOG_INFO = 0;
		public static readonly int DIALOG_WARNING = 1;
		public static readonly int DIALOG_ERROR = 2;
		public static readonly int DIALOG_YESNO = 3;
		public static readonly int DIALOG_YESNOCANCEL = 4;

		/// <summary>
		/// Result codes, each a distinct bit; -1 means no answer yet.
		/// </summary>
		public static readonly int BUTTON_OK = 0x0001;
		public static readonly int BUTTON_CANCEL = 0x0002;
		public static readonly int BUTTON_YES = 0x0004;
		public static readonly int BUTTON_NO = 0x0008;
		
		// ========================================================================================================

		private Font font_;
		private string title_;
		private string msg_;
		private int background_;
		private int type_;

		// ○DialogThreadに情報を共有（送る）
		private bool open_;
		/// <summary>
		/// Holds a BUTTON_ code, or -1 while the dialog is unanswered.
		/// </summary>
		private int result_;
		private string url_;
		public int id_; /* 識別コード */

		private System.Action onYes;
		private System.Action onNo;
		private System.Action onCancel;

		public Dialog(int type, string title) : this(type, title, () => { }, () => { }, () => { })
		{
		}

		public Dialog(int type, string title, System.Action onYes) : this(type, title, onYes, () => { }, () => { })
		{
		}

		public Dialog(int type, string title, System.Action onYes, System.Action onNo) : this(type, title, onYes, onNo, () => { })
		{
		}

		public Dialog(int type, string title, System.Action onYes, System.Action onNo, System.Action onCancel)
		{
			type_ = type;
			title_ = Language.translateText(title);
			font_ = new Font();
			msg_ = string.Empty;
			background_ = Graphics.getColorOfName(Graphics.BLACK);

            this.onYes = onYes;
            this.onNo = onNo;
            this.onCancel = onCancel;

			result_ = -1;
        }

		public void setFont(Font f)
		{
			font_ = f;
		}

		/// <summary>
		/// A tab splits the message from a trailing part, which is kept in url_. Only the first
		/// part is translated and has "&lt;br&gt;" turned into newlines. Without a tab, url_ is
		/// reset to null.
		/// </summary>
		public void setText(string msg)
		{
			string[] mc = StringUtil.split(msg, "\t");
			msg_ = Language.translateText(mc[0]);
			msg_ = StringUtil.replace(msg_, "<br>", "\n");
			url_ = null;
            if (1 < mc.Length) url_ = mc[1];
		}
		
		public void setBackground(int c)
		{
			background_ = c;
		}

		public void setSoftLabel(int key, string label)
		{
		}
		
		/// <summary>
		/// OK and YES both run onYes. A result of -1 or any other code runs no callback. The Java
		/// object is disposed when the using block ends.
		/// </summary>
		public int show()
		{
			// Android側のDialog作成
			using (AndroidJavaObject dialog = new AndroidJavaObject("bririlin.android.ui.Dialog", type_, title_)) {
				dialog.Call("setText", msg_);
				result_ = dialog.Call<int>("show");
			}
			if (result_ == BUTTON_YES || result_ == BUTTON_OK) { if (onYes != null) onYes(); }
			else if (result_ == BUTTON_NO) { if (onNo != null) onNo(); }
			else if (result_ == BUTTON_CANCEL) { if (onCancel != null) onCancel(); }
			return result_;
		}

		/// <summary>
		/// Yields once per frame while open_ stays true, so a coroutine running it ends after a
		/// close handler clears open_.
		/// </summary>
		private System.Collections.IEnumerator async()
		{
			while (open_)
			{
				IApplication.sleep(1);

				// そのフレームの終わりから次のフレームの始まりまで停止
				yield return null;
			}
		}

		public int getType()
		{
			return type_;
		}

		public void setResult(int result)
		{
			result_ = result;
		}

		public void setOpen(bool open)
		{
			open_ = open;
		}

		public string getTitle()
		{
			return title_;
		}

		public string getMsg()
		{
			return msg_;
		}

		public int getResult()
		{
			return result_;
		}



		// ========================================================================================================
		private class DialogThread : MonoBehaviour
		{
			private Dialog dialog_;
			private int type_;
			private bool show_;

			void Start()
			{
			}

			void Update()
			{
				// show_ is cleared before showing, so each showModeless call creates the box only
				// once.
				if (show_)
				{
					show_ = false;
					_showModeless();
				}
			}

			// 表示
			public void showModeless(Dialog dialog)
			{
				// Resets the result and marks the dialog open before setting show_, so the native
				// box appears on the next Update.
				dialog_ = dialog;
				type_ = dialog.getType();
				dialog_.setResult(-1);
				dialog_.setOpen(true);
				show_ = true;
            }
			
			/**
			 * MessageClose時イベントハンドラ
			 */
			void onMessageClose()
			{
				int ret;
				// A single-button close counts as BUTTON_OK for the info, warning and error types,
				// and as BUTTON_YES for the others.
				if (type_ == DIALOG_INFO || type_ == DIALOG_WARNING || type_ == DIALOG_ERROR) { ret = BUTTON_OK; }
				else { ret = BUTTON_YES; }
				dialog_.setResult(ret);
				dialog_.setOpen(false);
				Log.println("关闭了");
			}

			/**
			 * DialogClose時イベントハンドラ
			 */
			void onDialogClose(MNDialogResult result)
			{
				// Native results other than YES and NO leave ret at -1.
				int ret = -1;
				switch (result)
				{
					case MNDialogResult.YES:
						if (type_ == DIALOG_INFO || type_ == DIALOG_WARNING || type_ == DIALOG_ERROR) { ret = BUTTON_OK; }
						else { ret = BUTTON_YES; }
                        break;
					case MNDialogResult.NO:
						ret = BUTTON_NO;
						break;
				}
				dialog_.setResult(ret);
				dialog_.setOpen(false);
				Log.println("关闭了");
            }
			
			/**
			 * RatePopUpClose時イベントハンドラ
			 */
			void onRatePopUpClose(MNDialogResult result)
			{
				// RATED maps like YES, REMIND maps to BUTTON_NO and DECLINED maps to
				// BUTTON_CANCEL; any other result leaves -1.
				int ret = -1;
				switch (result)
				{
					case MNDialogResult.RATED:
						if (type_ == DIALOG_INFO || type_ == DIALOG_WARNING || type_ == DIALOG_ERROR) { ret = BUTTON_OK; }
						else { ret = BUTTON_YES; }
						break;
					case MNDialogResult.REMIND:
						ret = BUTTON_NO;
						break;
					case MNDialogResult.DECLINED:
						ret = BUTTON_CANCEL;
						break;
				}
				dialog_.setResult(ret);
				dialog_.setOpen(false);
				Log.println("关闭了");
			}
			
			private void _showModeless()
			{
				IApplication app = IApplication.getCurrentApp();
				string[] btns = null;
				// type_ must be one of the five DIALOG_ constants. Any other value leaves btns
				// null, and the Length check below then throws NullReferenceException.
				if (type_ == DIALOG_INFO)
				{
					btns = new string[]{"OK"};
				}
				else if (type_ == DIALOG_WARNING)
				{
					btns = new string[]{"OK"};
				}
				else if (type_ == DIALOG_ERROR)
				{
					btns = new string[]{"OK"};
				}
				else if (type_ == DIALOG_YESNO)
				{
					btns = new string[]{"YES", "NO"};
				}
				else if (type_ == DIALOG_YESNOCANCEL)
				{
					btns = new string[]{"YES", "NO", "CANCEL"};
				}

				string title = dialog_.getTitle();
				string msg = dialog_.getMsg();
				// The button count picks the native popup. On completion, the close handler runs
				// first, and then the component's game object is destroyed.
				if (btns.Length == 1)
				{
					MobileNativeMessage nativeMessage = new MobileNativeMessage(title, msg, btns[0]);
					nativeMessage.OnComplete += onMessageClose;
					nativeMessage.OnComplete += () => {
						GameObject.Destroy(gameObject);
                    };
                }
				else if (btns.Length == 2)
				{
					MobileNativeDialog nativeDialog = new MobileNativeDialog(title, msg, btns[0], btns[1]);
                    nativeDialog.OnComplete += onDialogClose;
                    nativeDialog.OnComplete += (result) => {
						GameObject.Destroy(gameObject); };
				}
				else if (btns.Length == 3)
				{
					MobileNativeRateUs nativeRateUs = new MobileNativeRateUs(title, msg, btns[0], btns[1], btns[2]);
					nativeRateUs.OnComplete += onRatePopUpClose;
					nativeRateUs.OnComplete += (result) => {
						GameObject.Destroy(gameObject); };
				}

			}
		}

	}

}
