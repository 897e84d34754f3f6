/*
 * Runs the menu that opens on a picked map tile, one frame per call. It shows a top-level command
 * list, and under it a nested sub-state machine for each command that edits the selected panel.
 * Each call reads keys through gc_ and advances the top counter, selectMapChipExeNum_, plus the
 * sub-counter of the active command: officeExeNum_, fishChangeExeNum_, hotelProExeNum_ or
 * addFoodExeNum_. It returns whether the caller should stay in this menu, go back to the map, or
 * enter the fishing area. The sub-machines share selectPanel_, the focus fields and the single
 * selectMapChipDialog slot. Each one resets its own counter to INIT on END, so the next visit
 * rebuilds its lists. Feeding is the longest path: pick an amount, animate the throw, compute
 * breeding and pollution, animate the gains, then commit them and fire first-time events.
 */
namespace appli.resource {
    using System;
    using System.Collections.Generic;
    using appli;
    using appli.obj;
    using appli.objectBase;
    using mySystem;
    using mySystem.res;
    using mySystem.ui;
    using mySystem.util;

    public partial class FieldMapManager {
        /// <summary>
        /// The returned value starts as SELECT_MAP_CHIP_RETURN_STATE_THIS. Only two things change
        /// it: the back key in the command list and the go-fishing command. The feeding cleanup may
        /// return early with THIS; it has already moved the top state back to SELECT by then, so
        /// the END-to-INIT reset at the bottom is not needed on that path.
        /// </summary>
        private int proSelectMapChip() {
            // Advances the blink counter on every call, whatever state the menu is in.
            this.blink_.countType2();
            int result = SELECT_MAP_CHIP_RETURN_STATE_THIS;
            // First frame after opening: the command cursor and the fish-stock cursor both start
            // at the top. The state then moves straight to SELECT, so keys are first read on the
            // next call.
            if (this.selectMapChipExeNum_ == SELECT_MAP_CHIP_INIT) {
                this.flashDrawFlag_ = true;
                this.fishChangeFocus_ = 0;
                this.selectMapChipFocus_ = 0;
                this.selectMapChipExeNum_ = SELECT_MAP_CHIP_SELECT;
            } else if (this.selectMapChipExeNum_ == SELECT_MAP_CHIP_SELECT) {
                // Only the second soft key gets a label; it is the back key for this list.
                this.gc_.setSoftLabel(string.Empty, AppData.STRTBL[AppData.STR_MODORU]);
                // Back from the command list. END is turned into INIT at the bottom of this call,
                // so reopening the menu starts fresh, and the caller is told to return to the map.
                if (this.gc_.getKeyD(MyCanvas.KEY_SOFT_2)) {
                    this.selectMapChipExeNum_ = SELECT_MAP_CHIP_END;
                    result = SELECT_MAP_CHIP_RETURN_STATE_MAP;
                } else if (this.selectMapCommand_ != null) {
                    if (this.gc_.getKeyDtoA(MyCanvas.KEY_UP)) {
                        // Wraps upward. With 4 rows, focus 0 becomes (0 - 1 + 4) % 4 = 3. The
                        // length is added first because % of a negative int stays negative in C#.
                        this.selectMapChipFocus_ = (this.selectMapChipFocus_ - 1 + this.selectMapCommand_.Length) % this.selectMapCommand_.Length;
                    }

                    if (this.gc_.getKeyDtoA(MyCanvas.KEY_DOWN)) {
                        this.selectMapChipFocus_ = (this.selectMapChipFocus_ + 1) % this.selectMapCommand_.Length;
                    }

                    // A row whose [1] is not AppData.YES is still shown but ignores the select
                    // key. Entering EXE also zeroes selectMapChipExeFocus_.
                    if (this.gc_.getKeyD(MyCanvas.KEY_SELECT) && this.selectMapCommand_[this.selectMapChipFocus_][1] == AppData.YES) {
                        this.selectMapChipExeNum_ = SELECT_MAP_CHIP_EXE;
                        this.selectMapChipExeFocus_ = 0;
                    }
                }
            } else if (this.selectMapChipExeNum_ == SELECT_MAP_CHIP_ERR_DIALOG && this.selectMapChipDialog.process() == EventWindow.RETURN_STATE_DIALOG_YES) {
                this.selectMapChipExeNum_ = SELECT_MAP_CHIP_SELECT;
                this.selectMapChipDialog = null;
            }

            // This is a separate if, not part of the chain above, so the chosen command starts
            // running in the same frame the select key set EXE. Each command keeps its own
            // sub-state. It hands control back by setting selectMapChipExeNum_ to SELECT (back to
            // the list) or END (close the menu).
            if (this.selectMapChipExeNum_ == SELECT_MAP_CHIP_EXE) {
                // A COMMAND_NONE row just closes the menu.
                if (this.selectMapCommand_[this.selectMapChipFocus_][0] == COMMAND_NONE) {
                    this.selectMapChipExeNum_ = SELECT_MAP_CHIP_END;
                }
                else if (this.selectMapCommand_[this.selectMapChipFocus_][0] == COMMAND_GO_FISHING_AREA) {
                    this.selectMapChipExeNum_ = SELECT_MAP_CHIP_END;
                    result = SELECT_MAP_CHIP_RETURN_STATE_FISH_AREA;
                }
                else if (this.selectMapCommand_[this.selectMapChipFocus_][0] == COMMAND_INFO_CHANGE_SERVICE) {
                    // Office services sub-menu. On first entry it builds officeList_. The list
                    // holds every service index whose openService flag is YES and that no entry of
                    // selectPanel_.setInfoOffice names in its [0] element. Each item is a
                    // one-element int[] holding that index, the same shape stored in
                    // setInfoOffice, so an item can be moved across unchanged.
                    if (this.officeExeNum_ == OFFICE_INIT) {
                        this.officeFocus_ = 0;
                        this.officeChangeFocus_ = 0;
                        this.officePageFocus_ = 0;
                        this.officeList_ = new List<object>();
                        int addCount = 0;
                        for (int i = 0; i < this.ap_.player.openService.Length; i++) {
                            if (this.ap_.player.openService[i] == AppData.YES) {
                                int setCount = 0;
                                for (int j = 0; j < this.selectPanel_.setInfoOffice.Count; j++) {
                                    int[] info = (int[])this.selectPanel_.setInfoOffice[j];
                                    if (info[0] == i) {
                                        setCount++;
                                    }
                                }

                                // Only services not yet placed on this panel are offered, so each
                                // service can be set at most once per panel.
                                if (setCount == 0) {
                                    this.officeList_.Add(new int[] {
                                        i
                                    });
                                    addCount++;
                                }
                            }
                        }

                        this.officeExeNum_ = OFFICE_SELECT;
                    } else if (this.officeExeNum_ == OFFICE_SELECT) {
                        // Back leaves the office menu. If the panel has no service set, a talk
                        // window with notServiceStr is queued on ap_.subEvent.
                        this.gc_.setSoftLabel(string.Empty, AppData.STRTBL[AppData.STR_MODORU]);
                        if (this.gc_.getKeyD(MyCanvas.KEY_SOFT_2)) {
                            if (this.selectPanel_.setInfoOffice.Count <= 0) {
                                this.ap_.subEvent.Add(EventWindow.createTalkWindow(PRO_SELECT_MAP_CHIP, -1, string.Empty, notServiceStr, string.Empty));
                            }

                            this.officeExeNum_ = OFFICE_END;
                        }
                        else {
                            // Rows shown are the filled slots plus one empty slot, capped by the
                            // player's STATE_CUSTOM_OFFICE value. With a cap of 4 and 2 services
                            // set, there are 3 rows. With all 4 set it stays at 4, so no empty row
                            // is offered once the panel is full.
                            int slotCount = this.ap_.player.stateList[appli.obj.Player.STATE_CUSTOM_OFFICE];
                            if (this.selectPanel_.setInfoOffice.Count + 1 < slotCount) {
                                slotCount = this.selectPanel_.setInfoOffice.Count + 1;
                            }

                            if (this.gc_.getKeyDtoA(MyCanvas.KEY_UP)) {
                                this.officeFocus_ = (this.officeFocus_ - 1 + slotCount) % slotCount;
                            }
                            else if (this.gc_.getKeyDtoA(MyCanvas.KEY_DOWN)) {
                                this.officeFocus_ = (this.officeFocus_ + 1) % slotCount;
                            }
                            else if (this.gc_.getKeyD(MyCanvas.KEY_SELECT)) {
                                this.flashDrawFlag_ = true;
                                int[] data = null;
                                // A focus past the filled entries means the empty row, which opens
                                // the picker. A filled row instead asks for confirmation before it
                                // is changed.
                                if (this.officeFocus_ < this.selectPanel_.setInfoOffice.Count) {
                                    data = (int[])this.selectPanel_.setInfoOffice[this.officeFocus_];
                                }

                                if (data == null) {
                                    this.officeExeNum_ = HOTEL_LIST_SELECT;
                                }
                                else {
                                    this.flashDrawFlag_ = true;
                                    this.selectMapChipDialog = EventWindow.createDialogWindow(-1, AppData.STRTBL[AppData.STR_HENKOUSIMASUKA], EventWindow.DIALOG_TYPE_YES_NO, AppData.NO);
                                    this.officeExeNum_ = OFFICE_DELETE_CHECK;
                                }
                            }
                            else if (this.gc_.checkKeyPulse(MyCanvas.KEY_1)) {
                                int[] data = null;
                                if (this.officeFocus_ < this.selectPanel_.setInfoOffice.Count) {
                                    data = (int[])this.selectPanel_.setInfoOffice[this.officeFocus_];
                                }

                                if (data != null) {
                                    this.deleteOfficeService();
                                }
                            }
                        }
                    } else if (this.officeExeNum_ == OFFICE_LIST_SELECT) {
                        this.gc_.setSoftLabel(string.Empty, AppData.STRTBL[AppData.STR_MODORU]);
                        if (this.gc_.getKeyD(MyCanvas.KEY_SOFT_2)) {
                            this.officeExeNum_ = OFFICE_SELECT;
                        }
                        else {
                            int listCount = this.officeList_.Count;
                            // Ceiling division: 13 services give 13 / 6 = 2 full pages plus a
                            // remainder of 1, so 3 pages. An empty list gives 0 pages, and the
                            // left/right keys are then skipped, which avoids a modulo by zero.
                            int pageCount = listCount / 6;
                            if (0 < listCount - pageCount * 6) {
                                pageCount++;
                            }

                            if (this.gc_.getKeyDtoA(MyCanvas.KEY_UP)) {
                                // Row focus always wraps over six rows, even on a short last page.
                                // The index < listCount test below makes an empty row on that page
                                // do nothing.
                                this.officeChangeFocus_ = (this.officeChangeFocus_ - 1 + 6) % 6;
                            }

                            if (this.gc_.getKeyDtoA(MyCanvas.KEY_DOWN)) {
                                this.officeChangeFocus_ = (this.officeChangeFocus_ + 1) % 6;
                            }

                            if (0 < pageCount) {
                                if (this.gc_.getKeyDtoA(MyCanvas.KEY_LEFT)) {
                                    this.officePageFocus_ = (this.officePageFocus_ - 1 + pageCount) % pageCount;
                                }

                                if (this.gc_.getKeyDtoA(MyCanvas.KEY_RIGHT)) {
                                    this.officePageFocus_ = (this.officePageFocus_ + 1) % pageCount;
                                }
                            }

                            if (this.gc_.getKeyD(MyCanvas.KEY_SELECT)) {
                                // Example: page 1, row 2 selects officeList_[8].
                                int index = this.officePageFocus_ * 6 + this.officeChangeFocus_;
                                if (index < listCount) {
                                    int[] office = (int[])this.officeList_[index];
                                    // The chosen int[] is added to the panel. officeList_ is then
                                    // rebuilt from openService with the same filter used at init,
                                    // so the placed service drops out of the offer.
                                    this.selectPanel_.setInfoOffice.Add(office);
                                    this.officeList_ = new List<object>();
                                    int addCount = 0;
                                    for (int i = 0; i < this.ap_.player.openService.Length; i++) {
                                        if (this.ap_.player.openService[i] == AppData.YES) {
                                            int setCount = 0;
                                            for (int j = 0; j < this.selectPanel_.setInfoOffice.Count; j++) {
                                                int[] info = (int[])this.selectPanel_.setInfoOffice[j];
                                                if (info[0] == i) {
                                                    setCount++;
                                                }
                                            }

                                            if (setCount == 0) {
                                                this.officeList_.Add(new int[] {
                                                    i
                                                });
                                                addCount++;
                                            }
                                        }
                                    }

                                    pageCount = this.officeList_.Count / 6;
                                    if (0 < this.officeList_.Count - pageCount * 6) {
                                        pageCount++;
                                    }

                                    // If the list shrank below the current page, the page moves to
                                    // the new last one, or to 0 when the list is empty. Example:
                                    // with 7 services, focus on page 1, placing one leaves 6,
                                    // which fit on one page, so focus becomes page 0.
                                    if (pageCount <= this.officePageFocus_) {
                                        this.officePageFocus_ = pageCount - 1;
                                        if (this.officePageFocus_ < 0) {
                                            this.officePageFocus_ = 0;
                                        }
                                    }

                                    this.officeExeNum_ = OFFICE_SELECT;
                                }
                            }
                        }
                    } else if (this.officeExeNum_ == OFFICE_DELETE_CHECK) {
                        int dialogResult = this.selectMapChipDialog.process();
                        if (dialogResult == EventWindow.RETURN_STATE_DIALOG_YES) {
                            this.deleteOfficeService();
                        }

                        if (dialogResult == EventWindow.RETURN_STATE_DIALOG_NO) {
                            this.officeExeNum_ = OFFICE_SELECT;
                            this.selectMapChipDialog = null;
                        }
                    }

                    // Leaving the office menu resets its state to INIT, so the service list is
                    // rebuilt next time. Control returns to the command list rather than closing
                    // the whole tile menu.
                    if (this.officeExeNum_ == OFFICE_END) {
                        this.officeExeNum_ = OFFICE_INIT;
                        this.selectMapChipExeNum_ = SELECT_MAP_CHIP_SELECT;
                    }
                } else if (this.selectMapCommand_[this.selectMapChipFocus_][0] == COMMAND_CHANGE_FISH) {
                    // Fish stocking sub-menu. On entry, the panel to edit is the tile's parent
                    // panel from getParentPanel, or the tile itself when that returns null.
                    if (this.fishChangeExeNum_ == FISH_CHANGE_INIT) {
                        this.fishPictureBook_ = new List<object>();
                        int caughtCount = 0;
                        this.selectPanel_ = this.getParentPanel(this.selectPanelPos_.x, this.selectPanelPos_.y);
                        if (this.selectPanel_ == null) {
                            this.selectPanel_ = this.getMapChip(this.selectPanelPos_.x, this.selectPanelPos_.y);
                        }

                        // Counts the species with a nonzero FISHING_NUM in the player's picture
                        // book.
                        for (int i = 0; i < this.ap_.player.fishPictureBook.Length; i++) {
                            if (this.ap_.player.fishPictureBook[i][appli.obj.Player.FISHING_NUM] != 0) {
                                caughtCount++;
                            }
                        }

                        // Builds fishPictureBook_ from every caught species not already stocked on
                        // this panel. Stock entries whose id is ERR_NUM never count as a match.
                        // Each item is an int[3]: the catch count and max size sit at the
                        // Player.FISHING_NUM and FISHING_MAX_SIZE indexes, and the species index
                        // sits at [2].
                        if (0 < caughtCount) {
                            for (int i = 0; i < this.ap_.player.fishPictureBook.Length; i++) {
                                if (this.ap_.player.fishPictureBook[i][appli.obj.Player.FISHING_NUM] != 0) {
                                    int setCount = 0;
                                    for (int j = 0; j < this.selectPanel_.setFishInfo.Count; j++) {
                                        int[] info = (int[])this.selectPanel_.setFishInfo[j];
                                        if (info[MapChip2.SET_FISH_INFO_FISH_ID] != AppData.ERR_NUM && info[MapChip2.SET_FISH_INFO_FISH_ID] == i) {
                                            setCount++;
                                        }
                                    }

                                    if (setCount == 0) {
                                        int[] entry = new int[3];
                                        entry[appli.obj.Player.FISHING_NUM] = this.ap_.player.fishPictureBook[i][appli.obj.Player.FISHING_NUM];
                                        entry[appli.obj.Player.FISHING_MAX_SIZE] = this.ap_.player.fishPictureBook[i][appli.obj.Player.FISHING_MAX_SIZE];
                                        entry[2] = i;
                                        this.fishPictureBook_.Add(entry);
                                    }
                                }
                            }
                        }
                        else {
                            // With nothing ever caught, the list is null rather than empty. The
                            // picker screen checks for null and then only lets the select key go
                            // back.
                            this.fishPictureBook_ = null;
                        }

                        // Stock capacity depends on area type. A pond, or a negative type, allows
                        // 3. A valley allows 5. A lake, large river or sea allows 9. A river
                        // depends on how many connected chips it spans.
                        int maxNum = 0;
                        if (AppData.DEBUG_PRINT) {
                            System.Console.WriteLine("area type=" + this.selectPanel_.fishingAreaType);
                        }

                        if (this.selectPanel_.fishingAreaType == MapChip2.FISHING_AREA_TYPE_POND || this.selectPanel_.fishingAreaType < 0) {
                            maxNum = 3;
                        }

                        if (this.selectPanel_.fishingAreaType == MapChip2.FISHING_AREA_TYPE_RIVER) {
                            List<object> riverChips = new List<object>();
                            // Collects into riverChips the DEF_TYPE_FISHING_AREA chips that share
                            // this panel's connectID, starting from its Apos.
                            this.searchEqualDefTypeChip(riverChips, MapChip2.DEF_TYPE_FISHING_AREA, this.selectPanel_.connectID, this.selectPanel_.Apos.x, this.selectPanel_.Apos.y);
                            // Clears searchFindFlag across the whole map right after the search,
                            // leaving every chip unmarked for later searches.
                            for (int y = 0; y < this.mapData.Length; y++) {
                                for (int x = 0; x < this.mapData[y].Length; x++) {
                                    this.mapData[y][x].searchFindFlag = false;
                                }
                            }

                            if (AppData.DEBUG_PRINT) {
                                System.Console.WriteLine("river size=" + riverChips.Count);
                            }

                            // A river of 3 chips allows 7 species; 2 chips, or any other size,
                            // allows 5.
                            maxNum = 5;
                            if (riverChips.Count == 2) {
                                maxNum = 5;
                            }

                            if (riverChips.Count == 3) {
                                maxNum = 7;
                            }
                        }

                        if (this.selectPanel_.fishingAreaType == MapChip2.FISHING_AREA_TYPE_LAKE) {
                            maxNum = 9;
                        }

                        if (this.selectPanel_.fishingAreaType == MapChip2.FISHING_AREA_TYPE_LARGE_RIVER) {
                            maxNum = 9;
                        }

                        if (this.selectPanel_.fishingAreaType == MapChip2.FISHING_AREA_TYPE_VALLEY) {
                            maxNum = 5;
                        }

                        if (this.selectPanel_.fishingAreaType == MapChip2.FISHING_AREA_TYPE_SEA) {
                            maxNum = 9;
                        }

                        // fishChangeWorkFocus_ is the first visible row of the stock list, which
                        // shows six rows; it starts at the top.
                        this.fishChangeSetMaxNum_ = maxNum;
                        this.fishChangeWorkFocus_ = 0;
                        this.fishChangeExeNum_ = FISH_CHANGE_SELECT;
                    }
                    else if (this.fishChangeExeNum_ == FISH_CHANGE_SELECT) {
                        this.gc_.setSoftLabel(string.Empty, AppData.STRTBL[AppData.STR_MODORU]);
                        if (this.gc_.getKeyD(MyCanvas.KEY_SOFT_2)) {
                            this.fishChangeExeNum_ = FISH_CHANGE_END;
                        }
                        else {
                            // Rows are the stocked entries plus one empty row, capped by
                            // fishChangeSetMaxNum_. Example: a lake (9) with 3 species stocked
                            // shows 4 rows.
                            int slotCount = this.fishChangeSetMaxNum_;
                            if (this.selectPanel_.setFishInfo.Count + 1 < this.fishChangeSetMaxNum_) {
                                slotCount = this.selectPanel_.setFishInfo.Count + 1;
                            }

                            // Moving up scrolls the six-row window when there are more than 5
                            // rows. Wrapping from row 0 to the last row puts the window at
                            // slotCount - 6, so with 9 rows, focus 8 shows rows 3 to 8. Moving
                            // above the window's top pulls it up one row.
                            if (this.gc_.getKeyDtoA(MyCanvas.KEY_UP)) {
                                this.fishChangeFocus_ = (this.fishChangeFocus_ - 1 + slotCount) % slotCount;
                                if (5 < slotCount) {
                                    if (this.fishChangeFocus_ < this.fishChangeWorkFocus_) {
                                        this.fishChangeWorkFocus_--;
                                    }

                                    if (this.fishChangeFocus_ == slotCount - 1) {
                                        this.fishChangeWorkFocus_ = slotCount - 6;
                                    }
                                }

                                if (this.fishChangeFocus_ == 0) {
                                    this.fishChangeWorkFocus_ = 0;
                                }
                            }

                            // Moving below the window's last row (top + 5) scrolls it down one
                            // row. Wrapping back to row 0 resets the window to the top. Example: 9
                            // rows, window top 0, focus goes from 5 to 6; since 0 + 6 - 1 < 6, the
                            // top becomes 1.
                            if (this.gc_.getKeyDtoA(MyCanvas.KEY_DOWN)) {
                                this.fishChangeFocus_ = (this.fishChangeFocus_ + 1) % slotCount;
                                if (5 < slotCount && this.fishChangeWorkFocus_ + 6 - 1 < this.fishChangeFocus_) {
                                    this.fishChangeWorkFocus_++;
                                }

                                if (this.fishChangeFocus_ == 0) {
                                    this.fishChangeWorkFocus_ = 0;
                                }
                            }

                            // The empty row, or a stock entry whose id is ERR_NUM, opens the
                            // species picker to fill it. A real stocked species asks for
                            // confirmation first.
                            if (this.gc_.getKeyD(MyCanvas.KEY_SELECT)) {
                                this.flashDrawFlag_ = true;
                                int[] data = null;
                                if (this.fishChangeFocus_ < this.selectPanel_.setFishInfo.Count) {
                                    data = (int[])this.selectPanel_.setFishInfo[this.fishChangeFocus_];
                                }

                                if (data == null) {
                                    this.fishChangeExeNum_ = FISH_CHANGE_LIST_SELECT;
                                }
                                else if (data[MapChip2.SET_FISH_INFO_FISH_ID] == AppData.ERR_NUM) {
                                    this.fishChangeExeNum_ = FISH_CHANGE_LIST_SELECT;
                                }
                                else {
                                    this.selectMapChipDialog = EventWindow.createDialogWindow(-1, AppData.STRTBL[AppData.STR_HENKOUSIMASUKA], EventWindow.DIALOG_TYPE_YES_NO, AppData.NO);
                                    this.fishChangeExeNum_ = FISH_CHANGE_DIALOG;
                                }
                            }
                        }
                    }
                    else if (this.fishChangeExeNum_ == FISH_CHANGE_LIST_SELECT) {
                        this.gc_.setSoftLabel(string.Empty, AppData.STRTBL[AppData.STR_MODORU]);
                        if (this.gc_.getKeyD(MyCanvas.KEY_SOFT_2)) {
                            this.pictureBookPageFocus_ = 0;
                            this.pictureBookFocus_ = 0;
                            this.fishChangeExeNum_ = FISH_CHANGE_SELECT;
                        }
                        else {
                            // On every frame this screen is open, clears the new-icon mark on all
                            // picture-book species.
                            for (int i = 0; i < this.ap_.player.fishPictureBook.Length; i++) {
                                this.ap_.player.fishPictureBook[i][appli.obj.Player.FISHING_NEW_ICON] = AppData.NO;
                            }

                            if (this.fishPictureBook_ != null) {
                                int pageCount = this.fishPictureBook_.Count / 6;
                                if (0 < this.fishPictureBook_.Count - pageCount * 6) {
                                    pageCount++;
                                }

                                if (this.gc_.getKeyDtoA(MyCanvas.KEY_UP)) {
                                    this.pictureBookFocus_ = (this.pictureBookFocus_ - 1 + 6) % 6;
                                }

                                if (this.gc_.getKeyDtoA(MyCanvas.KEY_DOWN)) {
                                    this.pictureBookFocus_ = (this.pictureBookFocus_ + 1) % 6;
                                }

                                if (0 < pageCount) {
                                    if (this.gc_.getKeyDtoA(MyCanvas.KEY_LEFT)) {
                                        this.pictureBookPageFocus_ = (this.pictureBookPageFocus_ - 1 + pageCount) % pageCount;
                                    }

                                    if (this.gc_.getKeyDtoA(MyCanvas.KEY_RIGHT)) {
                                        this.pictureBookPageFocus_ = (this.pictureBookPageFocus_ + 1) % pageCount;
                                    }
                                }

                                // Example: page 2, row 4 picks fishPictureBook_[16].
                                if (this.gc_.getKeyD(MyCanvas.KEY_SELECT)) {
                                    int index = this.pictureBookPageFocus_ * 6 + this.pictureBookFocus_;
                                    if (index < this.fishPictureBook_.Count) {
                                        int[] entry = (int[])this.fishPictureBook_[index];
                                        // A new stock entry starts with zero fish. The species'
                                        // sightseeing, nature and popularity bonuses are added to
                                        // the panel once here; feeding adds them again for each
                                        // fish bred.
                                        int[] setInfo = new int[2];
                                        setInfo[MapChip2.SET_FISH_INFO_FISH_ID] = entry[2];
                                        setInfo[MapChip2.SET_FISH_INFO_FISH_NUM] = 0;
                                        appli.obj.Fish fish = this.ap_.defFishData[setInfo[MapChip2.SET_FISH_INFO_FISH_ID]];
                                        this.selectPanel_.defParamSightseeing += fish.addParamSightseeing;
                                        this.selectPanel_.defParamNature += fish.addParamNature;
                                        this.selectPanel_.defPramaPopular += fish.addPramaPopular;
                                        this.selectPanel_.setFishInfo.Add(setInfo);
                                        // The chosen species leaves the offer list. The page focus
                                        // is then pulled back if its page no longer exists, the
                                        // same way as for offices.
                                        this.fishPictureBook_.Remove(entry);
                                        pageCount = this.fishPictureBook_.Count / 6;
                                        if (0 < this.fishPictureBook_.Count - pageCount * 6) {
                                            pageCount++;
                                        }

                                        if (pageCount <= this.pictureBookPageFocus_) {
                                            this.pictureBookPageFocus_ = pageCount - 1;
                                            if (this.pictureBookPageFocus_ < 0) {
                                                this.pictureBookPageFocus_ = 0;
                                            }
                                        }

                                        this.fishChangeExeNum_ = FISH_CHANGE_SELECT;
                                    }
                                }
                            }
                            else if (this.gc_.getKeyD(MyCanvas.KEY_SELECT)) {
                                this.fishChangeExeNum_ = FISH_CHANGE_SELECT;
                            }
                        }
                    }
                    else if (this.fishChangeExeNum_ == FISH_CHANGE_DIALOG) {
                        int dialogResult = this.selectMapChipDialog.process();
                        if (dialogResult != EventWindow.RETURN_STATE_THIS) {
                            if (dialogResult == EventWindow.RETURN_STATE_DIALOG_YES) {
                                // YES removes the focused stock entry. It subtracts the species
                                // bonuses multiplied by the entry's current fish count plus the
                                // one added at stocking, so an entry holding 4 fish takes away 5
                                // times each bonus.
                                if (this.fishChangeFocus_ < this.selectPanel_.setFishInfo.Count) {
                                    int[] info = (int[])this.selectPanel_.setFishInfo[this.fishChangeFocus_];
                                    appli.obj.Fish fish = this.ap_.defFishData[info[MapChip2.SET_FISH_INFO_FISH_ID]];
                                    this.selectPanel_.defParamSightseeing -= fish.addParamSightseeing * (info[MapChip2.SET_FISH_INFO_FISH_NUM] + 1);
                                    this.selectPanel_.defParamNature -= fish.addParamNature * (info[MapChip2.SET_FISH_INFO_FISH_NUM] + 1);
                                    this.selectPanel_.defPramaPopular -= fish.addPramaPopular * (info[MapChip2.SET_FISH_INFO_FISH_NUM] + 1);
                                    this.selectPanel_.setFishInfo.RemoveAt(this.fishChangeFocus_);
                                }

                                // Rebuilds the species offer exactly as at init, so the removed
                                // species can be chosen again.
                                this.fishPictureBook_ = new List<object>();
                                int caughtCount = 0;
                                for (int i = 0; i < this.ap_.player.fishPictureBook.Length; i++) {
                                    if (this.ap_.player.fishPictureBook[i][appli.obj.Player.FISHING_NUM] != 0) {
                                        caughtCount++;
                                    }
                                }

                                if (0 < caughtCount) {
                                    for (int i = 0; i < this.ap_.player.fishPictureBook.Length; i++) {
                                        if (this.ap_.player.fishPictureBook[i][appli.obj.Player.FISHING_NUM] != 0) {
                                            int setCount = 0;
                                            for (int j = 0; j < this.selectPanel_.setFishInfo.Count; j++) {
                                                int[] info = (int[])this.selectPanel_.setFishInfo[j];
                                                if (info[MapChip2.SET_FISH_INFO_FISH_ID] != AppData.ERR_NUM && info[MapChip2.SET_FISH_INFO_FISH_ID] == i) {
                                                    setCount++;
                                                }
                                            }

                                            if (setCount == 0) {
                                                int[] entry = new int[3];
                                                entry[appli.obj.Player.FISHING_NUM] = this.ap_.player.fishPictureBook[i][appli.obj.Player.FISHING_NUM];
                                                entry[appli.obj.Player.FISHING_MAX_SIZE] = this.ap_.player.fishPictureBook[i][appli.obj.Player.FISHING_MAX_SIZE];
                                                entry[2] = i;
                                                this.fishPictureBook_.Add(entry);
                                            }
                                        }
                                    }
                                }
                                else {
                                    this.fishPictureBook_ = null;
                                }

                                // The list is now one entry shorter, so the row count and scroll
                                // window are recomputed with the same rules as the up key. This
                                // keeps the focused row inside the visible six.
                                int slotCount = this.fishChangeSetMaxNum_;
                                if (this.selectPanel_.setFishInfo.Count + 1 < this.fishChangeSetMaxNum_) {
                                    slotCount = this.selectPanel_.setFishInfo.Count + 1;
                                }

                                if (5 < slotCount) {
                                    if (this.fishChangeFocus_ < this.fishChangeWorkFocus_) {
                                        this.fishChangeWorkFocus_--;
                                    }

                                    if (this.fishChangeFocus_ == slotCount - 1) {
                                        this.fishChangeWorkFocus_ = slotCount - 6;
                                    }
                                }

                                if (this.fishChangeFocus_ == 0) {
                                    this.fishChangeWorkFocus_ = 0;
                                }

                                this.fishChangeExeNum_ = FISH_CHANGE_SELECT;
                            }

                            if (dialogResult == EventWindow.RETURN_STATE_DIALOG_NO) {
                                this.fishChangeExeNum_ = FISH_CHANGE_SELECT;
                            }

                            this.selectMapChipDialog = null;
                        }
                    }

                    // Leaving the stock menu drops the species list and all its cursors and
                    // returns to the command list.
                    if (this.fishChangeExeNum_ == FISH_CHANGE_END) {
                        this.fishChangeExeNum_ = FISH_CHANGE_INIT;
                        this.fishChangeFocus_ = 0;
                        this.fishPictureBook_ = null;
                        this.pictureBookFocus_ = 0;
                        this.pictureBookPageFocus_ = 0;
                        this.selectMapChipExeNum_ = SELECT_MAP_CHIP_SELECT;
                    }
                } else if (this.selectMapCommand_[this.selectMapChipFocus_][0] == COMMAND_CHANGE_SERVICE) {
                    // Hotel dish sub-menu. Here the panel is always the tile itself from
                    // getMapChip. initHotelList is called to prepare the dish list, and again
                    // after each dish is added.
                    if (this.hotelProExeNum_ == HOTEL_INIT) {
                        this.hotelFocus_ = 0;
                        this.hotelPageFocus_ = 0;
                        this.hotelSelectFocus_ = 0;
                        this.hotelSelectList_ = new List<object>();
                        this.selectPanel_ = this.getMapChip(this.selectPanelPos_.x, this.selectPanelPos_.y);
                        this.initHotelList();
                        this.hotelProExeNum_ = HOTEL_SELECT;
                    } else if (this.hotelProExeNum_ == HOTEL_SELECT) {
                        // Back leaves the dish menu. If no dish is set on the panel, a talk window
                        // with notDishStr is queued on ap_.subEvent.
                        this.gc_.setSoftLabel(string.Empty, AppData.STRTBL[AppData.STR_MODORU]);
                        if (this.gc_.getKeyD(MyCanvas.KEY_SOFT_2)) {
                            if (this.selectPanel_.setHotelInfo.Count <= 0) {
                                this.ap_.subEvent.Add(EventWindow.createTalkWindow(PRO_SELECT_MAP_CHIP, -1, string.Empty, notDishStr, string.Empty));
                            }

                            this.hotelProExeNum_ = HOTEL_END;
                        }
                        else {
                            // The slot cap comes from the chip type: 18, 19 and 20 map to
                            // MapChip2.SET_HOTEL_LV_1_MAX, LV_2_MAX and LV_3_MAX. It is then
                            // limited to the set dishes plus one empty row.
                            int slotCount = 0;
                            if (this.selectPanel_.chipType == MapChip2.TYPE_HOTEL_LV_1) {
                                slotCount = MapChip2.SET_HOTEL_LV_1_MAX;
                            }

                            if (this.selectPanel_.chipType == MapChip2.TYPE_HOTEL_LV_2) {
                                slotCount = MapChip2.SET_HOTEL_LV_2_MAX;
                            }

                            if (this.selectPanel_.chipType == MapChip2.TYPE_HOTEL_LV_3) {
                                slotCount = MapChip2.SET_HOTEL_LV_3_MAX;
                            }

                            if (this.selectPanel_.setHotelInfo.Count + 1 < slotCount) {
                                slotCount = this.selectPanel_.setHotelInfo.Count + 1;
                            }

                            if (this.gc_.getKeyDtoA(MyCanvas.KEY_UP)) {
                                this.hotelSelectFocus_ = (this.hotelSelectFocus_ - 1 + slotCount) % slotCount;
                            } else if (this.gc_.getKeyDtoA(MyCanvas.KEY_DOWN)) {
                                this.hotelSelectFocus_ = (this.hotelSelectFocus_ + 1) % slotCount;
                            } else if (this.gc_.getKeyD(MyCanvas.KEY_SELECT)) {
                                if (this.gc_.getKeyD(MyCanvas.KEY_SELECT)) {
                                    this.flashDrawFlag_ = true;
                                    int[] data = null;
                                    if (this.hotelSelectFocus_ < this.selectPanel_.setHotelInfo.Count) {
                                        data = (int[])this.selectPanel_.setHotelInfo[this.hotelSelectFocus_];
                                    }

                                    if (data == null) {
                                        this.hotelProExeNum_ = HOTEL_LIST_SELECT;
                                    }
                                    else {
                                        this.flashDrawFlag_ = true;
                                        this.selectMapChipDialog = EventWindow.createDialogWindow(-1, AppData.STRTBL[AppData.STR_HENKOUSIMASUKA], EventWindow.DIALOG_TYPE_YES_NO, AppData.NO);
                                        this.hotelProExeNum_ = HOTEL_DELETE_CHECK;
                                    }
                                }
                            } else if (this.gc_.checkKeyPulse(MyCanvas.KEY_1)) {
                                this.deleteHotelCook();
                            }
                        }
                    }
                    else if (this.hotelProExeNum_ == HOTEL_LIST_SELECT) {
                        this.gc_.setSoftLabel(string.Empty, AppData.STRTBL[AppData.STR_MODORU]);
                        if (this.gc_.getKeyD(MyCanvas.KEY_SOFT_2)) {
                            this.hotelProExeNum_ = HOTEL_SELECT;
                        }
                        else {
                            int listCount = this.hotelSelectList_.Count;
                            int pageCount = listCount / 6;
                            if (0 < listCount - pageCount * 6) {
                                pageCount++;
                            }

                            if (this.gc_.getKeyDtoA(MyCanvas.KEY_UP)) {
                                this.hotelFocus_ = (this.hotelFocus_ - 1 + 6) % 6;
                            }

                            if (this.gc_.getKeyDtoA(MyCanvas.KEY_DOWN)) {
                                this.hotelFocus_ = (this.hotelFocus_ + 1) % 6;
                            }

                            if (0 < pageCount) {
                                if (this.gc_.getKeyDtoA(MyCanvas.KEY_LEFT)) {
                                    this.hotelPageFocus_ = (this.hotelPageFocus_ - 1 + pageCount) % pageCount;
                                }

                                if (this.gc_.getKeyDtoA(MyCanvas.KEY_RIGHT)) {
                                    this.hotelPageFocus_ = (this.hotelPageFocus_ + 1) % pageCount;
                                }
                            }

                            if (this.gc_.getKeyD(MyCanvas.KEY_SELECT)) {
                                // The picked int[] is appended to the panel's setHotelInfo, and
                                // the list is prepared again through initHotelList.
                                int index = this.hotelPageFocus_ * 6 + this.hotelFocus_;
                                if (index < listCount) {
                                    int[] cook = (int[])this.hotelSelectList_[index];
                                    this.selectPanel_.setHotelInfo.Add(cook);
                                    this.initHotelList();
                                    this.hotelProExeNum_ = HOTEL_SELECT;
                                }
                            }
                        }
                    }
                    else if (this.hotelProExeNum_ == HOTEL_DELETE_CHECK) {
                        int dialogResult = this.selectMapChipDialog.process();
                        if (dialogResult == EventWindow.RETURN_STATE_DIALOG_YES) {
                            this.deleteHotelCook();
                        }

                        if (dialogResult == EventWindow.RETURN_STATE_DIALOG_NO) {
                            this.hotelProExeNum_ = HOTEL_SELECT;
                            this.selectMapChipDialog = null;
                        }
                    }

                    // Leaving the dish menu resets it to INIT and returns to the command list.
                    if (this.hotelProExeNum_ == HOTEL_END) {
                        this.hotelProExeNum_ = HOTEL_INIT;
                        this.selectMapChipExeNum_ = SELECT_MAP_CHIP_SELECT;
                    }
                } else if (this.selectMapCommand_[this.selectMapChipFocus_][0] == COMMAND_ADD_FOOD) {
                    // Feeding. Init creates fresh food and splash lists and resets the throw
                    // counter. It also creates a FishAreaManager for the tile, whose fishPlayer_
                    // is animated during the throw and which is dropped again at ADD_FOOD_END.
                    if (this.addFoodExeNum_ == ADD_FOOD_INIT) {
                        this.addFoods_ = new List<object>();
                        this.addFoodSplash_ = new List<object>();
                        this.throwCount_.resetNextTime();
                        this.throwCount_.resetPassCount();
                        this.ap_.fishAreaMana = new FishAreaManager(AppData.STRTBL[AppData.STR_IKESU]);
                        this.ap_.fishAreaMana.init(this.mapData[this.selectPanelPos_.y][this.selectPanelPos_.x]);
                        this.ap_.fishAreaMana.fishPlayer_.drawInfo.animeState = AppData.PLAYER_ANIME_ID_NO_THROW;
                        // Sets the default amount. A previous amount of 5 or less is raised to 5
                        // when the player holds at least 5 feed, and any amount above the feed
                        // held is lowered to it. Examples: last amount 2 with 40 held gives 5;
                        // last amount 50 with 40 held gives 40.
                        if (this.addFoodFocus_ <= 5 && 5 <= this.ap_.player.getFoodsNum()) {
                            this.addFoodFocus_ = 5;
                        }

                        if (this.ap_.player.getFoodsNum() < this.addFoodFocus_) {
                            this.addFoodFocus_ = this.ap_.player.getFoodsNum();
                        }

                        this.addFoodAddFishCheck_ = false;
                        this.addFoodSECheck_ = false;
                        this.addFoodNewFishBalloonCount_ = 0;
                        this.addFoodDicedeFocus_ = 0;
                        this.addFoodEndCount_ = 0;
                        this.addFoodWordFocus_ = 0;
                        this.addFoodPollution_ = 0;
                        this.addFoodEndFontAnime_ = 200;
                        // Like the stocking menu, this edits the parent panel when there is one,
                        // otherwise the tile itself.
                        this.selectPanel_ = this.getParentPanel(this.selectPanelPos_.x, this.selectPanelPos_.y);
                        if (this.selectPanel_ == null) {
                            this.selectPanel_ = this.getMapChip(this.selectPanelPos_.x, this.selectPanelPos_.y);
                        }

                        // The starting interval is 3. During the throw it is set again on every
                        // frame from the amount.
                        this.throwCount_.setInterval(3);
                        // Records each stocked species' fish count in addFoodAddOrgFishNum_ before
                        // feeding adds any fish.
                        this.addFoodAddOrgFishNum_ = new int[this.selectPanel_.setFishInfo.Count];
                        for (int i = 0; i < this.addFoodAddOrgFishNum_.Length; i++) {
                            int[] info = (int[])this.selectPanel_.setFishInfo[i];
                            this.addFoodAddOrgFishNum_[i] = info[MapChip2.SET_FISH_INFO_FISH_NUM];
                        }

                        // With no feed at all, an OK dialog is shown and the flow waits in
                        // ADD_FOOD_ERR instead of showing the amount screen.
                        if (this.ap_.player.getFoodsNum() <= 0) {
                            this.selectMapChipDialog = EventWindow.createDialogWindow(-1, AppData.STRTBL[AppData.STR_ESAGA_ARIMASEN], EventWindow.DIALOG_TYPE_OK);
                            this.addFoodExeNum_ = ADD_FOOD_ERR;
                        }
                        else {
                            this.addFoodExeNum_ = ADD_FOOD_SELECT;
                        }
                    }
                    else if (this.addFoodExeNum_ == ADD_FOOD_SELECT) {
                        this.gc_.setSoftLabel(string.Empty, AppData.STRTBL[AppData.STR_MODORU]);
                        if (this.gc_.getKeyD(MyCanvas.KEY_SOFT_2)) {
                            this.addFoodExeNum_ = ADD_FOOD_END;
                        }
                        else {
                            // addFoodDicedeFocus_ 0 is the amount row, where left/right change the
                            // count. 1 is the confirm row, the only place where the select key
                            // throws. Up or down toggles between the two rows.
                            if (this.addFoodDicedeFocus_ == 0) {
                                if (this.gc_.getKeyDtoA(MyCanvas.KEY_LEFT)) {
                                    // Held keys speed up. Up to a wait time of 20 the step is 1;
                                    // beyond that it is keyWaitTime / 20 * 10, so a wait of 45
                                    // changes the amount by 20 per repeat. The amount is kept
                                    // between 1 and the feed held.
                                    int keyWaitTime = this.gc_.getKeyWaitTime(MyCanvas.KEY_LEFT);
                                    if (keyWaitTime <= 20) {
                                        this.addFoodFocus_--;
                                    }
                                    else {
                                        this.addFoodFocus_ -= keyWaitTime / 20 * 10;
                                    }

                                    if (this.addFoodFocus_ < 1) {
                                        this.addFoodFocus_ = 1;
                                    }
                                }

                                if (this.gc_.getKeyDtoA(MyCanvas.KEY_RIGHT)) {
                                    int keyWaitTime = this.gc_.getKeyWaitTime(MyCanvas.KEY_RIGHT);
                                    if (keyWaitTime <= 20) {
                                        this.addFoodFocus_++;
                                    }
                                    else {
                                        this.addFoodFocus_ += keyWaitTime / 20 * 10;
                                    }

                                    if (this.ap_.player.getFoodsNum() < this.addFoodFocus_) {
                                        this.addFoodFocus_ = this.ap_.player.getFoodsNum();
                                    }
                                }
                            }

                            if (this.gc_.getKeyDtoA(MyCanvas.KEY_UP) || this.gc_.getKeyDtoA(MyCanvas.KEY_DOWN)) {
                                if (this.addFoodDicedeFocus_ == 0) {
                                    this.addFoodDicedeFocus_ = 1;
                                }
                                else {
                                    this.addFoodDicedeFocus_ = 0;
                                }
                            }

                            if (this.gc_.getKeyD(MyCanvas.KEY_SELECT) && this.addFoodDicedeFocus_ == 1) {
                                // At most 30 food objects are created for the animation. The full
                                // chosen amount is still taken from the player's feed and counted
                                // as money out in the TABLE_FOOD row.
                                int throwNum = this.addFoodFocus_;
                                if (30 <= throwNum) {
                                    throwNum = 30;
                                }

                                for (int i = 0; i < throwNum; i++) {
                                    // Each object starts hidden at the throw start point with
                                    // flyingCount 0. flyingCount is its progress along the curve
                                    // on a 0 to 4096 scale.
                                    ObjectBase food = new ObjectBase(ObjectBase.OBJ_TYPE_NONE);
                                    food.drawInfo.x = this.flyingStartPos_x_;
                                    food.drawInfo.y = this.flyingStartPos_y_;
                                    food.drawInfo.drawFlag = false;
                                    food.flyingCount = 0;
                                    this.addFoods_.Add(food);
                                }

                                this.ap_.player.subFood(this.addFoodFocus_);
                                this.ap_.player.moneyTableAdd[appli.obj.Player.TABLE_FOOD][appli.obj.Player.TABLE_MONEY_OUT] += this.addFoodFocus_;
                                this.addFoodExeNum_ = ADD_FOOD_THROW_FOOD;
                            }
                        }
                    }
                    else if (this.addFoodExeNum_ == ADD_FOOD_THROW_FOOD) {
                        this.gc_.setSoftLabel(string.Empty, string.Empty);
                        // The throw waits until the player's throw animation has passed once. The
                        // throw sound plays only on the first frame after that.
                        this.ap_.fishAreaMana.fishPlayer_.playAnime(AppData.fishManAnime, AppData.PLAYER_ANIME_ID_NO_THROW, 5, false);
                        if (1 <= this.ap_.fishAreaMana.fishPlayer_.animeCount.getPassCount()) {
                            if (!this.addFoodSECheck_) {
                                this.addFoodSECheck_ = true;
                                this.ap_.sndManager.playSe(AppData.SE_FOOD_THROW);
                            }

                            // passCount counts the throwCount_ intervals elapsed and is how many
                            // objects have been launched. Object i moves only once passCount
                            // exceeds i, so objects leave one after another. Larger amounts
                            // shorten the interval: 3 below 10 feed, 2 from 10, 1 from 20.
                            this.throwCount_.count();
                            int passCount = this.throwCount_.getPassCount();
                            this.throwCount_.setInterval(3);
                            if (10 <= this.addFoodFocus_) {
                                this.throwCount_.setInterval(2);
                            }

                            if (20 <= this.addFoodFocus_) {
                                this.throwCount_.setInterval(1);
                            }

                            if (30 <= this.addFoodFocus_) {
                                this.throwCount_.setInterval(1);
                            }

                            // flyingNum is the number of steps one flight takes: 32 below 5 feed,
                            // dropping by 2 per extra 5 feed, down to 20 at 30 or more. Example:
                            // 12 feed gives 28 steps, so each step adds 4096 / 28 = 146, and the
                            // object passes 4096 on its 29th step.
                            int flyingNum = 32;
                            if (5 <= this.addFoodFocus_) {
                                flyingNum = 30;
                            }

                            if (10 <= this.addFoodFocus_) {
                                flyingNum = 28;
                            }

                            if (15 <= this.addFoodFocus_) {
                                flyingNum = 26;
                            }

                            if (20 <= this.addFoodFocus_) {
                                flyingNum = 24;
                            }

                            if (25 <= this.addFoodFocus_) {
                                flyingNum = 22;
                            }

                            if (30 <= this.addFoodFocus_) {
                                flyingNum = 20;
                            }

                            for (int i = 0; i < passCount; i++) {
                                if (i < this.addFoods_.Count) {
                                    ObjectBase food = (ObjectBase)this.addFoods_[i];
                                    food.flyingCount += 4096 / flyingNum;
                                    if (food.flyingCount <= 4096) {
                                        food.drawInfo.drawFlag = true;
                                        // The start point is multiplied by 4096 and the returned
                                        // point is divided by 4096, so the curve is computed in
                                        // the same fixed-point scale as flyingCount.
                                        int[] pos = AppData.bezier(this.flyingStartPos_x_ * 4096, this.flyingStartPos_y_ * 4096, 282624L, -286720L, 380928L, 110592L, food.flyingCount, null);
                                        food.drawInfo.x = pos[0] / 4096;
                                        food.drawInfo.y = pos[1] / 4096;
                                        // The first time an object's y goes above 0, a splash is
                                        // spawned at its x. This happens once per object.
                                        if (!food.splashFlag && 0 < food.drawInfo.y) {
                                            food.splashFlag = true;
                                            ObjectBase splash = new ObjectBase(ObjectBase.OBJ_TYPE_SPLASH);
                                            splash.initSplash(food.drawInfo.x * 4096);
                                            this.addFoodSplash_.Add(splash);
                                        }
                                    }
                                    else {
                                        // Once past 4096, the object is hidden and
                                        // addFoodEndCount_ records how many objects have landed.
                                        // All objects move at the same speed and leave in order,
                                        // so the last one to land sets it to addFoods_.Count.
                                        this.addFoodEndCount_ = i + 1;
                                        food.drawInfo.drawFlag = false;
                                    }
                                }
                            }
                        }

                        // Splashes advance on every frame, even before the throw animation has
                        // finished. splashPro returning true removes that splash.
                        for (int i = 0; i < this.addFoodSplash_.Count; i++) {
                            ObjectBase splash = (ObjectBase)this.addFoodSplash_[i];
                            if (splash.splashPro()) {
                                this.addFoodSplash_.Remove(splash);
                                i--;
                            }
                        }

                        // The throw phase ends when every object has landed and no splash is left.
                        // The outcome is then computed once.
                        if (this.addFoods_.Count == this.addFoodEndCount_ && this.addFoodSplash_.Count == 0) {
                            this.addFoodAddFish_ = new int[this.selectPanel_.setFishInfo.Count];
                            for (int i = 0; i < this.selectPanel_.setFishInfo.Count; i++) {
                                int[] info = (int[])this.selectPanel_.setFishInfo[i];
                                // Fish gained per species is amount / addRate. The remainder adds
                                // one more fish with a figure of rest * 100 / (addRate * 2),
                                // compared against gc_.getRandInt(100). Example: 10 feed with
                                // addRate 4 gives 2 fish, and the remainder of 2 gives a figure of
                                // 25.
                                int addRate = this.ap_.defFishData[info[MapChip2.SET_FISH_INFO_FISH_ID]].addRate;
                                int addNum = this.addFoodFocus_ / addRate;
                                int rest = this.addFoodFocus_ % addRate;
                                if (0 < rest) {
                                    int rate = rest * 100 / (addRate * 2);
                                    if (this.gc_.getRandInt(100) <= rate) {
                                        addNum++;
                                    }
                                }

                                // Caps the gain so the stock stays within MapChip2.FISH_MAX_NUM.
                                // addNum steps down one at a time until it fits or reaches 0.
                                // Example: with room for 2 more fish, a planned gain of 5 becomes
                                // 2.
                                if (MapChip2.FISH_MAX_NUM < info[MapChip2.SET_FISH_INFO_FISH_NUM] + addNum) {
                                    while (true) {
                                        addNum--;
                                        if (info[MapChip2.SET_FISH_INFO_FISH_NUM] + addNum <= MapChip2.FISH_MAX_NUM || addNum <= 0) {
                                            break;
                                        }
                                    }
                                }

                                this.addFoodAddFish_[i] = addNum;
                            }

                            // checkNewFish gets the panel and the planned gains. Its result
                            // decides, at feeding cleanup, whether a new-fish event runs.
                            this.addFoodAddFishCheck_ = this.checkNewFish(this.selectPanel_, this.addFoodAddFish_);
                            // The pollution figure is half the feed amount: 90 feed gives 45, and
                            // 200 or more gives 100 or more.
                            int pollutionRatio = this.addFoodFocus_ * 100 / 200;
                            int totalAdd = 0;
                            for (int i = 0; i < this.addFoodAddFish_.Length; i++) {
                                totalAdd += this.addFoodAddFish_[i];
                            }

                            this.addFoodWordFocus_ = 0;
                            if (AppData.DEBUG_PRINT) {
                                System.Console.WriteLine("ratio=" + pollutionRatio);
                            }

                            // If the random draw falls within the figure, the nature loss grows
                            // with the figure, each later band overriding the earlier ones.
                            // Example: a figure of 45 gives 2 + getRandInt(2). The panel's nature
                            // never drops below 0.
                            if (this.gc_.getRandInt(100) <= pollutionRatio) {
                                this.addFoodPollution_ = 1;
                                if (20 <= pollutionRatio) {
                                    this.addFoodPollution_ = 1;
                                }

                                if (40 <= pollutionRatio) {
                                    this.addFoodPollution_ = 2 + this.gc_.getRandInt(2);
                                }

                                if (60 <= pollutionRatio) {
                                    this.addFoodPollution_ = 4 + this.gc_.getRandInt(3);
                                }

                                if (80 <= pollutionRatio) {
                                    this.addFoodPollution_ = 5 + this.gc_.getRandInt(5);
                                }

                                if (100 <= pollutionRatio) {
                                    this.addFoodPollution_ = 5 + this.gc_.getRandInt(10);
                                }

                                if (AppData.DEBUG_PRINT) {
                                    System.Console.WriteLine("汚染=" + this.addFoodPollution_);
                                }

                                this.selectPanel_.defParamNature -= this.addFoodPollution_;
                                if (this.selectPanel_.defParamNature < 0) {
                                    this.selectPanel_.defParamNature = 0;
                                }

                                // addFoodWordFocus_ picks the result message: 1 for pollution, 2
                                // for fish gained with no pollution, 0 otherwise.
                                this.addFoodWordFocus_ = 1;
                            }

                            if (this.addFoodWordFocus_ == 0 && 0 < totalAdd) {
                                this.addFoodWordFocus_ = 2;
                            }

                            // The result text animation restarts from 200.
                            this.addFoodEndFontAnime_ = 200;
                            this.addFoodExeNum_ = ADD_FOOD_THROW_END;
                        }
                    }
                    else if (this.addFoodExeNum_ == ADD_FOOD_THROW_END) {
                        this.gc_.setSoftLabel(string.Empty, string.Empty);
                        // Frame counter for the new-fish balloon; the modulo keeps it from
                        // overflowing.
                        this.addFoodNewFishBalloonCount_ = (this.addFoodNewFishBalloonCount_ + 1) % int.MaxValue;
                        // Counts down by 15 per frame from 200 and goes below 0 on the 14th frame
                        // (200 - 210). Only then is it clamped to 0 and the select key read.
                        this.addFoodEndFontAnime_ -= 15;
                        if (this.addFoodEndFontAnime_ < 0) {
                            this.addFoodEndFontAnime_ = 0;
                            if (this.gc_.getKeyD(MyCanvas.KEY_SELECT)) {
                                // If any fish were gained, each gaining species gets a staggered
                                // countdown of 200, 400, 600 and so on in list order. Species with
                                // no gain get -1. If nothing was gained, feeding ends right away.
                                int totalAdd = 0;
                                for (int i = 0; i < this.addFoodAddFish_.Length; i++) {
                                    totalAdd += this.addFoodAddFish_[i];
                                    if (AppData.DEBUG_PRINT) {
                                        System.Console.WriteLine("fish add" + this.addFoodAddFish_[i]);
                                    }
                                }

                                this.addFoodExeNum_ = ADD_FOOD_END;
                                if (0 < totalAdd) {
                                    this.addFoodAddFishAnime_ = new int[this.addFoodAddFish_.Length];
                                    int order = 1;
                                    for (int i = 0; i < this.addFoodAddFishAnime_.Length; i++) {
                                        if (0 < this.addFoodAddFish_[i]) {
                                            this.addFoodAddFishAnime_[i] = 200 * order++;
                                        }
                                        else {
                                            this.addFoodAddFishAnime_[i] = -1;
                                        }
                                    }

                                    this.addFoodExeNum_ = ADD_FOOD_RESULT;
                                }
                            }
                        }
                    }
                    else if (this.addFoodExeNum_ == ADD_FOOD_RESULT) {
                        // Each frame, every countdown above 0 drops by 15 and plays SE_7 on the
                        // frame it reaches 0 or below. Entries already at or below 0 are set to 0
                        // and counted as done. The first gain sounds on frame 14 and the second on
                        // frame 27 (400 - 405).
                        int doneCount = 0;
                        for (int i = 0; i < this.addFoodAddFishAnime_.Length; i++) {
                            if (this.addFoodAddFishAnime_[i] <= 0) {
                                this.addFoodAddFishAnime_[i] = 0;
                                doneCount++;
                            }
                            else {
                                this.addFoodAddFishAnime_[i] -= 15;
                                if (this.addFoodAddFishAnime_[i] <= 0) {
                                    this.ap_.sndManager.playSe(AppData.SE_7);
                                }
                            }
                        }

                        // Gains are committed only after every countdown has finished. Each stock
                        // count grows by its gain, and the panel's three params rise by the
                        // species bonuses times that gain.
                        if (this.addFoodAddFishAnime_.Length <= doneCount) {
                            for (int i = 0; i < this.selectPanel_.setFishInfo.Count; i++) {
                                int[] info = (int[])this.selectPanel_.setFishInfo[i];
                                info[MapChip2.SET_FISH_INFO_FISH_NUM] += this.addFoodAddFish_[i];
                                appli.obj.Fish fish = this.ap_.defFishData[info[MapChip2.SET_FISH_INFO_FISH_ID]];
                                this.selectPanel_.defParamSightseeing += fish.addParamSightseeing * this.addFoodAddFish_[i];
                                this.selectPanel_.defParamNature += fish.addParamNature * this.addFoodAddFish_[i];
                                this.selectPanel_.defPramaPopular += fish.addPramaPopular * this.addFoodAddFish_[i];
                            }

                            this.addFoodExeNum_ = ADD_FOOD_RESULT_END;
                        }
                    }
                    else if (this.addFoodExeNum_ == ADD_FOOD_RESULT_END) {
                        // Waits for one select press before leaving.
                        if (this.gc_.getKeyD(MyCanvas.KEY_SELECT)) {
                            this.addFoodExeNum_ = ADD_FOOD_END;
                        }
                    }
                    else if (this.addFoodExeNum_ == ADD_FOOD_ERR && this.selectMapChipDialog.process() == EventWindow.RETURN_STATE_DIALOG_YES) {
                        this.selectMapChipDialog = null;
                        this.addFoodExeNum_ = ADD_FOOD_END;
                    }

                    // Feeding cleanup drops the lists and the FishAreaManager, resets the state to
                    // INIT and returns to the command list. It may then start a fixed event.
                    if (this.addFoodExeNum_ == ADD_FOOD_END) {
                        this.addFoods_ = null;
                        this.addFoodSplash_ = null;
                        this.ap_.fishAreaMana = null;
                        this.addFoodAddFish_ = null;
                        this.addFoodExeNum_ = ADD_FOOD_INIT;
                        this.selectMapChipExeNum_ = SELECT_MAP_CHIP_SELECT;
                        // A pollution result runs the first-pollution event if checkExeEvent
                        // allows it, then returns at once, so no new-fish event runs in that call.
                        if (this.addFoodWordFocus_ == 1 && this.ap_.checkExeEvent(AppData.EVENT_FIRST_POLLUTION)) {
                            this.ap_.exeFixedEvent(AppData.EVENT_FIRST_POLLUTION);
                            return SELECT_MAP_CHIP_RETURN_STATE_THIS;
                        }

                        // When checkNewFish reported a new fish, the first-new-fish event runs if
                        // allowed, with an early return. Otherwise the second-new-fish event runs.
                        if (this.addFoodAddFishCheck_) {
                            if (this.ap_.checkExeEvent(AppData.EVENT_FIRST_NEW_FISH)) {
                                this.ap_.exeFixedEvent(AppData.EVENT_FIRST_NEW_FISH);
                                this.flashDrawFlag_ = true;
                                return SELECT_MAP_CHIP_RETURN_STATE_THIS;
                            }

                            this.ap_.exeFixedEvent(AppData.EVENT_SECOND_NEW_FISH);
                        }
                    }
                } else if (this.selectMapCommand_[this.selectMapChipFocus_][0] == COMMAND_USE_CARD) {
                    // Card and work commands are run by their own update methods.
                    this.updateSelectMapChipUseCard();
                } else if (this.selectMapCommand_[this.selectMapChipFocus_][0] == COMMAND_WORK) {
                    this.updateSelectMapChipWork();
                }
            }

            // Closing the menu resets it to INIT, so the next call starts from the top; the result
            // chosen earlier in this call is still returned.
            if (this.selectMapChipExeNum_ == SELECT_MAP_CHIP_END) {
                this.selectMapChipExeNum_ = SELECT_MAP_CHIP_INIT;
            }

            return result;
        }
    }
}
