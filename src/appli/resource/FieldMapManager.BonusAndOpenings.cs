/*
 * Turns data-driven scripts into game effects. readBonusScript walks a research's bonus lines and
 * changes map chips, player state, cards, items, parade timers and event windows, and titleBonus
 * does the same for a title's rewards. checkGetRanking tests each of three ranking types against
 * its condition scripts through checkRanking, records at most one new slot per type, grants cards
 * and prize money, and queues the announcements. openServeicePro, openDishPro and openTourPro
 * queue talk and announcement windows into ap_.subEvent, so the windows appear in the order they
 * are added. resetStayTable and the two setStayTable overloads keep stayTable_, indexed
 * [y][x][slot], in step with where the humans in humans_ stand.
 */
namespace appli.resource {
public partial class FieldMapManager
{
	//読み込んだトリガーの種類に応じたシナリオを実行して、クリアした用途にしたらtrue
	public bool readBonusScript(int num, bool skip ) {

		// Each bonus line is an int array whose first element picks the effect and whose later
		// elements are its arguments. Every line applies, in order, and ret only records whether
		// any line was BONUS_SCR_TOUR_OK, the one case that makes the method return true.
		bool ret = false;

		for (int i = 0; i < ap_.researchList[num].bonusScript.Length; i++) {

			int[] scr = ap_.researchList[num].bonusScript[i];
			if (AppData.DEBUG_PRINT) {
				System.Console.WriteLine ("bonus type=" + scr [0]);
			}
			// Every chip on the whole map whose unLockNum equals scr[1] is unlocked, so one line
			// can open several panels at once.
			if (scr [0] == appli.script.Research.BONUS_SCR_MAP_OK) {
				//指定した番号のパネルをオープンにする
				for (int j = 0; j < mapData.Length; j++) {
					for (int k = 0; k < mapData [j].Length; k++) {
						if (mapData [j] [k].unLockNum == scr [1]) {

							// Without skip only the open-effect flag is set; with skip the unlock
							// state is switched off directly.
							if( !skip ){
								//アニメーションをして表示
								mapData[j][k].panelOpenEffectFlag = AppData.YES;
							}else{
								//スキップで表示
								mapData[j][k].unLockState = MapChip2.UNLOCK_STATE_OFF;
							}
						}
					}
				}
			} else if (scr [0] == appli.script.Research.BONUS_SCR_NEW_ROAD) {
				//全ての道路表示を新しい表示にする
				for (int j = 0; j < mapData.Length; j++) {
					// Both tests run on each chip, but the results 25 and 23 match neither test,
					// so a chip changes at most once per line.
					for (int k = 0; k < mapData [j].Length; k++) {
						if( mapData[j][k].chipType == 24 	){
							mapData[j][k].chipType = 25;
						}
						if( mapData[j][k].chipType == 22 	){
							mapData[j][k].chipType = 23;
						}
					}
				}
			} else if (scr [0] == appli.script.Research.BONUS_SCR_TRAIN) {
				//電車のパネルをオープンする
				for (int j = 0; j < mapData.Length; j++) {
					for (int k = 0; k < mapData [j].Length; k++) {
						if ( mapData[j][k].chipType == MapChip2.TYPE_STATION_LV_1
							|| mapData[j][k].chipType == MapChip2.TYPE_STATION_LV_2
							|| mapData[j][k].chipType == MapChip2.TYPE_RAILWAY ) {
							
							//アニメーションをして表示
							mapData[j][k].panelOpenEffectFlag = AppData.YES;
						}
					}
				}
			} else if (scr [0] == appli.script.Research.BONUS_SCR_NEW_TRAIN) {
				// Only chips of type 26 change, to 27; all other chips, including 27 and 28, are
				// left alone.
				for (int j = 0; j < mapData.Length; j++) {
					for (int k = 0; k < mapData [j].Length; k++) {

						if( mapData[j][k].chipType == MapChip2.TYPE_STATION_LV_1
							){
							mapData[j][k].chipType = 27;
						}
					}
				}
			} else if (scr [0] == appli.script.Research.BONUS_SCR_FIND_SEA) {
				//海のパネルをオープンする
				for (int j = 0; j < mapData.Length; j++) {
					for (int k = 0; k < mapData [j].Length; k++) {
						
						if ( mapData[j][k].chipType == MapChip2.TYPE_SEA 
							|| mapData[j][k].chipType == MapChip2.TYPE_SEA_SAND 
							|| mapData[j][k].chipType == MapChip2.TYPE_SEA_PORT ) {
							//アニメーションをして表示
							mapData[j][k].panelOpenEffectFlag = AppData.YES;
						}
					}
				}
			} else if (scr [0] == appli.script.Research.BONUS_SCR_TOUR_OK) {
				// Setting the tour-open state is the only effect that makes this method return
				// true.
				ap_.player.stateList [appli.obj.Player.STATE_TOUR_OPEN] = AppData.YES;
				//ツアー場所が変わったことをヒツジさんが報告
				addStewardWindow (AppData.STRTBL[AppData.STR_TOUR_SENTAKU], false, appli.objectBase.ObjectBase.HITUJI_TALK_TYPE_SELECT_PLACE );
				ret = true;
			} else if (scr [0] == appli.script.Research.BONUS_SCR_CARD) {
				// The two arguments are passed to addCard unchanged.
				int category = scr [1];
				int count = scr [2];
				ap_.player.addCard (category, count);
			} else if (scr [0] == appli.script.Research.BONUS_SCR_FISH_ITEM) {
				// The item's EXP is always reset to 0, but the owned flag and the menu's new mark
				// are set only the first time; a repeat reward just clears the value.
				ap_.player.itemList [scr [1]] [scr [2]] [appli.obj.Item.EXP] = 0;
				if (ap_.player.itemList [scr [1]] [scr [2]] [appli.obj.Item.HAVE] == AppData.NO) {
					ap_.player.itemList [scr [1]] [scr [2]] [appli.obj.Item.HAVE] = AppData.YES;
					ap_.addMenuNewMark( AppData.CALL_MENU_FISH_CHANGE_ITEM );
				}
			} else if (scr[0] == appli.script.Research.BONUS_SCR_PARADE) {
				// The parade entry is taken through getCopy, so later changes to paradeList go to
				// that copy rather than to the entry in ap_.paradeList.
				paradeList = ap_.paradeList [scr [1]].getCopy(); 
				// For types other than 5, both next counts are zeroed. Type 5 instead restarts
				// both now counts and spaces out the next ones using integer maths. For example,
				// if TimeDayWidth were 700: 700 / 7 = 100, * 25 = 2500, / 3 = 833 for cars, and
				// 833 * 300 / 100 = 2499 for trains.
				if (paradeList.type != 5) {
					carNextCount_ = 0;
					trainNextCount_ = 0;
				} else {
					carNowCount_ = 0;
					carNextCount_ = FieldMapManager.TimeDayWidth / 7 * 25 / 3;
					trainNowCount_ = 0;
					trainNextCount_ = carNextCount_ *300 / 100;
				}
			} else if( scr[0] == appli.script.Research.BONUS_SCR_HARVEST ){
				//収穫祭のイベント中の時間を指定する
				ap_.player.stateList[appli.obj.Player.STATE_HARVEST_UP_TIME] = scr[1] ;
			} else if( scr[0] == appli.script.Research.BONUS_SCR_INFO_OFFICE ){
				//情報局のレベルを指定して
				if( AppData.DEBUG_PRINT ){
					System.Console.WriteLine("custom num=" + scr[1]);
				}
				ap_.player.stateList[appli.obj.Player.STATE_CUSTOM_OFFICE] = scr[1];
			} else if( scr[0] == appli.script.Research.BONUS_SCR_ADD_FUN ){
				//マップの盛り上がり度アップ
				int [][]addFunList = new int [4][];
				for( int j=0; j<addFunList.Length; j++ ){
					addFunList[j] = new int[2];
				}
				// A row stays at zero unless the matching funList_ row has a positive sum. In that
				// case both columns get a getRand(1,4) value, and the window then shows funList_
				// alongside these additions.
				for( int j=0; j<funList_.Length; j++ ){
					//0の場合は表示しない
					if( 0 < (funList_[j][0] + funList_[j][1])){
						addFunList[j][0] = gc_.getRand(1,4);
						addFunList[j][1] = gc_.getRand(1,4);
					}
				}
				ap_.subEvent.Add( EventWindow.createFunListWindow(PRO_FUN_ADD, EventWindow.FUN_LIST_MODE_UP_DOWN,
					funList_, addFunList) );

			}
		}
		return ret;
	}

	//ランキングが入ったかのチェック
	bool checkGetRanking() {
		// rankNum is indexed by the slot number found in a rank list. index and fundsCount hold
		// one entry per ranking type, so the three RANKING_TYPE constants must be distinct values
		// in 0..2.
		string[] rankNum = { "200位以内", "100位以内", "50位以内", "20位以内", "10位以内", "5位", "3位", "1位" };
		int[] index = { -1, -1, -1 };			//入ったランキングの住所

		// A type that gains no new slot in this call keeps AppData.ERR_NUM here, and that value is
		// passed on to rankingShuffle unchanged.
		int[] fundsCount = { AppData.ERR_NUM, AppData.ERR_NUM, AppData.ERR_NUM };						//入ったランキングに応じた報酬金 -1ではない時に設定する

		//まずはつりずかんランキングの参照
		//入っていないランキングだけチェック
		for (int i = 0; i < ap_.fishRankList.Length; i++) {
			// Slots are tested in list order, and only those not yet obtained. The first slot that
			// passes is marked obtained and rewarded, then the loop ends, so a call grants at most
			// one new slot per type even if later slots also pass.
			if (ap_.player.getRankList [appli.obj.Player.RANKING_TYPE_FISH] [i] == AppData.NO) {
				if (checkRanking (appli.obj.Player.RANKING_TYPE_FISH, ap_.fishRankList [i].getScript, i)) {
					//つりずかんのランキングが入った時
					index [appli.obj.Player.RANKING_TYPE_FISH] = i;
					ap_.player.getRankList [appli.obj.Player.RANKING_TYPE_FISH] [i]  = AppData.YES;


					// Each card prize scans cardList for every entry whose changeAfter equals the
					// given value (7, 12 or 17), adds one of each match, and then queues a steward
					// window.
					if (appli.script.Ranking.COM_RANK_IN_10 == i) {
						//10位以内にに入ったら、さくらカードを送る
						for (int j = 0; j < ap_.cardList.Length; j++) {
							if (ap_.cardList [j].changeAfter == 7) {
								ap_.player.addCard (j, 1);
							}
						}
						addStewardWindow ("樱花卡片送来了", false, appli.objectBase.ObjectBase.HITUJI_TALK_TYPE_OTHERS);
					}

					if (appli.script.Ranking.COM_RANK_IN_5 == i) {
						//5位以内にに入ったら、雪山カードを送る
						ap_.player.getRankList [appli.obj.Player.RANKING_TYPE_FISH] [i] = AppData.YES;
						for (int j = 0; j < ap_.cardList.Length; j++) {
							if (ap_.cardList [j].changeAfter == 12) {
								ap_.player.addCard (j, 1);
							}
						}
						addStewardWindow ("雪山卡片送来了", false, appli.objectBase.ObjectBase.HITUJI_TALK_TYPE_OTHERS);
					}

					if (appli.script.Ranking.COM_RANK_IN_1 == i) {
						//1位に入ったら、神社カードを送る
						ap_.player.getRankList [appli.obj.Player.RANKING_TYPE_FISH] [i] = AppData.YES;
						for (int j = 0; j < ap_.cardList.Length; j++) {
							if (ap_.cardList [j].changeAfter == 17) {
								ap_.player.addCard (j, 1);
							}
						}
						addStewardWindow ("神社卡片送来了", false, appli.objectBase.ObjectBase.HITUJI_TALK_TYPE_OTHERS);
					}

					//報酬金の設定
					if (appli.script.Ranking.COM_RANK_IN_1 == i) {
						fundsCount [appli.obj.Player.RANKING_TYPE_FISH] = 0;
					} else if (appli.script.Ranking.COM_RANK_IN_3 == i) {
						fundsCount [appli.obj.Player.RANKING_TYPE_FISH] = gc_.getRand (1, 2);
					} else if (appli.script.Ranking.COM_RANK_IN_5 == i) {
						fundsCount [appli.obj.Player.RANKING_TYPE_FISH] = gc_.getRand (3, 4);
					} else if (appli.script.Ranking.COM_RANK_IN_10 == i) {
						fundsCount [appli.obj.Player.RANKING_TYPE_FISH] = gc_.getRand (5, 9);
					} else if (appli.script.Ranking.COM_RANK_IN_20 == i) {
						fundsCount [appli.obj.Player.RANKING_TYPE_FISH] = gc_.getRand (10, 15);
					} else if (appli.script.Ranking.COM_RANK_IN_50 == i) {
						fundsCount [appli.obj.Player.RANKING_TYPE_FISH] = gc_.getRand (30, 45);
					} else if (appli.script.Ranking.COM_RANK_IN_100 == i) {
						fundsCount [appli.obj.Player.RANKING_TYPE_FISH] = gc_.getRand (70, 90);
					} else {
						fundsCount [appli.obj.Player.RANKING_TYPE_FISH] = gc_.getRand (150, 180);
					}

					//このランキングでは１つしか取ることができない
					break;
				}
			}
		}
			//ランキング人気度ランキングの参照
		for (int i = 0; i < ap_.popularRankList.Length; i++) {
			// Same steps as the fish ranking, applied to the popular ranking's own flags, index
			// entry and fundsCount entry.
			if (ap_.player.getRankList [appli.obj.Player.RANKING_TYPE_POPULAR] [i] == AppData.NO) {
				if (checkRanking (appli.obj.Player.RANKING_TYPE_POPULAR, ap_.popularRankList [i].getScript, i)) {
					//人気度ランキングが入った時
					index [appli.obj.Player.RANKING_TYPE_POPULAR] = i;
					ap_.player.getRankList [appli.obj.Player.RANKING_TYPE_POPULAR] [i]  = AppData.YES;
					if (appli.script.Ranking.COM_RANK_IN_10 == i) {
						//10位以内にに入ったら、さくらカードを送る
						ap_.player.getRankList [appli.obj.Player.RANKING_TYPE_POPULAR] [i] = AppData.YES;
						for (int j = 0; j < ap_.cardList.Length; j++) {
							if (ap_.cardList [j].changeAfter == 7) {
								ap_.player.addCard (j, 1);
							}
						}
						addStewardWindow ("樱花卡片送来了", false, appli.objectBase.ObjectBase.HITUJI_TALK_TYPE_OTHERS);
					}

					if (appli.script.Ranking.COM_RANK_IN_5 == i) {
						//5位以内にに入ったら、雪山カードを送る
						ap_.player.getRankList [appli.obj.Player.RANKING_TYPE_POPULAR] [i] = AppData.YES;
						for (int j = 0; j < ap_.cardList.Length; j++) {
							if (ap_.cardList [j].changeAfter == 12) {
								ap_.player.addCard (j, 1);
							}
						}
						addStewardWindow ("雪山卡片送来了", false, appli.objectBase.ObjectBase.HITUJI_TALK_TYPE_OTHERS);
					}

					if (appli.script.Ranking.COM_RANK_IN_1 == i) {
						//1位に入ったら、神社カードを送る
						ap_.player.getRankList [appli.obj.Player.RANKING_TYPE_POPULAR] [i] = AppData.YES;
						for (int j = 0; j < ap_.cardList.Length; j++) {
							if (ap_.cardList [j].changeAfter == 17) {
								ap_.player.addCard (j, 1);
							}
						}
						addStewardWindow ("神社卡片送来了", false, appli.objectBase.ObjectBase.HITUJI_TALK_TYPE_OTHERS);
					}

					//報酬金の設定
					if (appli.script.Ranking.COM_RANK_IN_1 == i) {
						fundsCount [appli.obj.Player.RANKING_TYPE_POPULAR] = 0;
					} else if (appli.script.Ranking.COM_RANK_IN_3 == i) {
						fundsCount [appli.obj.Player.RANKING_TYPE_POPULAR] = gc_.getRand (1, 2);
					} else if (appli.script.Ranking.COM_RANK_IN_5 == i) {
						fundsCount [appli.obj.Player.RANKING_TYPE_POPULAR] = gc_.getRand (3, 4);
					} else if (appli.script.Ranking.COM_RANK_IN_10 == i) {
						fundsCount [appli.obj.Player.RANKING_TYPE_POPULAR] = gc_.getRand (5, 9);
					} else if (appli.script.Ranking.COM_RANK_IN_20 == i) {
						fundsCount [appli.obj.Player.RANKING_TYPE_POPULAR] = gc_.getRand (10, 15);
					} else if (appli.script.Ranking.COM_RANK_IN_50 == i) {
						fundsCount [appli.obj.Player.RANKING_TYPE_POPULAR] = gc_.getRand (30, 45);
					} else if (appli.script.Ranking.COM_RANK_IN_100 == i) {
						fundsCount [appli.obj.Player.RANKING_TYPE_POPULAR] = gc_.getRand (70, 90);
					} else {
						fundsCount [appli.obj.Player.RANKING_TYPE_POPULAR] = gc_.getRand (150, 180);
					}

					//このランキングでは１つしか取ることができない
					break;
				}
			}
		}
		//ランキング自然味ランキングの参照
		for (int i = 0; i < ap_.natureRankList.Length; i++) {
			// Same steps again, this time for the nature ranking.
			if (ap_.player.getRankList [appli.obj.Player.RANKING_TYPE_NATURE] [i] == AppData.NO) {
				if (checkRanking (appli.obj.Player.RANKING_TYPE_NATURE, ap_.natureRankList [i].getScript, i)) {
					//自然味ランキングが入った時
					index [appli.obj.Player.RANKING_TYPE_NATURE] = i;
					ap_.player.getRankList [appli.obj.Player.RANKING_TYPE_NATURE] [i]  = AppData.YES;
					if (appli.script.Ranking.COM_RANK_IN_10 == i) {
						//10位以内にに入ったら、さくらカードを送る
						ap_.player.getRankList [appli.obj.Player.RANKING_TYPE_NATURE] [i] = AppData.YES;
						for (int j = 0; j < ap_.cardList.Length; j++) {
							if (ap_.cardList [j].changeAfter == 7) {
								ap_.player.addCard (j, 1);
							}
						}
						addStewardWindow ("樱花卡片送来了", false, appli.objectBase.ObjectBase.HITUJI_TALK_TYPE_OTHERS);
					}

					if (appli.script.Ranking.COM_RANK_IN_5 == i) {
						//5位以内にに入ったら、雪山カードを送る
						ap_.player.getRankList [appli.obj.Player.RANKING_TYPE_NATURE] [i] = AppData.YES;
						for (int j = 0; j < ap_.cardList.Length; j++) {
							if (ap_.cardList [j].changeAfter == 12) {
								ap_.player.addCard (j, 1);
							}
						}
						addStewardWindow ("雪山卡片送来了", false, appli.objectBase.ObjectBase.HITUJI_TALK_TYPE_OTHERS);
					}

					if (appli.script.Ranking.COM_RANK_IN_1 == i) {
						//1位に入ったら、神社カードを送る
						ap_.player.getRankList [appli.obj.Player.RANKING_TYPE_NATURE] [i] = AppData.YES;
						for (int j = 0; j < ap_.cardList.Length; j++) {
							if (ap_.cardList [j].changeAfter == 17) {

								ap_.player.addCard (j, 1);
							}
						}
						addStewardWindow ("神社卡片送来了", false, appli.objectBase.ObjectBase.HITUJI_TALK_TYPE_OTHERS);
					}

					//報酬金の設定
					if (appli.script.Ranking.COM_RANK_IN_1 == i) {
						fundsCount [appli.obj.Player.RANKING_TYPE_NATURE] = 0;
					} else if (appli.script.Ranking.COM_RANK_IN_3 == i) {
						fundsCount [appli.obj.Player.RANKING_TYPE_NATURE] = gc_.getRand (1, 2);
					} else if (appli.script.Ranking.COM_RANK_IN_5 == i) {
						fundsCount [appli.obj.Player.RANKING_TYPE_NATURE] = gc_.getRand (3, 4);
					} else if (appli.script.Ranking.COM_RANK_IN_10 == i) {
						fundsCount [appli.obj.Player.RANKING_TYPE_NATURE] = gc_.getRand (5, 9);
					} else if (appli.script.Ranking.COM_RANK_IN_20 == i) {
						fundsCount [appli.obj.Player.RANKING_TYPE_NATURE] = gc_.getRand (10, 15);
					} else if (appli.script.Ranking.COM_RANK_IN_50 == i) {
						fundsCount [appli.obj.Player.RANKING_TYPE_NATURE] = gc_.getRand (30, 45);
					} else if (appli.script.Ranking.COM_RANK_IN_100 == i) {
						fundsCount [appli.obj.Player.RANKING_TYPE_NATURE] = gc_.getRand (70, 90);
					} else {
						fundsCount [appli.obj.Player.RANKING_TYPE_NATURE] = gc_.getRand (150, 180);
					}

					//このランキングでは１つしか取ることができない
					break;
				}
			}
		}
		bool isGetRank = false;				

		//ランキング報酬金の配分
		int rankNumType = 0;				//ランキングに入っていた分
		int rankCount = 0;
		// rankCount and rankNumType both end up as the number of ranking types that gained a slot;
		// only rankCount drives the events.
		for (int i = 0; i < index.Length; i++) {
			if (index[i] != -1) {
				++rankCount;
			}
		}
		//ランキングの入っている数が0でない時は、ランキングが入った時のプロローグ
		if (rankCount != 0) {
			// The before-talk event runs first, then one window is queued per type that gained a
			// slot, then the after-talk event runs, so the announcements sit between the two
			// talks.
			ap_.exeFixedEvent (AppData.EVENT_GET_BEFORE_RANK_TALK);
		}
		//ランキングにひとつでも入ったら、TRUE

		//該当したランキングをここで表示する
		for (int i = 0; i < index.Length; i++) {
			if (index [i] != -1) {
				++rankNumType;
				isGetRank = true;
				// The type name comes from Ranking.rankName by type, and the place label comes
				// from rankNum by slot number.
				string rankText = "终于" + appli.script.Ranking.rankName [i] + "的\n" + rankNum [index [i]] + "入榜了！"; 
				ap_.subEvent.Add (EventWindow.createEventWindow (-1, EventWindow.EVENT_TYPE_GET_RANKING, rankText, "\n"));
			}
		}

		if (rankCount != 0) {
			ap_.exeFixedEvent (AppData.EVENT_GET_AFTER_RANK_TALK);
		}

		//ランキングに入ったことがあるか
		if (index [appli.obj.Player.RANKING_TYPE_FISH] != -1) {
			//一度初めてランキングに入ったら
			if (ap_.checkExeEvent (AppData.EVENT_FISH_RANK_IN)) {
				// Each first-entry event runs only when checkExeEvent returns true for it.
				ap_.exeFixedEvent (AppData.EVENT_FISH_RANK_IN);
			}
		}
		if (index [appli.obj.Player.RANKING_TYPE_POPULAR] != -1) {
			//一度初めてランキングに入ったら
			if (ap_.checkExeEvent (AppData.EVENT_POPLUR_RANK_IN)) {
				ap_.exeFixedEvent (AppData.EVENT_POPLUR_RANK_IN);
			}
		}
		if (index [appli.obj.Player.RANKING_TYPE_NATURE] != -1) {
			//一度初めてランキングに入ったら
			if (ap_.checkExeEvent (AppData.EVENT_NATUR_RANK_IN)) {
				ap_.exeFixedEvent (AppData.EVENT_NATUR_RANK_IN);
			}
		}

		//ランキング報酬金のシャッフル
		ap_.player.rankingShuffle (fundsCount);
		// The prize amounts for all three types, including any ERR_NUM entries, have already gone
		// to rankingShuffle; the result is true when at least one type gained a slot.
		return isGetRank;
	}



	//指定したランキングで特定のランキングに入っているかを
	bool checkRanking( int rankType, int[][] scr , int index) {
		// Each condition line sets its own flag, and the slot passes only when every flag is true.
		// A script with no lines therefore passes, and a line with an unknown command never
		// passes.
		bool[] boolList = new bool[scr.Length];
		for( int i=0;i<scr.Length;i++ ){
			int[] script = scr[i];
			//ランキング
			if( script [0] == appli.script.Ranking.COMMNAD_TYPE_RANK){
				// A rank line requires that slot script[1] of the same ranking type was already
				// obtained, which chains slots together.
				if (ap_.player.getRankList [rankType] [script [1]] == AppData.YES){
					boolList[i] = true;
				}
			}
			//Fish
			if( script [0] == appli.script.Ranking.COMMNAD_TYPE_FISH){
				// With -99, script[2] is compared against the largest FISHING_MAX_SIZE over all
				// fish in the picture book; any other value compares against that one fish's
				// entry. Example: if the best sizes are 30 and 45 and script[2] is 40, the line
				// passes under -99 but fails when it names the fish at 30.
				if( script [1] == -99 ){
					int sizeMax = 0;
					for (int k = 0; k < ap_.player.fishPictureBook.Length; k++) {
						if (sizeMax < ap_.player.fishPictureBook[k][appli.obj.Player.FISHING_MAX_SIZE]) {
							sizeMax = ap_.player.fishPictureBook[k][appli.obj.Player.FISHING_MAX_SIZE];
						}
					}
					if( script[2] <= sizeMax ){
						boolList[i] = true;
					}
				}else{
					 if( script[2] <= ap_.player.fishPictureBook[script [1]][appli.obj.Player.FISHING_MAX_SIZE] ){
						boolList[i] = true;
					 }
				}
			}
			//観光値
			if( script [0] == appli.script.Ranking.COMMNAD_TYPE_ALL_SIGHTSEEING ){
				// Sightseeing and nature lines pass when the map's current value is at least
				// script[1].
				if( script[1] <= mapNowParam_ [PARAM_SIGHTSEEING] ){
					boolList[i] = true;
				}
			}
			//自然値
			if( script [0] == appli.script.Ranking.COMMNAD_TYPE_ALL_NATURE ){
				if( script[1] <= mapNowParam_ [PARAM_NATURE] ){
					boolList[i] = true;
				}
			}
			//パネル
			if( script [0] == appli.script.Ranking.COMMNAD_TYPE_PANEL){
				// All chips whose event type equals script[1] are gathered. One chip meeting the
				// threshold is enough, and if no chip matches, the line fails.
				System.Collections.Generic.List<System.Object> panel = new System.Collections.Generic.List<System.Object>( );
				for( int j=0;j<mapData.Length;j++ ){
					for( int k=0;k<mapData[j].Length;k++ ){
						//当てはまるパネルの事件番号を取る
						if( mapData[j][k].getEventType() == script[1] ){
							panel.Add(mapData[j][k]);
						}
					}
				}
				for( int j=0;j<panel.Count;j++ ){
					MapChip2 m = (MapChip2)panel[j];
					//観光値パネル
					if( script[2] == 0 ){
						if( script[3] <= m.defParamSightseeing ){
							boolList[i] = true;
						}
					}else{
						//自然値パネル
						if(script[3] <= m.defParamNature ){
							boolList[i] = true;
						}
					}
				}
			}
		}
		//全部チェック
		int count = 0;
		for( int i=0;i<boolList.Length;i++ ){
			if( boolList[i] == true ){
				++count;
			}
		}
		return (boolList.Length == count) ? true :false;
	}


	//情報局オープン
	public void openServeicePro( int num ){
		// The service is marked open before any window is built. The talk names the fish chosen by
		// COMMAND_NAME in the first line of the office's script.
		ap_.player.openService [num] = AppData.YES;
		if( AppData.DEBUG_PRINT ){
			System.Console.WriteLine("open service num=" + num);
		}
		int[] script = ap_.officeList [num].script [0];
		string[] door = {
			ap_.player.playerName + "中的" + ap_.defFishData [script [appli.script.InfoOffice.COMMAND_NAME]].name + "使用…\\@发现了新服务"
		};
		ap_.subEvent.Add( EventWindow.createTalkWindow (-1, -1, string.Empty, door, "\n") );
		
		//情報局オープンを通知
		string str = AppData.STRTBL[AppData.STR_NEW_SERVICE1] + ap_.officeList[num].name + AppData.STRTBL[AppData.STR_NEW_SERVICE2];
		EventWindow ew = EventWindow.createEventWindow (-1, EventWindow.EVENT_TYPE_OPEN_SERVICE, str, "\n");
		// The announcement uses panel type 21, switched to 48 once STATE_CUSTOM_OFFICE is 4 or
		// more.
		ew.eventOpenPanelType = 21;
		if (4 <= ap_.player.stateList [appli.obj.Player.STATE_CUSTOM_OFFICE]) {
			ew.eventOpenPanelType  = 48;
		}
		ap_.subEvent.Add (ew);
		
		//店舗オープンをチェック
		if (ap_.checkExeEvent(AppData.EVENT_FIRST_OPEN_SERVICE)) {
			ap_.exeFixedEvent (AppData.EVENT_FIRST_OPEN_SERVICE);
		}
	}


	//料理の発見
	public void openDishPro( int num ){
		// The hotel type picks both the label used in the texts and the announcement's panel type
		// (0 to 18, 1 to 19, 2 to 20). Any other type leaves the label empty and the panel type as
		// createEventWindow set it.
		ap_.player.openDish [num] = AppData.YES;

		int[] script = ap_.hotelList [num].script [0];
		string _door = string.Empty;
		if (ap_.hotelList [num].hotelType == 0) {
			_door = AppData.STRTBL[AppData.STR_MINSYUKU];
		}
		if (ap_.hotelList [num].hotelType == 1) {
			_door = AppData.STRTBL[AppData.STR_ONSENYADO];
		}
		if (ap_.hotelList [num].hotelType == 2) {
			_door = AppData.STRTBL[AppData.STR_HOTEL];
		}
		// A talk window is queued only for fish or connection scripts, naming the fish or the
		// connected panel picked by CHECK_EFFECT_TYPE; other script types go straight to the
		// announcement.
		if (script [appli.script.HotelList.CHECK_SCR_TYPE] == appli.script.HotelList.SCR_TYPE_FISH) {
			string fish = ap_.defFishData [script [appli.script.HotelList.CHECK_EFFECT_TYPE]].name;
			string[] door = {
				ap_.player.playerName + "中的" + fish + "使用…\\@发现了新料理"
			};
			ap_.subEvent.Add( EventWindow.createTalkWindow (-1, -1, string.Empty, door, "\n") );
		}
		if (script [appli.script.HotelList.CHECK_SCR_TYPE] == appli.script.HotelList.SCR_TYPE_CONNECT) {
			string panel = ap_.panelEventList [script [appli.script.HotelList.CHECK_EFFECT_TYPE]].defName;
			string[] door = {
				_door + "和" + panel + "被连接了的时候…\\@新料理发现了"
			};
			ap_.subEvent.Add( EventWindow.createTalkWindow (-1, -1, string.Empty, door, "\n") );
		}

		//料理の発見を通知
		string str = _door + AppData.STRTBL[AppData.STR_NEW_COOK1] + ap_.hotelList[num].name + AppData.STRTBL[AppData.STR_NEW_COOK2];
		EventWindow ew = EventWindow.createEventWindow (-1, EventWindow.EVENT_TYPE_OPEN_DISH, str, "\n");
		if (ap_.hotelList [num].hotelType == 0) {
			ew.eventOpenPanelType  = 18;
		}
		if (ap_.hotelList [num].hotelType == 1) {
			ew.eventOpenPanelType  = 19;
		}
		if (ap_.hotelList [num].hotelType == 2) {
			ew.eventOpenPanelType  = 20;
		}
		ap_.subEvent.Add (ew);
		//初めての料理発見をチェック
		if (ap_.checkExeEvent(AppData.EVENT_FIRST_OPNE_DISH)) {
			ap_.exeFixedEvent (AppData.EVENT_FIRST_OPNE_DISH);
		}
	}


	/// <summary>
	/// Only the first find-script line is read. Its command selects panel (0), harvest (1) or fish
	/// (2) wording, and any other command leaves the first page empty. For panels, a PARAM above 1
	/// gives the level text with that number, while 1 or less gives the build text.
	/// </summary>
	public void openTourPro( int num ){
		string str = string.Empty;
		if (ap_.tourList [num].findScript [0] [appli.script.TourList.FIND_SCRIPT_COMMAND] == 0) {
			//パネル
			if (1 < ap_.tourList [num].findScript [0] [appli.script.TourList.FIND_SCRIPT_PARAM]) {
				str = ap_.panelEventList [ap_.tourList [num].findScript [0] [appli.script.TourList.FIND_SCRIPT_NAME]].defName + AppData.STRTBL[AppData.STR_NEWTOUR_LEVEL1] +
				ap_.tourList [num].findScript [0] [appli.script.TourList.FIND_SCRIPT_PARAM] + AppData.STRTBL[AppData.STR_NEWTOUR_LEVEL2];
			} else {
				str = ap_.panelEventList [ap_.tourList [num].findScript [0] [appli.script.TourList.FIND_SCRIPT_NAME]].defName + AppData.STRTBL[AppData.STR_NEWTOUR_BUILD];
			}
		}
		if (ap_.tourList [num].findScript [0] [appli.script.TourList.FIND_SCRIPT_COMMAND] == 1) {
			//収穫物
			str = appli.script.PanelData.harvestNameList [ap_.tourList [num].findScript [0] [appli.script.TourList.FIND_SCRIPT_NAME]] + AppData.STRTBL[AppData.STR_NEWTOUR_HARVEST1]
				+ ap_.tourList [num].findScript [0] [appli.script.TourList.FIND_SCRIPT_PARAM] + AppData.STRTBL[AppData.STR_NEWTOUR_HARVEST2];
		}
		if (ap_.tourList [num].findScript [0] [appli.script.TourList.FIND_SCRIPT_COMMAND] == 2) {
			//魚
			str = ap_.defFishData [ap_.tourList [num].findScript [0] [appli.script.TourList.FIND_SCRIPT_NAME]].name + AppData.STRTBL[AppData.STR_WO] + 
				ap_.tourList [num].findScript [0] [appli.script.TourList.FIND_SCRIPT_PARAM] + AppData.STRTBL[AppData.STR_NEWTOUR_FISH];
		}
		// Both pages go into one steward talk window tagged PRO_FIND_NEW_TOUR.
		string[] door = {
			str ,
			AppData.STRTBL[AppData.STR_NEW_TOUR1] + ap_.tourList [num].name + AppData.STRTBL[AppData.STR_NEW_TOUR2]
		};
		//イベントに格納
		ap_.subEvent.Add (EventWindow.createTalkWindow(
			PRO_FIND_NEW_TOUR, EventWindow.TALK_CHAR_HITUJI, string.Empty, door, string.Empty		));
	}


	//歩く場所を更新する
	public void resetStayTable() {
		// Every slot is cleared first, then each human with a stay position is written back at its
		// paradeNum slot. The table is thus rebuilt wholly from humans_, and no earlier entry
		// survives.
		for (int i = 0; i < stayTable_.Length; i++) {
			for (int j = 0; j < stayTable_ [i].Length; j++) {
				for (int k = 0; k < stayTable_ [i] [j].Length; k++) {
					stayTable_ [i] [j] [k] = null;
				}
			}
		}
		for( int i=0;i<humans_.Count;i++){
			appli.obj.Human human = (appli.obj.Human)humans_[i];
			if (human.stayPos_ != null) {
				setStayTable (human.stayPos_.x, human.stayPos_.y, human.paradeNum, human);
			}
		}
	}
	//1マスに1～2人の人間が入る
	public void setStayTable( int x, int y, int index, appli.obj.Human human ) {
		// A negative coordinate or slot is ignored. When the slot lies past the cell's array, the
		// array grows to index + 1 and the existing entries are copied over; for example, a
		// length-1 cell given slot 2 becomes length 3, with slot 1 left null.
		if (x < 0 || y < 0 || index < 0) {
			return;
		}
		if (stayTable_ [y] [x].Length <= index) {
			//下位次を大きくしたとき
			appli.obj.Human[] data = new appli.obj.Human[index + 1];
			System.Array.Copy (stayTable_ [y] [x], 0, data, 0, stayTable_ [y] [x].Length);
			stayTable_ [y] [x] = data;
		}
		stayTable_ [y] [x] [index] = human;
	}
	/// <summary>
	/// Same growth rules, but the slot is written only while it holds check. Replacing or clearing
	/// an entry (with a null human) therefore cannot overwrite a slot another human has taken.
	/// </summary>
	public void setStayTable( appli.obj.Human check, int x, int y, int index, appli.obj.Human human ) {
		if (x < 0 || y < 0 || index < 0) {
			return;
		}
		if (stayTable_ [y] [x].Length <= index) {
			//下位次を大きくしたとき
			appli.obj.Human[] data = new appli.obj.Human[index + 1];
			System.Array.Copy (stayTable_ [y] [x], 0, data, 0, stayTable_ [y] [x].Length);
			stayTable_ [y] [x] = data;
		}
		if (stayTable_ [y] [x] [index] == check) {
			stayTable_ [y] [x] [index] = human;
		}
	}

	//称号を獲得した時の報酬配布
	public void titleBonus(){
		// Reads the title at getTitlefocus_, which must already be set. The title announcement is
		// queued first, then one steward window per reward line.
		int[][] scr = ap_.titleList [getTitlefocus_].bonusScript;
		addStewardWindow ("「" + ap_.titleList [getTitlefocus_].name + AppData.STRTBL[AppData.STR_WO_SYUTOKU]   , false, appli.objectBase.ObjectBase.HITUJI_TALK_TYPE_OTHERS );
		for (int i = 0; i < scr.Length; i++) {
			int[] tempScr = scr [i];
			if (tempScr [0] == appli.script.TitleList.BONUS_SCR_CARD) {
				int category = tempScr [1];
				int count = tempScr [2];
				ap_.player.addCard (category, count);
				// The message names the card at tempScr[1] and shows tempScr[2] as the amount.
				addStewardWindow (ap_.cardList [tempScr [1]].name + " " + tempScr [2] +  AppData.STRTBL[AppData.STR_MAI_OKURAREMASITA]   , false, appli.objectBase.ObjectBase.HITUJI_TALK_TYPE_OTHERS );
			}
			// Work, food and money rewards are also added to the income column of their
			// moneyTableAdd row; card rewards are not recorded there.
			if (tempScr [0] == appli.script.TitleList.BONUS_SCR_WORK) {
				ap_.player.addWorkPoint (tempScr [1]);
				ap_.player.moneyTableAdd [appli.obj.Player.TABLE_WORK_POINT] [appli.obj.Player.TABLE_MONEY_IN] += tempScr [1];
				addStewardWindow (AppData.STRTBL[AppData.STR_SIZAIGA] + tempScr [1] +  AppData.STRTBL[AppData.STR_KO_OKURAREMASITA]   , false, appli.objectBase.ObjectBase.HITUJI_TALK_TYPE_OTHERS );
			}
			if (tempScr [0] == appli.script.TitleList.BONUS_SCR_FOOD) {
				ap_.player.moneyTableAdd [appli.obj.Player.TABLE_FOOD] [appli.obj.Player.TABLE_MONEY_IN] += tempScr [1];
				ap_.player.addFood (tempScr [1]);
				addStewardWindow (AppData.STRTBL[AppData.STR_ESAGA] + tempScr [1] +  AppData.STRTBL[AppData.STR_KO_OKURAREMASITA]   , false, appli.objectBase.ObjectBase.HITUJI_TALK_TYPE_OTHERS );
			}
			if (tempScr [0] == appli.script.TitleList.BONUS_SCR_MONEY) {
				ap_.player.addMoney (tempScr [1]);
				ap_.player.moneyTableAdd [appli.obj.Player.TABLE_AOTHR] [appli.obj.Player.TABLE_MONEY_IN] += tempScr [1];
				addStewardWindow (mySystem.ui.MyCanvas.commaSeparate (tempScr [1]) + AppData.STRTBL[AppData.STR_SYOUKIN]    , false, appli.objectBase.ObjectBase.HITUJI_TALK_TYPE_OTHERS );
			}
		}
	}
}

}
