/*
 * The stack of forms (index 0 the bottom, the last the top). Each frame execute runs the touch
 * surfaces, folds the keys, updates the top form and paints. Pushes, pops and changes take effect
 * at once; the form that asked keeps running to the end of its update. Painting draws only the top
 * form, or every form from the bottom when drawAllForms was asked for this frame or the stack
 * changed since the last paint (forms left below a pop-up then show through it).
 */
using System.Collections.Generic;
using bririlin.unity.ui;
using mySystem.surface;
using mySystem.ui;

namespace bririlin.unity.form
{
	public class FormManager
	{
		private List<FormBase> forms_ = new List<FormBase>();
		/// <summary>The form being updated or drawn, null between them.</summary>
		private FormBase current_;
		private bool drawAll_;
		/// <summary>Set while the termination dialog is up, and for good once the app quits.</summary>
		private bool pause_;

		/// <summary>Replaces every form on the stack by the given one.</summary>
		public void changeCurrentForm(FormBase form)
		{
			removeAllForms();
			push(form);
		}

		/// <summary>Puts the form on top and initialises it; false if it is already on the stack.</summary>
		public bool push(FormBase form)
		{
			if (forms_.Contains(form))
			{
				return false;
			}
			forms_.Add(form);
			form.manager_ = this;
			drawAll_ = true;
			form.init();
			return true;
		}

		/// <summary>Takes the top form off; false if the stack is empty.</summary>
		public bool pop()
		{
			FormBase top = getTopForm();
			return top != null && remove(top);
		}

		/// <summary>Takes the form off the stack and finishes it; the new top is resumed.</summary>
		internal bool remove(FormBase form)
		{
			int index = forms_.IndexOf(form);
			if (index < 0)
			{
				return false;
			}
			forms_.RemoveAt(index);
			drawAll_ = true;
			form.finish();
			if (index == forms_.Count && forms_.Count > 0)
			{
				getTopForm().resume();
			}
			return true;
		}

		/// <summary>Finishes and takes off every form, top first.</summary>
		public void removeAllForms()
		{
			while (forms_.Count > 0)
			{
				FormBase form = forms_[forms_.Count - 1];
				forms_.RemoveAt(forms_.Count - 1);
				form.finish();
			}
			drawAll_ = true;
		}

		public FormBase getTopForm()
		{
			return forms_.Count > 0 ? forms_[forms_.Count - 1] : null;
		}

		/// <summary>The form being updated or drawn; the top form at other times.</summary>
		public FormBase getCurrentForm()
		{
			return current_ != null ? current_ : getTopForm();
		}

		/// <summary>The form at the index, 0 being the bottom.</summary>
		public FormBase getForm(int index)
		{
			return forms_[index];
		}

		public int getFormsNum()
		{
			return forms_.Count;
		}

		/// <summary>Makes this frame's paint draw every form from the bottom.</summary>
		public void drawAllForms()
		{
			drawAll_ = true;
		}

		public bool isPause()
		{
			return pause_;
		}

		/// <summary>One frame: touch, keys, update of the top form, paint.</summary>
		public void execute()
		{
			MyCanvas canvas = MyCanvas.getInstance();
			SurfaceManagerBase surfaces = canvas.getSurfaceManager();
			if (!pause_)
			{
				if (surfaces != null)
				{
					surfaces.processTouch();
				}
				canvas.decideKeyState();
				FormBase top = getTopForm();
				if (top != null)
				{
					current_ = top;
					try
					{
						top.update();
					}
					finally
					{
						current_ = null;
					}
				}
			}
			Graphics g = canvas.beginPaint();
			if (surfaces != null)
			{
				surfaces.draw(g);
				surfaces.drawComponents(g);
			}
			else
			{
				draw(g);
			}
			canvas.endPaint(g);
			drawAll_ = false;
		}

		/// <summary>Draws the top form, or all forms bottom first (see drawAllForms).</summary>
		public void draw(Graphics g)
		{
			int first = drawAll_ || forms_.Count == 0 ? 0 : forms_.Count - 1;
			try
			{
				for (int i = first; i < forms_.Count; i++)
				{
					current_ = forms_[i];
					current_.draw(g);
				}
			}
			finally
			{
				current_ = null;
			}
		}

		/// <summary>The back key with no back soft label: asks whether to quit and quits on yes.</summary>
		public void showTerminationDialog()
		{
			pause_ = true;
			Dialog dialog = new Dialog(Dialog.DIALOG_YESNO, "确认");
			dialog.setText("要结束游戏吗？");
			if (dialog.show() == Dialog.BUTTON_YES)
			{
				IApplication.getCurrentApp().terminate();
				return;
			}
			pause_ = false;
		}
	}
}
