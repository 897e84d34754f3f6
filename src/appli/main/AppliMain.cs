/*
 * The concrete application. Start registers the instance, then base.Start calls start, which shows
 * the boot form on MyCanvas; if that fails, the error is logged and reported in an info dialog.
 * resume passes through to the canvas process and swallows any exception.
 */
using System;
using mySystem.ui;
using mySystem.util;
using bririlin.unity.form;
using form;
using appli.resource;

namespace appli.main
{
public class AppliMain : bririlin.unity.ui.IApplication
{
	private MyCanvas gc_;
	private AppData ap_;
	
	protected override void Start() {
		// Has to come before base.Start so that getCurrentApp is already set when start runs.
		init(this);
		base.Start();
	}

	protected override void start() {
		try {
			gc_ = MyCanvas.getInstance();
			mySystem.common.Config.init(getSourceURL());
			ap_ = AppData.getInstance();
			
			Display.setCurrent(gc_);
			form.FormManager fm = form.FormManager.getInstance();
			fm.changeCurrentForm(gc_.forms_[AppData.FORMID_BOOT]);
		} catch (Exception ex) {
			if (ap_ != null) ap_.addLog(ex.ToString());
			Dialog d = new Dialog(Dialog.DIALOG_INFO, "错误");
			d.setText("发生了错误");
			d.show();
			
			if (AppData.DEBUG_PRINT) Log.println(ex);
		}
	}
	
	protected override void main() {
	}
	
	public void resume() {
		try {
			gc_.getMyProcess().resume();
		} catch (Exception ex) {
			if (AppData.DEBUG_PRINT) Console.WriteLine(ex.StackTrace);
		}
	}

	public override bririlin.unity.form.FormManager getFormManager() {
		return form.FormManager.getInstance();
	}
}
}//namespace appli.main
