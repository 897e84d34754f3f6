/*
 * Base of a screen (form) kept on a FormManager's stack. The manager calls init when the form is
 * pushed, update each frame while it is on top, draw when it paints it, resume when the form above
 * it is popped and finish when it leaves the stack. A form reads and writes touch values as the
 * TouchValueAccessor of the surfaces while it is on top.
 */
using mySystem.surface;
using mySystem.ui;

namespace bririlin.unity.form
{
	public abstract class FormBase : TouchValueAccessor
	{
		/// <summary>Touch value type of a repeated choice; the choice's index is in the low 16 bits.</summary>
		public const int _SELECT_REPEAT = 0x100000;
		/// <summary>Touch value type of a page (scroll) position; the position is in the low 16 bits.</summary>
		public const int _PAGE_REPEAT = 0x110000;

		/// <summary>The form's id (AppData.FORMID_*).</summary>
		protected int id_;

		/// <summary>The manager whose stack the form was last put on.</summary>
		internal FormManager manager_;

		protected FormBase(int id)
		{
			id_ = id;
		}

		public int getId()
		{
			return id_;
		}

		/// <summary>Called when the form is put on the stack.</summary>
		public abstract bool init();

		/// <summary>Called every frame while the form is on top; true while it keeps running.</summary>
		public abstract bool update();

		public abstract void draw(Graphics g);

		/// <summary>Called when the form becomes the top again after the form above it was popped.</summary>
		public abstract bool resume();

		/// <summary>Called when the form leaves the stack.</summary>
		public abstract bool finish();

		public abstract int getTouchValue(int type, int index);

		public abstract void setTouchValue(int type, int value);

		/// <summary>Puts a form on top of this form's stack.</summary>
		public bool push(FormBase form)
		{
			return manager_.push(form);
		}

		/// <summary>Takes this form off its stack; false if it is not on it.</summary>
		public bool pop()
		{
			return manager_.remove(this);
		}

		public void setSoftLabel(string left, string right)
		{
			MyCanvas.getInstance().setSoftLabel(left, right);
		}
	}
}
