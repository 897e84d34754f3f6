/*
 * The game's form stack: the one FormManager of the app. Creating it also sets up the touch
 * surfaces (game view and pad), which the forms take from SurfaceManager in their init.
 */
using appli.surface;

namespace form
{
	public class FormManager : bririlin.unity.form.FormManager
	{
		private static FormManager instance_;

		private FormManager()
		{
		}

		public static FormManager getInstance()
		{
			if (instance_ == null)
			{
				instance_ = new FormManager();
				SurfaceManager.setup();
			}
			return instance_;
		}
	}
}
