/*
 * Drives an online ranking screen and a start-up registration check, with static helpers that
 * build request URLs from the app's source URL and a CGI table. RankSample is a state machine:
 * update handles keys and starts a worker thread through connect(); run stores the reply in recv_
 * and raises connected_; the next update call passes the reply to connected(), which parses it by
 * the current state_ and switches screens. draw renders whichever state is active. NetRank.init
 * must run first, because it fills font_, gy_ and the URL prefixes. RegistSample runs one
 * registration request on a thread, then either finishes, asks for a version upgrade or shows an
 * error and terminates.
 */
using System;
using bririlin.unity.ui;
using mySystem.io;
using mySystem.ui;
using System.Threading;

namespace appli.resource
{
    /// <summary>
    /// NetRank
    /// </summary>
    public class NetRank
    {
        /// <summary>
        /// Ranking screen with its own state, menus and a single background request at a time; init
        /// must be called before update or draw.
        /// </summary>
        public class RankSample
        {
            /// <summary>
            /// State ids double as row indexes into softLabels_, so their values must stay within
            /// that table.
            /// </summary>
            private static readonly int STATE_TOP = 0;
            private static readonly int STATE_HIGH_SCORE_INFO = 1;
            private static readonly int STATE_RANK_MENU = 2;
            private static readonly int STATE_RANK = 3;
            private static readonly int STATE_MY_RANK = 4;

            /// <summary>
            /// Current screen; connected() also uses it to decide how to parse the server reply.
            /// </summary>
            private int state_;

            /// <summary>
            /// Top menu row indexes matched against topMenuSelect_: row 0 (TOPMENU_SCORE_INFO)
            /// opens the score window, row 1 requests the own rank, row 2 opens the ranking menu.
            /// </summary>
            private readonly int TOPMENU_MY_RANK = 1;
            private readonly int TOPMENU_RANK = 2;

            private readonly int MYRANK_WEEK = 1;
            private readonly int MYRANK_MONTH = 2;
            private readonly int MYRANK_ALL = 3;

            /// <summary>
            /// Focus value that requests page "0" of a ranking; RANKFOCUS_MY requests page "-1"
            /// instead.
            /// </summary>
            private readonly int RANKFOCUS_HIGH = 1;

            public static readonly int ERR_STATE_NONE = 0;
            public static readonly int ERR_STATE_SCORE_ZERO = 1;
            public static readonly int ERR_STATE_NETWROK_ERR = 2;
            /// <summary>
            /// Once set to a non-zero value, update returns false at once on every call; among the
            /// methods here only init resets it.
            /// </summary>
            public int errState;

            /// <summary>
            /// One row per state holding the left and right soft key labels; changeState reads the
            /// row for the new state.
            /// </summary>
            private string[][] softLabels_;

            private string[] TOP_MENU;
            private readonly int TOPMENU_SCORE_INFO = 0;
            private int topMenuSelect_;

            private string[] RANK_MENU;
            private int rankMenuSelect_;

            private readonly int MYRANK_TODAY = 0;
            /// <summary>
            /// One display string per ranking period, built by connected() from the my-rank reply
            /// and drawn in STATE_MY_RANK next to RANK_MENU entries.
            /// </summary>
            private string[] myRank_;

            private readonly int RANKFOCUS_MY = 0;
            /// <summary>
            /// Current page number from the reply; page arrows and the up key need it above 0.
            /// </summary>
            private int rankPage_;
            /// <summary>
            /// Next page number from the reply, or -1 when there is no next page.
            /// </summary>
            private int rankPageNext_;
            private string[][] rankData_;
            private int rankFocus_;
            /// <summary>
            /// Focus to apply once the pending ranking reply parses; rankFocus_ only changes on
            /// success.
            /// </summary>
            private int nextRankFocus_;

            private Image imgArrow;

            private string url_;
            /// <summary>
            /// Raw reply written by the worker thread and cleared after connected() has handled it.
            /// </summary>
            private byte[] recv_;

            /// <summary>
            /// Non-null while a request thread is running; update ignores input during that time.
            /// </summary>
            private Thread th_;
            /// <summary>
            /// Set by the worker when it ends, whether it succeeded or not; update consumes it
            /// once.
            /// </summary>
            private bool connected_;

            private EventWindow window_;

            public void init()
            {
                // Left/right soft labels per state; only the STATE_RANK row (index 3) has a left
                // label, used for switching ranking focus.
                softLabels_ = new string[][]
                {
                    new string[] {string.Empty, AppData.STRTBL[AppData.STR_MODORU]},
                    new string[] {string.Empty, AppData.STRTBL[AppData.STR_MODORU]},
                    new string[] {string.Empty, AppData.STRTBL[AppData.STR_MODORU]},
                    new string[] {AppData.STRTBL[AppData.STR_SOFT_ZYOUI], AppData.STRTBL[AppData.STR_MODORU]},
                    new string[] {string.Empty, AppData.STRTBL[AppData.STR_MODORU]},
                    new string[] {string.Empty, AppData.STRTBL[AppData.STR_MODORU]},
                };
                TOP_MENU = MyCanvas.split(AppData.STRTBL[AppData.STR_RANK_TOP_MENUS], ",");
                RANK_MENU = MyCanvas.split(AppData.STRTBL[AppData.STR_RANK_PAGE], ",");

                errState = ERR_STATE_NONE;

                topMenuSelect_ = 0;
                rankMenuSelect_ = 0;

                connected_ = false;

                // Must come after softLabels_ is built, since changeState indexes that table.
                changeState(STATE_TOP);

                // Arrow sprite sheet for the page arrows in STATE_RANK: the up arrow is the 7x5
                // cell at (0,0), the down arrow the cell at (0,5).
                mySystem.io.InputStream inputStream = Connector.openInputStream("resource:///arw.gif");
                imgArrow = NetRank.loadImage(inputStream);
                inputStream.close();

                AppData appData = AppData.getInstance();
                appData.updatePlayPoint();

                // Shows the local high score as the viewed score and saves settings, so the top
                // screen starts from stored values.
                appData.setLookHighscore(appData.getLocalHighscore());
                appData.saveSettingData();
            }

            /// <summary>
            /// Processes one step of input and returns true only when the player leaves from the
            /// top screen with soft key 2.
            /// </summary>
            public bool update()
            {
                // A request is still running, so input is ignored until it ends.
                if (th_ != null)
                {
                    return false;
                }
                // The worker has ended: handle the reply exactly once, drop the buffer and clear
                // the flag so the next call resumes input.
                if (connected_)
                {
                    connected();
                    recv_ = null;
                    connected_ = false;
                    return false;
                }

                MyCanvas mc = MyCanvas.getInstance();

                if (errState != ERR_STATE_NONE)
                {
                    return false;
                }

                AppData appData = AppData.getInstance();
                long netHighscore = appData.getNetHighscore();
                long localHighscore = appData.getLocalHighscore();

                if (state_ == STATE_TOP)
                {
                    if (mc.getKeyDtoA(MyCanvas.KEY_UP))
                    {
                        // Adds the length before the modulo so moving up from row 0 wraps; with 3
                        // rows, (0 - 1 + 3) % 3 = 2.
                        topMenuSelect_ = (topMenuSelect_ - 1 + this.TOP_MENU.Length) % TOP_MENU.Length;
                    }
                    if (mc.getKeyDtoA(MyCanvas.KEY_DOWN))
                    {
                        topMenuSelect_ = (topMenuSelect_ + 1) % TOP_MENU.Length;
                    }
                    if (mc.getKeyD(MyCanvas.KEY_SELECT))
                    {
                        if (topMenuSelect_ == TOPMENU_SCORE_INFO)
                        {
							window_ = EventWindow.createPlayPointWindow(-1);
							
							topMenuSelect_ = 0;
                            changeState(STATE_HIGH_SCORE_INFO);
                            	
                        }
                        else if (topMenuSelect_ == TOPMENU_MY_RANK)
                        {
                            // With no local score, no request is sent; errState is set instead,
                            // which halts further input handling.
                            if (localHighscore == 0)
                            {
                                errState = ERR_STATE_SCORE_ZERO;
                                return false;
                            }
                            rankMenuSelect_ = 0;
                            // Registers the local score; state stays STATE_TOP, so connected()
                            // parses the reply as my-rank data and switches to STATE_MY_RANK.
                            connect(cgiRegistScoreURL("0", localHighscore.ToString(), "0"));
                            changeState(STATE_TOP);
                        }
                        else if (topMenuSelect_ == TOPMENU_RANK)
                        {
                            rankMenuSelect_ = 0;
                            changeState(STATE_RANK_MENU);
                        }
                    }
                    else if (mc.getKeyD(MyCanvas.KEY_SOFT_2))
                    {
                        // The arrow image is released before leaving, and the field is nulled so
                        // it is not disposed twice.
                        if (imgArrow != null)
                        {
                            imgArrow.dispose();
                        }
                        imgArrow = null;
                        return true;
                    }
                }
                else if (state_ == STATE_HIGH_SCORE_INFO)
                {
                    // The score window handles its own input; control returns to the top menu when
                    // it reports its end state.
                    if (window_ != null && window_.process() == EventWindow.RETURN_STATE_END)
                    {
                    	window_ = null;
                    	changeState(STATE_TOP);
                    }
                }
                else if (state_ == STATE_RANK_MENU)
                {
                    if (mc.getKeyDtoA(MyCanvas.KEY_UP))
                    {
                        rankMenuSelect_ = (rankMenuSelect_ - 1 + RANK_MENU.Length) % RANK_MENU.Length;
                    }
                    if (mc.getKeyDtoA(MyCanvas.KEY_DOWN))
                    {
                        rankMenuSelect_ = (rankMenuSelect_ + 1) % RANK_MENU.Length;
                    }
                    if (mc.getKeyD(MyCanvas.KEY_SELECT))
                    {
                        // Opening a ranking asks for page "-1" with own-rank focus; the state
                        // remains STATE_RANK_MENU until connected() parses the reply.
                        nextRankFocus_ = RANKFOCUS_MY;
                        connect(cgiRankingURL("0", rankMenuSelect_.ToString(), "-1"));
                    }
                    else if (mc.getKeyD(MyCanvas.KEY_SOFT_2))
                    {
                        changeState(STATE_TOP);
                    }
                }
                else if (state_ == STATE_MY_RANK)
                {
                    if (mc.getKeyD(MyCanvas.KEY_SOFT_2))
                    {
                        changeState(STATE_TOP);
                    }
                }
                else if (state_ == STATE_RANK)
                {
                    // Up requests the previous page only when one exists; down requests
                    // rankPageNext_ unless it is -1.
                    if (mc.getKeyD(MyCanvas.KEY_UP) && rankPage_ > 0)
                    {
                        connect(cgiRankingURL("0", rankMenuSelect_.ToString(),
                            (rankPage_ - 1).ToString()));
                    }
                    else if (mc.getKeyD(MyCanvas.KEY_DOWN) && rankPageNext_ != -1)
                    {
                        connect(cgiRankingURL("0", rankMenuSelect_.ToString(),
                             rankPageNext_.ToString()));
                    }
                    else if (rankFocus_ == RANKFOCUS_HIGH && mc.getKeyD(MyCanvas.KEY_SOFT_1))
                    {
                        nextRankFocus_ = RANKFOCUS_MY;
                        connect(cgiRankingURL("0", rankMenuSelect_.ToString(), "-1"));
                    }
                    else if (rankFocus_ == RANKFOCUS_MY && mc.getKeyD(MyCanvas.KEY_SOFT_1))
                    {
                        nextRankFocus_ = RANKFOCUS_HIGH;
                        connect(cgiRankingURL("0", rankMenuSelect_.ToString(), "0"));
                    }
                    else if (mc.getKeyD(MyCanvas.KEY_SOFT_2))
                    {
                        changeState(STATE_RANK_MENU);
                    }
                }

                return false;
            }

            public void connected()
            {
                AppData appData = AppData.getInstance();
                // On a failed request the state is left as it was; the no-menu error offers a
                // browser link to HOST + "?from=gm" + PID (PID 14 gives "?from=gm14"), any other
                // error sets errState.
                if (MyConnection.errorCode_ != MyConnection.HTTP_OK)
                {
                	if (MyConnection.errorCode_ == MyConnection.HTTP_NOMYMENU) {
                	
						Dialog dialog = new Dialog(Dialog.DIALOG_YESNO, AppData.STRTBL[AppData.STR_ERROR]);
						dialog.setText(getHttpErrorText());
						
						if (dialog.show() == Dialog.BUTTON_YES) {
							IApplication.getCurrentApp().launch(IApplication.LAUNCH_BROWSER, new string[] { HOST + "?from=gm" + PID});
						}
                	} else {   
                   		errState = ERR_STATE_NETWROK_ERR;
                    }
                    return;
                }

                try
                {
                    if (state_ == STATE_TOP)
                    {
                        string str = System.Text.Encoding.Unicode.GetString(recv_);
                        String[] score = MyCanvas.split(str, "\n");

                        String[] rank = MyCanvas.split(score[0], ",");
                        myRank_ = new string[rank.Length];
                        for (int i = 0; i < myRank_.Length; i++)
                        {
                            String[] indScore = MyCanvas.split(string.Copy(rank[i]), "|");
                            myRank_[i] = indScore[0] + AppData.STRTBL[AppData.STR_I_SLA] + indScore[1]
                            + AppData.STRTBL[AppData.STR_I];
                        }

                        long serverHighscore = Int64.Parse(score[1]);

                        appData.setNetHighscore(serverHighscore);
                        // A server score above the local one replaces the local and viewed scores
                        // and relabels the score name with the STR_IZEN_SCORE text.
                        if (appData.getLocalHighscore() < serverHighscore)
                        {
                            appData.setLocalHighscore(serverHighscore);
                            appData.setLookHighscore(appData.getLocalHighscore());
                            appData.systemSettingString_[AppData.SYSTEMSTR_HIGHSCORE_NAME]
                                    = AppData.STRTBL[AppData.STR_IZEN_SCORE];
                        }
                        appData.saveSettingData();

                        changeState(STATE_MY_RANK);
                    }
                    else if (state_ == STATE_RANK_MENU || state_ == STATE_RANK)
                    {
                        string str = System.Text.Encoding.Unicode.GetString(recv_);
                        String[] rank = MyCanvas.split(str, "\n");

                        String[] indRank = MyCanvas.split(rank[0], ",");
                        rankPage_ = Int32.Parse(indRank[0]);
                        rankPageNext_ = Int32.Parse(indRank[1]);

                        rank = MyCanvas.split(rank[1], ",");
                        rankData_ = new string[rank.Length][];
                        for (int i = 0; i < rankData_.Length; i++)
                        {
                            rankData_[i] = MyCanvas.split(rank[i], "|");
                            // The score becomes a comma-grouped string and the name is
                            // Base64-decoded as UTF-16, so draw can show both directly.
                            rankData_[i][1] = MyCanvas.commaSeparate(Int64.Parse(rankData_[i][1]));
                            rankData_[i][2] = System.Text.Encoding.Unicode.GetString(System.Convert.FromBase64String(rankData_[i][2]));
                        }

                        // Focus is applied before changeState so that the soft label matches the
                        // new focus.
                        rankFocus_ = nextRankFocus_;
                        changeState(STATE_RANK);
                    }
                }
                catch (Exception t)
                {
                    Dialog dialog = new Dialog(Dialog.DIALOG_WARNING, AppData.STRTBL[AppData.STR_ERROR]);
                    dialog.setText(AppData.STRTBL[AppData.STR_ERROR_HASSEI]);
                    dialog.show();
                }
            }

            public void draw(Graphics g)
            {
                MyCanvas mc = MyCanvas.getInstance();
                AppData appData = AppData.getInstance();
                long netHighscore = appData.getNetHighscore();
                long localHighscore = appData.getLocalHighscore();
                // The caller's origin is saved, since drawWindow moves it, and it is restored at
                // the end of the method.
                int ox = g.getOriginX(), oy = g.getOriginY();

                int[] rect;

                if (state_ == STATE_TOP)
                {
                	rect = drawWindow(g, ox, oy, AppData.STRTBL[AppData.STR_NET_RANKING], 180, 180);
                	
                	string str;
                    str = AppData.STRTBL[AppData.STR_PLAYPOINT_KIROKU];
                    // The record title gets the STR_MITOUROKU suffix when the local score is
                    // higher than the score known to the server.
                    if (netHighscore < localHighscore)
                    {
                        str += AppData.STRTBL[AppData.STR_MITOUROKU];
                    }
                    
					g.setColor(Graphics.getColorOfRGB(60, 100, 200));
					g.drawString(str, 120 - font_.stringWidth(str) / 2, 68 + gy_ + 12);
					
					{
						str = appData.systemSettingString_[AppData.SYSTEMSTR_HIGHSCORE_NAME];
						g.setColor(Graphics.getColorOfRGB(0, 0, 60));
						g.drawString(str, 120 - font_.stringWidth(str) / 2, 68 + 26 + gy_ + 12);
                	}
					
                    g.setColor(Graphics.getColorOfRGB(60, 100, 200));
                    g.drawString(AppData.STRTBL[AppData.STR_HIGHSCORE],
						60, 92 + 26 + gy_ + 12);
                    
                    str = MyCanvas.commaSeparate(localHighscore) + "P";
                    g.setColor(Graphics.getColorOfRGB(200, 100, 60));
                    g.drawString(str, 180 - font_.stringWidth(str), 92 + 26 + gy_ + 12);

                    // The menu is only shown while no request is running or waiting to be handled;
                    // otherwise a "communicating" message replaces it.
                    if ((th_ == null) && !connected_) {
	                    mc.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
	                    mc.drawArcRect(g, 60, 140, 120, 52, 2);
	
	                    mc.setColor(g, MyCanvas.DEFAULT_CURSOR_COLOR);
	
	                    // The cursor bar top is 157 + 16 * row - 14; row 1 puts it at y 159, one
	                    // 16-pixel step below row 0.
	                    g.fillRect(62, 157 + 16 * topMenuSelect_ - 2 - 12 , 120 - 3, 14);
	
	                    g.setColor(Graphics.getColorOfRGB(0, 0, 60));						
						for (int i = 0; i < TOP_MENU.Length; i++) {
							string title = TOP_MENU[i];
							// The first row shows a fixed alternative title when the play high
							// score is lower than the local one.
							if (i == 0) {
								if (appData.getPlayHighscore() < appData.getLocalHighscore()) {
									title = "现分数详情";
								}
							}
							g.drawString(title, (120 - font_.stringWidth(TOP_MENU[i]) / 2), 136 + 16 * (2 + i) - 12 + gy_ + 12 - 12);
						}
                    } else {
                    	g.setColor(Graphics.getColorOfRGB(0, 0, 0));
                    	g.drawString(AppData.STRTBL[AppData.STR_TUUSINTYU], 102, 166 + gy_ + 12);
                    }
                }
                else if (state_ == STATE_HIGH_SCORE_INFO)
                {
                	if (window_ != null) {
						window_.draw(g);
					}
				}
                else if (state_ == STATE_RANK_MENU)
                {
                    drawWindow(g, ox, oy, AppData.STRTBL[AppData.STR_SAIKOU_PLAYPOINT], 180, 180);

                    g.setColor(Graphics.getColorOfRGB(0, 0, 60));
                    g.drawString(AppData.STRTBL[AppData.STR_ITSUNO_RANKING], 84, 80 + gy_ + 12);
                    g.drawString(AppData.STRTBL[AppData.STR_WO_MIMASUKA], 84, 96 + gy_ + 12);

                    if ((th_ == null) && !connected_) {
                    	mc.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                    	mc.drawArcRect(g, 70, 122, 100, 70, 2);
                    	
                    	mc.setColor(g, MyCanvas.DEFAULT_CURSOR_COLOR);
                        // The cursor bar moves in 16-pixel steps from y 126, one step per ranking
                        // period row.
                        g.fillRect(72, 126 + 16 * rankMenuSelect_, 100 - 3, 14);
                    
                        g.setColor(Graphics.getColorOfRGB(0, 0, 60));
                    	for (int i = 0; i < RANK_MENU.Length; i++) {
                        	g.drawString(RANK_MENU[i], (120 - font_.stringWidth(RANK_MENU[i]) / 2), 122 + 16 * (1 + i) - 12 + gy_ + 12);
						}
						} else {
                    	g.setColor(Graphics.getColorOfRGB(0, 0, 0));
                    	g.drawString(AppData.STRTBL[AppData.STR_TUUSINTYU], 102, 154 + gy_ + 12);
                    }
                }
                else if (state_ == STATE_MY_RANK)
                {
                    drawWindow(g, ox, oy, AppData.STRTBL[AppData.STR_SAIKOU_PLAYPOINT], 180, 180);

                    g.setColor(Graphics.getColorOfRGB(0, 0, 0));
                    g.drawString(AppData.STRTBL[AppData.STR_ZYUNNI], 108, 66 + gy_ + 12);

					g.setColor(Graphics.getColorOfRGB(0, 90, 255));
					g.drawLine(43, 58 + 26, 196, 58 + 26);
					
                    // myRank_ must hold at least as many entries as RANK_MENU, because each period
                    // row reads myRank_ at the same index.
                    for (int i = 0; i < RANK_MENU.Length; i++)
                    {
						g.setColor(Graphics.getColorOfRGB(0, 90, 255));
                        g.drawString(RANK_MENU[i],
                        	106 - font_.stringWidth(RANK_MENU[i]),
							98 + 26 * i + 6 - 12 + gy_ + 12);

						g.setColor(Graphics.getColorOfRGB(0, 0, 0));
                        g.drawString(myRank_[i],
                        	120 - font_.stringWidth(myRank_[i]) / 2 + 38,
                        	98 + 26 * i + 6 - 12 + gy_ + 12);
                    }
                }
                else if (state_ == STATE_RANK)
                {
                    drawWindow(g, ox, oy, RANK_MENU[rankMenuSelect_] + AppData.STRTBL[AppData.STR_NO_RANKING], 180, 220);

                	if ((th_ == null) && !connected_) {
                    // Arrows show only where paging is possible: up when rankPage_ > 0, down when
                    // rankPageNext_ is not -1.
                    if (rankPage_ > 0)
                    {
                        g.drawImage(imgArrow, 117, 36, 0, 0, 7, 5);
                    }
                    if (rankPageNext_ != -1)
                    {
                        g.drawImage(imgArrow, 117, 213, 0, 5, 7, 5);
                    }

                    // Each entry takes two 13-pixel lines, rank and name first, then the score
                    // right-aligned at x 190; entry 1 therefore starts at y 78.
                    int y = 52;
                    for (int i = 0; i < rankData_.Length; i++)
                    {
						g.setColor(Graphics.getColorOfRGB(255, 0, 0));
                        string str = rankData_[i][0] + AppData.STRTBL[AppData.STR_I_S];
                        g.drawString(str, 50, y + gy_ + 12);
						g.setColor(Graphics.getColorOfRGB(0, 90, 255));
                        g.drawString(rankData_[i][2], 50 + font_.stringWidth(str), y + gy_ + 12);

                        y += 13;
						
						g.setColor(Graphics.getColorOfRGB(0, 0, 0));
                        str = rankData_[i][1] + "P";
                        g.drawString(str, 190 - font_.stringWidth(str), y + gy_ + 12);

                        y += 13;
                    }
                    } else {
                    	g.setColor(Graphics.getColorOfRGB(0, 0, 0));
                		g.drawString(AppData.STRTBL[AppData.STR_TUUSINTYU], 102, 123 + gy_ + 12);
                    }
                }
                // Restores the origin that draw received.
                g.setOrigin(ox, oy);
            }

            /// <summary>The window where AppData.drawWindow puts it; the origin then moves the 240x240 design area, where the text is placed, with it.</summary>
            private static int[] drawWindow(Graphics g, int ox, int oy, string title, int w, int h)
            {
                // The origin is reset to the caller's value first, so the window position does not
                // build on an earlier offset.
                g.setOrigin(ox, oy);
                g.setOriginEnabled(true);
                int[] rect = AppData.drawWindow(g, title, w, h);
                // Shifts the origin so that the layout is centred inside the 240-wide area; with w
                // = 180 the shift is (240 - 180) / 2 = 30, so window content at x 30 lines up with
                // the window's left edge.
                g.setOrigin(ox + rect[0] - (240 - w) / 2, oy + rect[1] - (240 - h) / 2);
                return rect;
            }

            private void changeState(int state)
            {
                state_ = state;
                String[] labelSet = softLabels_[state_];
                // A missing label row leaves the soft keys and the map refresh flag unchanged.
                if (labelSet == null)
                {
                    return;
                }
                String softL = labelSet[0];
                String softR = labelSet[1];

                // In the ranking with top focus, the left key is relabelled to jump to the own
                // position.
                if (state_ == STATE_RANK && rankFocus_ == RANKFOCUS_HIGH)
                {
                    softL = AppData.STRTBL[AppData.STR_ZIBUN];
                }
                MyCanvas mc = MyCanvas.getInstance();

                mc.setSoftLabel(softL, softR);
                
                AppData appData = AppData.getInstance();
                // Sets the offscreen map refresh flag whenever the screen changes.
                appData.fieldMapMana.updateOffscreenMapFlag = true;
            }

            private void connect(String url)
            {
                url_ = url;
                // The flag is cleared and th_ is assigned before Start, so update sees a running
                // request from its next call.
                connected_ = false;
                th_ = new Thread(run);
                th_.Start();
            }

            public void run()
            {
                try
                {
                    // If the call throws, recv_ keeps its earlier value; connected() checks
                    // MyConnection.errorCode_ before reading it.
                    recv_ = MyConnection.connect(url_, null, true);
                }
                catch (Exception)
                {
                }
                finally
                {
                    // connected_ is raised before th_ is cleared, so update never sees a finished
                    // request as idle.
                    connected_ = true;
                    th_ = null;
                }
            }
        };

		/// <summary>
		/// Font and baseline offset shared by every draw call; gy_ = 1 - descent, and draw adds it
		/// plus 12 to text y values.
		/// </summary>
		private static Font font_;
		private static int gy_;

        public NetRank() { }

        /// <summary>
        /// Prefixes set by init: URL is the source directory, HOST the scheme and host with a
        /// trailing slash, URL_CGI two directories up under cgi/.
        /// </summary>
        public static String URL = null;
        public static String HOST = null;
        public static String URL_CGI = null;

        public static readonly int CGI_REGIST = 0;
        public static readonly int CGI_RANKING = 1;
        public static readonly int CGI_REGIST_SCORE = 2;
        public static readonly int CGI_GET_SCORE = 3;

        public static readonly int PID = 14;

        /// <summary>
        /// Request paths indexed by the CGI_* constants; each one already carries pid and version,
        /// so callers only append "&amp;key=value" parts.
        /// </summary>
        public static String[] CGI = {
        "regist.php?uid=NULLGWDOCOMO&pid="+PID+"&ver="+AppData.APPLI_VERSION,
        "ranking.php?uid=NULLGWDOCOMO&pid="+PID+"&ver="+AppData.APPLI_VERSION,
        "regist_score.php?uid=NULLGWDOCOMO&pid="+PID+"&ver="+AppData.APPLI_VERSION,
        "get_score.php?uid=NULLGWDOCOMO&pid="+PID+"&ver="+AppData.APPLI_VERSION,
            };

        public static String siteURL = "http://games.example/android/?uid=NULLGWDOCOMO&from=gm"+PID;

        /// <summary>
        /// Must run before any URL builder or draw call, since those read font_ and the URL
        /// prefixes.
        /// </summary>
        public static void init()
        {
            font_ = Font.getDefaultFont();
            gy_ = -font_.getDescent() + 1;

            URL = IApplication.getCurrentApp().getSourceURL();
            // Keeps the source URL up to and including its last '/', which drops the file name.
            URL = URL.Substring(0, URL.LastIndexOf('/') + 1);
            HOST = URL.Substring(0, URL.IndexOf("/", 7)) + "/";
            URL_CGI = URL + "../../cgi/";
        }

        private static String getCgiUrl(int cgiId)
        {
            if (AppData.DEBUG_PRINT)
            {
                System.Console.WriteLine(URL_CGI + CGI[cgiId]);
            }
            return URL_CGI + CGI[cgiId];
        }

        /// <summary>
        /// Sends the request on the calling thread and returns the raw reply.
        /// </summary>
        public static byte[] cgiRegist(String cm, String r)
        {
        	string url = cgiRegistURL(cm, r);

            return MyConnection.connect(url, null, true);
        }

        public static String cgiRegistURL(String cm, String r)
        {
            cm = makeQuery("&cm=", cm);
            r = makeQuery("&r=", r);

            return getCgiUrl(CGI_REGIST) + cm + r;
        }

        public static byte[] cgiGetScore(String m)
        {
        	string url = cgiGetScoreURL(m);
        	
            return MyConnection.connect(url, null, false);
        }

        public static String cgiGetScoreURL(String m)
        {
            m = makeQuery("&m=", m);

            return getCgiUrl(CGI_GET_SCORE) + m;
        }

        /// <summary>
        /// Null parameters are left out of the URL: with m "0", s "4500" and r "0" the suffix is
        /// "&amp;m=0&amp;s=4500&amp;r=0".
        /// </summary>
        public static String cgiRegistScoreURL(String m, String s, String r)
        {
            m = makeQuery("&m=", m);
            s = makeQuery("&s=", s);
            r = makeQuery("&r=", r);

            return getCgiUrl(CGI_REGIST_SCORE) + m + s + r;
        }

        public static byte[] cgiRanking(String m, String r, String p)
        {
        	string url = cgiRankingURL(m, r, p);
        	
            return MyConnection.connect(url, null, false);
        }

        public static String cgiRankingURL(String m, String r, String p)
        {
            m = makeQuery("&m=", m);
            r = makeQuery("&r=", r);
            p = makeQuery("&p=", p);

            return getCgiUrl(CGI_RANKING) + m + r + p;
        }

        /// <summary>
        /// Uses the connection's error text when there is one, otherwise a fixed default message.
        /// </summary>
        public static String getHttpErrorText()
        {
            string text = "请允许通信\n确认信号";
            if (MyConnection.errorText_ != null)
            {
                text = MyConnection.errorText_;
            }
            return text;
        }

        /// <summary>
        /// Only null is left out; an empty param still adds the key, such as "&amp;m=".
        /// </summary>
        public static String makeQuery(String query, String param)
        {
            if (param == null)
            {
                return string.Empty;
            }
            return query + param;
        }

        public static Image loadImage(mySystem.io.InputStream input)
        {
            // use() is called before getImage so that the image returned is ready.
            MediaImage mediaImage = MediaManager.getImage(input);
            mediaImage.use();
            return mediaImage.getImage();
        }

        public static Image loadImage(byte[] data)
        {
            MediaImage mediaImage = MediaManager.getImage(data);
            mediaImage.use();
            return mediaImage.getImage();
        }

        public static int getCmId()
        {
            AppData appData = AppData.getInstance();
            return appData.systemSettingInfo_[AppData.SYSTEM_CM_ID];
        }

        /// <summary>
        /// Settings are saved only when the id actually changes.
        /// </summary>
        public static void setCmId(int id)
        {
            AppData appData = AppData.getInstance();
            if (appData.systemSettingInfo_[AppData.SYSTEM_CM_ID] != id)
            {
                appData.systemSettingInfo_[AppData.SYSTEM_CM_ID] = id;
                appData.saveSettingData();
            }
        }

        public static void updateScoreFromNetwork()
        {
            byte[] data = cgiGetScore("0");
            String[] score = MyCanvas.split(MyCanvas.split(System.Text.Encoding.Unicode.GetString(data), "\n")[1], ",");

            AppData appData = AppData.getInstance();
            for (int i = 0; i < score.Length; i++)
            {
                if (score[i].Length == 0)
                {
                    appData.setLocalHighscore(0L);
                    appData.setLookHighscore(0L);
                    appData.setNetHighscore(0L);
                }
                else
                {
                    long hs = Int64.Parse(score[i]);
                    appData.setLocalHighscore(hs);
                    appData.setLookHighscore(hs);
                    appData.setNetHighscore(hs);
                    appData.systemSettingString_[AppData.SYSTEMSTR_HIGHSCORE_NAME] = "[以前的得分]";
                }
            }
            appData.saveSettingData();
        }

        /// <summary>
        /// One-shot start-up registration: start launches the worker, and update reacts once the
        /// worker has set a result state.
        /// </summary>
        public class RegistSample
        {
            private int frame_;
            private int appvar_;

            private byte[] regist_;
            private String error_;

            private Thread th_;

            /// <summary>
            /// frame_ cycles through 0..15 (WAIT * 4 frames).
            /// </summary>
            private static readonly int WAIT = 4;

            private static readonly int STATE_REGIST = 0;
            private static readonly int STATE_ERROR = 1;
            private static readonly int STATE_FINISH = 2;
            private static readonly int STATE_VERSIONUP = 3;

            private int state_;

            public void start()
            {
                state_ = STATE_REGIST;
                error_ = null;
                regist_ = null;
                th_ = new System.Threading.Thread(run);
                th_.Start();
            }

            public bool update()
            {
                frame_ = (frame_ + 1) % (WAIT * 4);

                MyCanvas mc = MyCanvas.getInstance();
                AppData appData = AppData.getInstance();

                // An error shows a dialog and ends the app; for the no-menu error it first opens
                // the browser link.
                if (state_ == STATE_ERROR)
                {
                    Dialog dialog = new Dialog(Dialog.DIALOG_WARNING, "错误");
                    dialog.setText(error_);
                    dialog.show();
                    if(MyConnection.errorCode_ == MyConnection.HTTP_NOMYMENU) {
						IApplication.getCurrentApp().launch(IApplication.LAUNCH_BROWSER, new string[] { HOST + "?from=gm" + PID});
						IApplication.getCurrentApp().terminate();
					} else {
						IApplication.getCurrentApp().terminate();
					}
                }
                else if (state_ == STATE_VERSIONUP)
                {
                    // The version-up state is reached one update after the upgrade dialog, and it
                    // launches the upgrade and terminates.
                    IApplication.getCurrentApp().launch(IApplication.LAUNCH_VERSIONUP, null);
                    IApplication.getCurrentApp().terminate();
                }
                else if (state_ == STATE_FINISH && regist_ != null)
                {
                    appData.systemSettingInfo_[AppData.SYSTEM_NEXT_REGIST_CHECK_NUM] = 8;
                    appData.saveSettingData();
                    String str = System.Text.Encoding.UTF8.GetString(regist_);
                    String[] sp = MyCanvas.split(str, "\n");
                    if (AppData.DEBUG_PRINT)
                    {
                        for (int i = 0; i < sp.Length; i++)
                        {
                            System.Console.WriteLine(sp[i]);
                        }
                    }
                    // A server version newer than APPLI_VERSION resets the check count to 0 and
                    // schedules STATE_VERSIONUP; otherwise update returns true to report
                    // completion.
                    if (Int32.Parse(sp[1]) > AppData.APPLI_VERSION)
                    {
                        appData.systemSettingInfo_[AppData.SYSTEM_NEXT_REGIST_CHECK_NUM] = 0;
                        appData.saveSettingData();
                        Dialog dialog = new Dialog(Dialog.DIALOG_WARNING, "通信结果");
                        dialog.setText("实行版本升级");
                        dialog.show();
                        state_ = STATE_VERSIONUP;
                    }
                    else
                    {
                        finish();
                        return true;
                    }
                }
                return false;
            }
            public void finish()
            {
            }

            /// <summary>
            /// Runs on the worker thread and writes regist_ and state_, which update reads on later
            /// calls; any exception is turned into STATE_ERROR with the HTTP error text.
            /// </summary>
            public void run()
            {
                try
                {
                    regist_ = AppData.getInstance().cgiRegist(getCmId().ToString(), "0");
                    state_ = STATE_FINISH;
                }
                catch (Exception)
                {
                    error_ = getHttpErrorText();
                    state_ = STATE_ERROR;
                }
                th_ = null;
            }
        }
    }
}
