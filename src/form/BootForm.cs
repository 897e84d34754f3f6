/*
 * Runs the boot screen as a per-frame state machine. `init` restores or creates the system record
 * store and settings, reconciles the stored version, then starts at `STATE_FADE_IN`. `run` then
 * fades in, sends a registration request, loads every resource archive into `AppData` via `load`,
 * and finally hands control to the title form. Any failing step stores the exception in `e_` and a
 * message in `error_`, then moves to `STATE_ERROR`, which shows a dialog and removes all forms
 * once it is answered. `state_`, `frame_` and the error fields are shared between `run`, `draw`
 * and `changeState`.
 */
using System;

using appli.resource;
using appli.script;
using form;
using bririlin.unity.form;
using mySystem.io;
using mySystem.lib.graphics;
using mySystem.ui;
using mySystem.util;
using mySystem.common;

namespace form
{
	/**
	 * BootForm
	 */
	public class BootForm : MyFormBase
	{
		/// <summary>
		/// State codes read by `run` and `draw`. They also index the rows of `softLabels_`, so each
		/// value must stay within 0–5.
		/// </summary>
		private static readonly int STATE_FADE_IN = 0;
		private static readonly int STATE_BOOT = 1;
		private static readonly int STATE_LOAD = 2;
		private static readonly int STATE_REGIST = 3;
		private static readonly int STATE_ERROR = 4;
		private static readonly int STATE_FINISH = 5;
		
		/// <summary>
		/// One row per state code, holding the left and right indexes into `AppData.softLabels_`.
		/// Every row is `SOFT_NONE`, so no state on this screen shows soft-key labels. Rows must
		/// stay in the same order as the state codes.
		/// </summary>
		private static readonly int[][] softLabels_ = {
			new int[]{appli.resource.AppData.SOFT_NONE, appli.resource.AppData.SOFT_NONE},
			new int[]{appli.resource.AppData.SOFT_NONE, appli.resource.AppData.SOFT_NONE},
			new int[]{appli.resource.AppData.SOFT_NONE, appli.resource.AppData.SOFT_NONE},
			new int[]{appli.resource.AppData.SOFT_NONE, appli.resource.AppData.SOFT_NONE},
			new int[]{appli.resource.AppData.SOFT_NONE, appli.resource.AppData.SOFT_NONE},
			new int[]{appli.resource.AppData.SOFT_NONE, appli.resource.AppData.SOFT_NONE},
		};

		/// <summary>
		/// `state_` is the current state. `changeState` resets `frame_` to 0, and `FADE_IN` uses it
		/// as the frame counter that drives the fill colour in `draw`.
		/// </summary>
		private int state_;
		private int frame_;
		/// <summary>
		/// Incremented before most table groups in `load`. On a load failure in debug builds its
		/// value appears in the dialog, which helps locate the failing group. Not every group
		/// increments it, so it is not an exact index into `scr.inf`.
		/// </summary>
		public int loadCnt_;

		/// <summary>
		/// `regist_` receives the bytes returned by `cgiRegist`. `error_` is the text shown by the
		/// error dialog.
		/// </summary>
		private byte[] regist_;
		private string error_;

		/// <summary>
		/// Cleared in the `finally` of `run` on every return path. `load`'s failure path joins it
		/// only if it is non-null.
		/// </summary>
		private System.Threading.Thread th_;
		/// <summary>
		/// Exception from the last failed step. It is passed to `SpForm` when `KEY_SHA` is held as
		/// the error dialog closes.
		/// </summary>
		private System.Exception e_;
		/// <summary>
		/// Non-null once the platform dialog has been shown. Later error-state frames then poll its
		/// result instead of building another dialog.
		/// </summary>
		private Dialog sysDialog_;
		private appli.resource.AppData ap_ { get { return apdat_; } }
		
		/**
         * BootForm
         */
		public BootForm() : base(appli.resource.AppData.FORMID_BOOT)
		{
		}
	
		/**
         * 初期化処理
         */
		public override bool init()
		{
			// The base form is initialised before any `AppData` access below.
			base.init();
			
			//app settings
			if (!apdat_.loadSystem())
			{
				initApp();
            }

			// sound
			if (ap_.sndManager != null)
				ap_.sndManager.removeAllElement();
	        // player
	        ap_.player = new appli.obj.Player();
	        // setting
			if (ap_.loadSettingData()) {
				// version check
				if (appli.resource.AppData.APPLI_VERSION != ap_.systemSettingInfo_[appli.resource.AppData.SYSTEM_VERSION_INFO]) {
					// Resource versions are looked up by the last two decimal digits of each app
					// version. For example, stored 103 and current 104 read table entries 3 and 4,
					// and only a difference between those entries forces `FIRST_BOOT_CHECK` back
					// to `NO`.
					int oldResVersion = appli.resource.AppData.APPLI_VERSION_RESOURCE[ap_.systemSettingInfo_[appli.resource.AppData.SYSTEM_VERSION_INFO] % 100];
					int newResVersion = appli.resource.AppData.APPLI_VERSION_RESOURCE[appli.resource.AppData.APPLI_VERSION % 100];
					if (oldResVersion != newResVersion) {
						// リソースバージョンが変わるので、重起動へ
						ap_.systemSettingInfo_[appli.resource.AppData.SYSTEM_FIRST_BOOT_CHECK] = appli.resource.AppData.NO;
                    }
					// Stores the current version and saves it, so this comparison runs once per
					// version change.
					ap_.systemSettingInfo_[appli.resource.AppData.SYSTEM_VERSION_INFO] = appli.resource.AppData.APPLI_VERSION;
					ap_.saveSettingData();
				}
			} else {
				// No stored settings were found, so defaults are created and persisted
				// immediately.
				ap_.initSystemInfo();
				ap_.saveSettingData();
			}
	        
			// Starts the state machine at frame 0. The error fields and `bv` are cleared so a
			// repeated `init` does not reuse an earlier error dialog.
			changeState(STATE_FADE_IN);
	        error_ = null;
	        regist_ = null;
	        bv = null;

	        return true;
		}

		/**
         * 更新処理
         */
		public override bool update()
		{
			// Each frame advances the state machine through `run`. Its result is returned as the
			// update result.
			base.update();
	        return run();
        }

	    /**
         * 描画処理
         */
	    public override void draw(Graphics g)
		{
			base.draw(g);
			
			if (state_==STATE_FADE_IN) 
			{
				// During fade-in, the grey level is eased from `frame_`, which `run` advances from
				// 1 to 10 before leaving this state.
				int alpha = mySystem.graph.Graph.easing(0, 255, 10, frame_, 80);
				g.setColor(alpha, alpha, alpha);
				g.fillRect(0, 0, view_.getGameWidth(), view_.getGameHeight());
			}
			else {
				// Every other state fills the whole game area in solid white.
				int alpha = 255;
				g.setColor(alpha, alpha, alpha);
				g.fillRect(0, 0, view_.getGameWidth(), view_.getGameHeight());
			}
		}
			
		/**
         * 再開処理
         */
		public override bool resume() {
			base.resume();
            return true;
        }
	
		/**
         * 終了処理
         */
		public override bool finish() {
			base.finish();
			return true;
		}
		
		/**
         * 処理を実行します。
		 * @return true：まだ処理が続いている、false：すべて終了
         */
		public bool run()
		{
	        // The outer `try` exists only so the `finally` clears `th_` however `run` returns.
	        try {
		        // 読み込み
				if(state_==STATE_BOOT)
				{
			        try {
			        	// バージョン情報の更新
			            if (apdat_.sysSave_.ints[appli.resource.AppData.SYSSAVEI_VER] < appli.resource.AppData.APPLI_VERSION) {
			                apdat_.sysSave_.ints[appli.resource.AppData.SYSSAVEI_VER] = appli.resource.AppData.APPLI_VERSION;
			                apdat_.saveSystem();
			            }
						// 時間経過後に登録ボタンが押されるのを防ぐ為、
						// ここで登録待ち時間を減らす
						// 副作用を考えて-1ずつ減らす
						apdat_.sysSave_.ints[appli.resource.AppData.SYSSAVEI_REGIST_WAIT]--;
						// Saving right after the decrement keeps it persisted even if a later step
						// fails.
						apdat_.saveSystem();
						changeState(STATE_FADE_IN);
			        }
			        catch (Exception e) {
						if (Config.PRINT) {
		            		Log.println(e);}
		            	e_ = e;
		                error_ = "読み込みに失敗しました。";
						changeState(STATE_ERROR);
			        }
				}
				else if (state_==STATE_FADE_IN) 
				{
					// Pre-increment: calls 1 to 10 only count. On the 11th call `frame_` is
					// clamped to 10 and the state moves to `REGIST`, whose `changeState` then
					// resets `frame_` to 0.
					if (++frame_>10) {
						frame_ = 10;
						changeState(STATE_REGIST);
					}
				}
				else if (state_==STATE_REGIST) 
				{
					try {
						// A successful request resets the registration wait to `REGIST_WAIT` and
						// saves it before loading. On an exception, the dialog text comes from
						// `getHttpErrorText` instead of the fixed load-failure message.
						regist_ = apdat_.cgiRegist("-1", "0");
						apdat_.sysSave_.ints[appli.resource.AppData.SYSSAVEI_REGIST_WAIT] = appli.resource.AppData.REGIST_WAIT;
						apdat_.saveSystem();
						changeState(STATE_LOAD);
					}
					catch (Exception e) {
						if (Config.PRINT) {
		            		Log.println(e);}
		            	e_ = e;
		            	error_ = apdat_.getHttpErrorText();
						changeState(STATE_ERROR);
					}
				}
				else if(state_==STATE_LOAD) 
				{
					try {
				       	// `load` catches its own exceptions: it shows a dialog, sets the terminate
				       	// flag and returns. This branch then saves the system record and moves to
				       	// `FINISH`.
				       	load();
						apdat_.saveSystem();
						changeState(STATE_FINISH);
					}
					catch (Exception e) {
						if (Config.PRINT) {
		            		Log.println(e);}
		            	e_ = e;
		                error_ = "読み込みに失敗しました。";
						changeState(STATE_ERROR);
					}
				}
				else {
					// The error state takes two passes. The first call builds a dialog; later
					// calls wait for it and then close the app.
					if(state_==STATE_ERROR)
					{
						if (bv != null || sysDialog_ != null)
						{
							if (sysDialog_ != null)
							{
								// A result of -1 means the dialog has not been answered, so each
								// frame returns here and polls again.
								if (sysDialog_.getResult() == -1)
									return true;
								// エラーがライセンスならば、ライセンスのページを開く
								if (sysDialog_.getType() == Dialog.DIALOG_YESNO && sysDialog_.getResult() == Dialog.BUTTON_YES)
								{
									MyCanvas.openBrowser(Config.URL_FAQ + "#licence");
								}
							}
							// ダイアログを閉じたら、アプリを終了します。
							// Switchボタンを押したら、スクリーンショットへ
							formMan_.removeAllForms();
							if ((canvas_.getKeypadState() & MyCanvas.KEY_SHA) != 0)
								formMan_.push(new SpForm(e_));
							return true;
						}

						// When `resCom_` is loaded, an in-app dialog form is built and kept in
						// `bv`. The next error-state call sees `bv` set and goes straight to
						// removing the forms.
						if (apdat_.resCom_ != null) {
							bv = SubForm.makeDialog(error_);
							return formMan_.push(bv);
						}
						// An HTTP error code of -1 gets a yes/no dialog, where yes opens the FAQ
						// licence page; any other code gets an information dialog. Both store the
						// dialog in `sysDialog_`.
						if (Http.getErrorCode() == -1) {
							// 原因不明の通信エラーについてはライセンスチェックかもしれないので、確認する
							// (Windows版の仕様です)
							sysDialog_ = new Dialog(Dialog.DIALOG_YESNO, "错误");
							sysDialog_.setText(error_);
							sysDialog_.show();
						}
						else {
							sysDialog_ = new Dialog(Dialog.DIALOG_INFO, "错误");
							sysDialog_.setText(error_);
							sysDialog_.show();
						}
						return true;
					} if(state_==STATE_FINISH) 
					{
						// Switches to the title form. `run` still returns true afterwards.
						formMan_.changeCurrentForm(apdat_.frmTitle_);
					}
				}

				return true;
			}
			finally {
				th_ = null;
			}
		}
		
		/// <summary>
		/// Opens each `RS_RESOURCE` record as a `JarInflater` archive in turn: images, then sound,
		/// then data tables. Table file names come from `scr.inf` in the XLS archive and are
		/// consumed in order through `cnt`, so that list and the sequence of blocks below must
		/// match one to one. Returns true on success. Any exception leads to a dialog, a saved
		/// `FIRST_BOOT_CHECK` of `NO`, the terminate flag and a return of false.
		/// </summary>
		private bool load()
		{
			// resource load (jar)
			loadCnt_ = 0;
			try {
				// load rs and resource
				JarInflater ji = null;
				// This `finally` closes whichever archive is still open when an exception escapes.
				// Each block sets `ji` to null after closing, so nothing is closed twice.
				try {
			        // load map
			        ji = new JarInflater(RecordStore.readRecord(appli.resource.AppData.RS_RESOURCE, appli.resource.AppData.RSRES_MAP));
			        // file list load
					string[] fileList = StringUtil.loadStringArray(ji, "readFileList.txt", true);
					// load
			        ap_.setMapImg(MyConnection.loadImageArray(ji, fileList));
			        // make sprite data
			        appli.resource.MapChip2.drawInfo = new MySprite[ap_.getMapImg().Length - 1];
			        for (int i = 0; i < appli.resource.MapChip2.drawInfo.Length; i++) {
			            int y = appli.resource.MapChip2.CHIP_SIZE_H - ap_.getMapImg(i).getHeight();
			            appli.resource.MapChip2.drawInfo[i] = new MySprite(i, 0, y, 0, 0, ap_.getMapImg(i).getWidth(), ap_.getMapImg(i).getHeight());
			        }
			        
			        ji.close();
					ji = null;

					string flist = "readFileList.txt";
			        // load human
			        ji = new JarInflater(RecordStore.readRecord(appli.resource.AppData.RS_RESOURCE, appli.resource.AppData.RSRES_HUMAN));
			        fileList = StringUtil.loadStringArray(ji, flist, true);
			        ap_.setHumanImg(MyConnection.loadImageArray(ji, fileList));
			        ji.close();
					ji = null;

			        // load vehicle
					ji = new JarInflater(RecordStore.readRecord(appli.resource.AppData.RS_RESOURCE, appli.resource.AppData.RSRES_VEHICLE));
			        fileList = StringUtil.loadStringArray(ji, flist, true);
			        ap_.setVehicleImg(MyConnection.loadImageArray(ji, fileList));
			        ji.close();
					ji = null;

			        // load fishing area
					ji = new JarInflater(RecordStore.readRecord(appli.resource.AppData.RS_RESOURCE, appli.resource.AppData.RSRES_FISHING_AREA));
			        fileList = StringUtil.loadStringArray(ji, flist, true);
			        ap_.setFishingAreaImg(MyConnection.loadImageArray(ji, fileList));
			        ji.close();
					ji = null;

			        // load fish
					ji = new JarInflater(RecordStore.readRecord(appli.resource.AppData.RS_RESOURCE, appli.resource.AppData.RSRES_FISH));
			        fileList = StringUtil.loadStringArray(ji, flist, true);
			        ap_.setFishImg(MyConnection.loadImageArray(ji, fileList));
			        ji.close();
					ji = null;

			        // load common
					ji = new JarInflater(RecordStore.readRecord(appli.resource.AppData.RS_RESOURCE, appli.resource.AppData.RSRES_COM));
			        fileList = StringUtil.loadStringArray(ji, flist, true);
			        ap_.setCommonImg(MyConnection.loadImageArray(ji, fileList));
			        ji.close();
					ji = null;

			        // load sound
					ji = new JarInflater(RecordStore.readRecord(appli.resource.AppData.RS_RESOURCE, appli.resource.AppData.RSRES_SOUND));
			        // Each BGM name is resolved through `MediaManager.getSound` and `use` is
			        // called on it. A null result or a missing list throws into `load`'s catch.
			        fileList = StringUtil.loadStringArray(ji, "bgmlist.txt", true);
			        MediaSound[] bgmSounds = new MediaSound[fileList.Length];
			        for (int i = 0; i < fileList.Length; i++) {
			            bgmSounds[i] = MediaManager.getSound(fileList[i]);
			            bgmSounds[i].use();
			        }
			        // The sound-effect list is read through `MyConnection` with an explicit
			        // newline separator, unlike the other lists.
			        fileList = MyConnection.loadStringArray(ji, "selist.txt", "\n");
			        MediaSound[] seSounds = new MediaSound[fileList.Length];
			        for (int i = 0; i < fileList.Length; i++) {
			            seSounds[i] = MediaManager.getSound(fileList[i]);
			            seSounds[i].use();
			        }
					// サウンド初期化
					ap_.sndManager = new mySystem.resource.SoundManager(seSounds, bgmSounds, 0 , 0);
					ap_.sndManager.getAudioPresenter();
		            ap_.sndManager.setVol(mySystem.resource.SoundManager.SOUND_SE, mySystem.resource.SoundManager.toVol(ap_.systemSettingInfo_[appli.resource.AppData.SYSTEM_SE_VOLUME]));
		            ap_.sndManager.setVol(mySystem.resource.SoundManager.SOUND_BGM, mySystem.resource.SoundManager.toVol(ap_.systemSettingInfo_[appli.resource.AppData.SYSTEM_BGM_VOLUME]));
			        ji.close();
					ji = null;

			        // read xls data file
					ji = new JarInflater(RecordStore.readRecord(appli.resource.AppData.RS_RESOURCE, appli.resource.AppData.RSRES_XLS));
			        // `scr.inf` names every table file below; `cnt` is the cursor into it.
			        string[] fname = StringUtil.loadStringArray(ji, "scr.inf", true);
			        int cnt = 0;

			        // load talk
					loadCnt_++;
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], false);
			        ap_.talkList = TalkData.load(fileList);

			        // load news
					loadCnt_++;
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
			        ap_.newsList = new string[fileList.Length];
			        for (int i = 0; i < ap_.newsList.Length; i++) {
			            ap_.newsList[i] = string.Copy(fileList[i]);
			        }

			        // load event msg (must load after talk)
					loadCnt_++;
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
			        ap_.evMsgList = new EvMsgData[fileList.Length];
			        for (int i = 0; i < ap_.evMsgList.Length; i++) {
			            ap_.evMsgList[i] = EvMsgData.load(fileList[i]);
			        }

			        // load panel event
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
			        // The first line of the panel-event file is skipped, so the array is one
			        // shorter than the file.
			        ap_.panelEventList = new PanelData[fileList.Length - 1];
			        for (int i = 0; i < ap_.panelEventList.Length; i++) {
			            ap_.panelEventList[i] = PanelData.load(fileList[i + 1]);
			        }
			        
			        // load harvest
					loadCnt_++;
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
			        PanelData.harvestNameList = new string[fileList.Length];
			        PanelData.harvestTypeList = new int[fileList.Length];
			        PanelData.harvestDrawX = new int[fileList.Length];
			        PanelData.harvestDrawY = new int[fileList.Length];
			        PanelData.harvestFoodMaxUp = new int[fileList.Length];
			        PanelData.harvestWorkMaxUp = new int[fileList.Length];
			        PanelData.harvestMoneyMaxUp = new int[fileList.Length];
			        PanelData.harvestCardMaxUp = new int[fileList.Length];
			        PanelData.harvestSuccessRate = new int[fileList.Length];
			        for (int i = 0; i < fileList.Length; i++) {
			            // Each harvest line must have at least nine comma-separated fields in this
			            // fixed order. Fewer fields, or a non-numeric field, throws and aborts the
			            // whole load.
			            string[] tmp = MyCanvas.split(fileList[i], ",");
			            PanelData.harvestTypeList[i] = int.Parse(tmp[0]);
			            PanelData.harvestNameList[i] = tmp[1];
			            PanelData.harvestDrawX[i] = int.Parse(tmp[2]);
			            PanelData.harvestDrawY[i] = int.Parse(tmp[3]);
			            PanelData.harvestFoodMaxUp[i] = int.Parse(tmp[4]);
			            PanelData.harvestWorkMaxUp[i] = int.Parse(tmp[5]);
			            PanelData.harvestMoneyMaxUp[i] = int.Parse(tmp[6]);
			            PanelData.harvestCardMaxUp[i] = int.Parse(tmp[7]);
			            PanelData.harvestSuccessRate[i] = int.Parse(tmp[8]);
			        }

			        // load work
					loadCnt_++;
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
			        ap_.workList = new WorkList[fileList.Length];
			        for (int i = 0; i < ap_.workList.Length; i++) {
			            ap_.workList[i] = WorkList.load(fileList[i]);
			        }
			        
			        // load car
					loadCnt_++;
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
			        ap_.carList = new CarList[fileList.Length];
			        for (int i = 0; i < ap_.carList.Length; i++) {
			            ap_.carList[i] = CarList.load(fileList[i]);
			        }
			        
			        // load title
					loadCnt_++;
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
			        ap_.titleList = new TitleList[fileList.Length];
			        for (int i = 0; i < ap_.titleList.Length; i++) {
			            ap_.titleList[i] = TitleList.load(fileList[i]);
			        }

			        // load skill
					loadCnt_++;
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
			        ap_.cardList = new CardList[fileList.Length];
			        for (int i = 0; i < ap_.cardList.Length; i++) {
			            // Each card receives its row index along with its text.
			            ap_.cardList[i] = CardList.load(fileList[i], i);
			        }

			        // load work-add
					loadCnt_++;
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
			        WorkList.getCardClass = new int[fileList.Length];
			        WorkList.getCardType = new int[fileList.Length];
			        WorkList.getCardAbsNum = new int[fileList.Length];
			        for (int i = 0; i < fileList.Length; i++) {
			            string[] tmp = MyCanvas.split(fileList[i], ",");
			            WorkList.getCardClass[i] = int.Parse(tmp[0]);
			            WorkList.getCardType[i] = int.Parse(tmp[1]);
			            WorkList.getCardAbsNum[i] = int.Parse(tmp[2]);
			        }

			        // load popular-change
					loadCnt_++;
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
			        ap_.changeList = new ChangeList[fileList.Length];
			        for (int i = 0; i < ap_.changeList.Length; i++) {
			            ap_.changeList[i] = ChangeList.load(fileList[i]);
			        }

			        // load fish-Data
					loadCnt_++;
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
			        ap_.defFishData = new appli.obj.Fish[fileList.Length];
			        for (int i = 0; i < ap_.defFishData.Length; i++) {
			            ap_.defFishData[i] = appli.obj.Fish.loadDefData(fileList[i]);
			            // Each fish template's ID is set to its row number in the file.
			            ap_.defFishData[i].fishState[appli.obj.Fish.STATE_ID] = i;
			        }
					
					// load hotel-List
					loadCnt_++;
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
			        ap_.hotelList = new HotelList[fileList.Length];
			        for (int i = 0; i < ap_.hotelList.Length; i++) {
			            ap_.hotelList[i] = HotelList.load(fileList[i]);
			        }

					// load guestDefRatio
					loadCnt_++;
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
				    HotelList.guestDefRatio = new int[3][][];
				    for (int i = 0; i < HotelList.guestDefRatio.Length; i++) {
				        HotelList.guestDefRatio[i] = new int[4][];
				        for (int j = 0; j < HotelList.guestDefRatio[i].Length; j++) {
				            HotelList.guestDefRatio[i][j] = new int[6];
				        }
				    }
				    for (int i = 0; i < HotelList.guestDefRatio.Length; i++) {
				        for (int j = 0; j < HotelList.guestDefRatio[i].Length; j++) {
				            string[] tmp = MyCanvas.split(fileList[j + i * 4], ",");
				            for (int k = 0; k < HotelList.guestDefRatio[i][j].Length; k++) {
				                HotelList.guestDefRatio[i][j][k] = int.Parse(tmp[k]);
				            }
				        }
				    }

					// load fish-size
					loadCnt_++;
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
			        ap_.sizeList = new FishSizeList[fileList.Length];
			        for (int i = 0; i < ap_.sizeList.Length; i++) {
			            ap_.sizeList[i] = FishSizeList.load(fileList[i]);
			        }

					// load human
					loadCnt_++;
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
				    ap_.humanList = new HumanList[fileList.Length];
				    for (int i = 0; i < ap_.humanList.Length; i++) {
				        ap_.humanList[i] = HumanList.load(fileList[i]);
				    }
					
					// load tour
					loadCnt_++;
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
				    ap_.tourList = new TourList[fileList.Length];
				    for (int i = 0; i < ap_.tourList.Length; i++) {
				        ap_.tourList[i] = TourList.load(fileList[i]);
				    }

					// load parade
					loadCnt_++;
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
				    ap_.paradeList = new ParadeList[fileList.Length];
				    for (int i = 0; i < ap_.paradeList.Length; i++) {
				        ap_.paradeList[i] = ParadeList.load(fileList[i]);
				    }

					// load fishingItem-Data
					loadCnt_++;
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
			        ap_.player.fishingItemList = appli.obj.Item.load(fileList);

			        //load system Event Data
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
				    ap_.loadEvent(fileList);

					// load office
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
				    ap_.officeList = new InfoOffice[fileList.Length];
				    for (int i = 0; i < ap_.officeList.Length; i++) {
				        ap_.officeList[i] = InfoOffice.load(fileList[i]);
				    }

					// load guest-event
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
				    ap_.guestEvent = new GuestEvent[fileList.Length];
				    for (int i = 0; i < ap_.guestEvent.Length; i++) {
				        ap_.guestEvent[i] = GuestEvent.load(fileList[i]);
				    }

					// load dialog
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
				    ap_.dialogList = new string[fileList.Length];
				    for (int i = 0; i < ap_.dialogList.Length; i++) {
				        ap_.dialogList[i] = string.Copy(fileList[i]);
				    }

					// load research
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
				    ap_.researchList = new Research[fileList.Length];
				    for (int i = 0; i < ap_.researchList.Length; i++) {
				        ap_.researchList[i] = Research.load(fileList[i]);
				    }

					// load manual
					byte[] data = StreamUtil.read(ji.getInputStream(fname[cnt++]));
					string tmpStr = (System.Text.Encoding.UTF8.GetString(data));
				    ap_.manualList = MyCanvas.split(tmpStr, "|", true);

					// load string
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], false);
				    // `STRTBL` takes the loaded array itself. Each literal backslash-n sequence in
				    // it is turned into a real newline.
				    AppData.STRTBL = fileList;
				    for (int i = 0; i < AppData.STRTBL.Length; i++) {
				        AppData.STRTBL[i] = MyCanvas.replace(AppData.STRTBL[i], "\\n", "\n");
				    }
					
					// load rank
					fileList = StringUtil.loadStringArray(ji, fname[cnt++], true);
					int rank_cnt = 0;
					rank_cnt = Ranking.load2(fileList, rank_cnt);
				    ap_.fishRankList = new Ranking[int.Parse(fileList[rank_cnt++])];
				    ap_.popularRankList = new Ranking[int.Parse(fileList[rank_cnt++])];
				    ap_.natureRankList = new Ranking[int.Parse(fileList[rank_cnt++])];
				    for (int i = 0; i < ap_.fishRankList.Length; i++) {
				        ap_.fishRankList[i] = Ranking.load(fileList[rank_cnt++]);
				    }
				    for (int i = 0; i < ap_.popularRankList.Length; i++) {
				        ap_.popularRankList[i] = Ranking.load(fileList[rank_cnt++]);
				    }
				    for (int i = 0; i < ap_.natureRankList.Length; i++) {
				        ap_.natureRankList[i] = Ranking.load(fileList[rank_cnt++]);
				    }
			        
				}
				finally {
					if(ji!=null) {
						ji.close();
						ji = null;
					}
				}
				// load count max
				loadCnt_++;
				if (appli.resource.AppData.DEBUG_PRINT) {
					Log.println("load count max = "+loadCnt_);
				}
				return true;
			}
			catch (Exception e) {
				if (appli.resource.AppData.DEBUG_PRINT) {
		            Log.println(e);}
		        if (Config.DEBUG) {
		            MyCanvas.showDialog("init err", "読込でエラーが発生しました\nアプリを終了します。\nloadCount=" + loadCnt_);
		        } else {
		            MyCanvas.showDialog("错误", "読み込みに失敗しました。");
		        }
				// Forces `FIRST_BOOT_CHECK` to `NO` and saves it. A failed save is only logged, so
				// the terminate flag and init flag are still set.
				ap_.systemSettingInfo_[appli.resource.AppData.SYSTEM_FIRST_BOOT_CHECK] = appli.resource.AppData.NO;
		        try {
		            ap_.saveSettingData();
		        }
		        catch(Exception e2) {
		            Log.println(e2);
		        }
		        // 重いのでTerminateも走らせる
		        gc_.setAppliTerminateFlag(true);
		        base.setInitFlag(false);
                if (th_ != null)
                    th_.Join();
			}
			
			return false;
		}
		
	    /// <summary>
	    /// Copies the stream in chunks of up to 1024 bytes until `read` returns zero or less, then
	    /// returns the collected bytes.
	    /// </summary>
	    public static byte[] read(InputStream input)
	    {
	        ByteArrayOutputStream bout = new ByteArrayOutputStream();
	        byte[] b = new byte[1024];
	        for (; ; ) {
	            int i = input.read(b, 0, b.Length);
	            if (i <= 0) {
	                break;
	            }
	            bout.write(b, 0, i);
	        }
	        return bout.toByteArray();
	    }

		/// <summary>
		/// Sets the soft-key labels from the row for the new state, then resets `frame_`. A state
		/// outside 0–5 fails on the `softLabels_` lookup before `state_` changes.
		/// </summary>
		private void changeState(int state)
		{
			int[] arr = softLabels_[state];
	        setSoftLabel(appli.resource.AppData.softLabels_[arr[0]], appli.resource.AppData.softLabels_[arr[1]]);
	        state_ = state;
			frame_ = 0;
		}

	    /// <summary>
	    /// Creates the record store and adds five records to `RS_SYSTEM`: one of 4 KB and four of
	    /// 98 KB. The `finally` closes the store even if an `addRecord` call fails, and default
	    /// save data is written afterwards.
	    /// </summary>
	    private void initApp() {
			// create
		    RecordStore.createRecordStore();
		    RecordStore rs = null;
		    try {
		        rs = RecordStore.openRecordStore(appli.resource.AppData.RS_SYSTEM);
		        rs.addRecord(4 * 1024);
		        rs.addRecord(98 * 1024);
		        rs.addRecord(98 * 1024);
		        rs.addRecord(98 * 1024);
		        rs.addRecord(98 * 1024);
		    } finally {
		        if(rs!=null) {
		            rs.closeRecordStore();
		            rs = null;
		        }
		    }
		    // initilize
			ap_.initSystemSaveData();
			ap_.saveSettingData();
	
			// for debug (load old save data)
			if (Config.DEBUG) {
				try {
					byte[] bytes = Storage.read(Storage.MEDIA_RESOURCE, false, "save.bytes");
					if (7 <= bytes.Length) {
						if (bytes[0]=='s' && bytes[1]=='a' && bytes[2]=='v' && bytes[3]=='e') {
							ByteArrayInputStream input = new ByteArrayInputStream(bytes);
							input.skip(4);
							// The first two header bytes are read into locals only to move past
							// them; the third decides whether a data block follows.
							int followNumber = (sbyte)StreamUtil.readByte(input);
							int nextBlockNumber = (sbyte)StreamUtil.readByte(input);
							int nextBlockLength = (sbyte)StreamUtil.readByte(input);		// -1ならば、次のブロックがない。
							if (nextBlockLength >= 0) {
								byte[] data = StreamUtil.read(input, true);
								RecordStore.writeRecord(appli.resource.AppData.RS_SYSTEM, appli.resource.AppData.RSSYS_SAVE2, data);
								// 二週目用のセーブデータに置き換え
			            		Property prop = new Property(appli.resource.AppData.defSaveP_, appli.resource.AppData.defSaveI_, appli.resource.AppData.defSaveL_, appli.resource.AppData.defSaveS_, appli.resource.AppData.defSaveB_);
					            prop.load(data);
			            		// The save date is packed as year×48 + month×4 + week. For
			            		// example, year 2, month 3, week 1 gives 96 + 12 + 1 = 109.
			            		apdat_.sysSave_.ints[appli.resource.AppData.SYSSAVEI_SAVE2_DATE] = prop.ints[appli.resource.AppData.SAVEI_YEAR] * 48
			                		+ prop.ints[appli.resource.AppData.SAVEI_MONTH] * 4
			                		+ prop.ints[appli.resource.AppData.SAVEI_WEEK];
			            		apdat_.sysSave_.strs[appli.resource.AppData.SYSSAVES_SAVE2_MONEY] = "" + prop.lngs[appli.resource.AppData.SAVEL_MONEY];
			            		apdat_.sysSave_.strs[appli.resource.AppData.SYSSAVES_SAVE2_NAME] = prop.strs[appli.resource.AppData.SAVES_NAME];
								apdat_.saveSystem();
							}
						}
					}
				} catch (Exception e) {
					if (Config.PRINT) {
						Log.println(e);}
				}
			}
		}
	}
}
