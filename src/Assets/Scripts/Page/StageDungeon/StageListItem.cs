/*
 * Fills one row of the stage list and decides whether its stage can be entered. Build resets the
 * row, then derives chkEnable from the player's furthest section and stage in normal or hard mode
 * and narrows it by the main tutorial quest. Type 3 sections then override the result. That result
 * greys the row and gates onClickInfo, which passes the stage idx to callback. Build also fills
 * the new marker, first-clear reward, puzzle piece, AP cost, label and a guide arrow.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;

class StageListItem: MonoBehaviour {
	public Image imgHasPuzzle;
	public Image imgNoPuzzle;
	public Text textUseAp;
	public Text textUseApTuto;
	public Text textStageName;
	public Text textStageDesc;
	public Text textReq;
	public Action<int> callback;
    public Button btnStage;
    private StageModel model;

	public GameObject itemSlot;

	public GameObject objPuzzle;
	public ItemSlot itemSlotPuzzle;

    public GameObject arrowTutorial;
    
    public Image imgNew;
    public bool chkEnable;

    public Image imgLock;

    /// <summary>
    /// True when the section's view info marks this stage as new; forced false for type 3 sections
    /// and by Clear.
    /// </summary>
    public bool chkCurrent;
	
	/// <summary>
	/// Resets every text, slot and flag so a row reused for another stage keeps nothing from the
	/// previous one.
	/// </summary>
	public void Clear() {
		model = null;

        textReq.text = string.Empty;
        textUseAp.text = string.Empty;
        textUseApTuto.text = string.Empty;
        this.textStageName.text = string.Empty;
        textStageDesc.text = string.Empty;

        objPuzzle.SetActive(false);
        itemSlotPuzzle.Clear();
        itemSlot.GetComponent<ItemSlot>().Clear();

        arrowTutorial.SetActive(false);
        imgNew.enabled = false;
        chkEnable = false;
        imgLock.enabled = false;
        chkCurrent = false;
    }
	
	public void setCallback(Action<int> callback) {
		this.callback = callback;
	}

    public void Build(StageModel stageModel, int mode2) {
        Clear();

        chkEnable = false;

		model = stageModel;

		SectionModel sectionModel = MapData.getSectionModel(stageModel.section_id);

        Section sectionData = MapData.getSection(model.section_id);
        if (sectionData != null) {
            // View info is indexed from zero while stage idx starts at 1, hence idx - 1; a
            // positive entry marks the stage as new.
            if (sectionData.getViewInfo(model.idx - 1) > 0) {
                imgNew.enabled = true;
                chkCurrent = true;
            } else {
                imgNew.enabled = false;
                chkCurrent = false;
            }
        } else {
            imgNew.enabled = false;
            chkCurrent = false;
        }

        // mode2 2 reads the hard-mode record and 1 the normal one; any other value keeps
        // last_section at 0. Hard mode may stay at section 0 while normal mode is raised to 1, and
        // last_stage is raised to 1 in every mode, so stage idx 1 passes the index check.
        int last_section = 0;
        int last_stage = 0;
        if (mode2 == 2) {
            last_section = PlayerData.player.last_hard_section;
            last_stage = PlayerData.player.last_hard_stage;
            if (last_section <= 0) {
                last_section = 0;
            }
        } else if (mode2 == 1) {
            last_section = PlayerData.player.last_section;
            last_stage = PlayerData.player.last_stage;
            if (last_section <= 0) {
                last_section = 1;
            }
        }

        if (last_stage <= 0) {
            last_stage = 1;
        }

        // Sections before last_section are fully open; otherwise only the stage index is compared
        // with last_stage. For example, last_section 3 with last_stage 4 opens all of section 2,
        // passes stage 4 of section 3 on to the tutorial check, and locks stage 5.
        if (model.section_id < last_section) {
            chkEnable = true;
        } else if (stageModel.idx <= last_stage) {
            // With tutorial at 0 or below, the main quest's idx caps the stage index: quest 1
            // allows stage 1, quests 2–3 up to stage 2, 4–5 up to 3, 6–8 up to 5, and 9 up to 6,
            // so quest 7 opens stages 1–5. With no quest the stage opens, while a quest idx above
            // 9 matches no branch and leaves it locked.
            if (PlayerData.player.tutorial <= 0) {
                Quest2 quest2 = null;
                if (Quest2Data.mainQuestQcode > 0) {
                    quest2 = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
                }

                if (quest2 == null) {
                    chkEnable = true;
                }
                else if (quest2.idx <= 1) {
                    if (stageModel.idx <= 1) {
                        chkEnable = true;
                    }
                }
                else if (quest2.idx <= 3) {
                    if (stageModel.idx <= 2) {
                        chkEnable = true;
                    }
                }
                else if (quest2.idx <= 5) {
                    if (stageModel.idx <= 3) {
                        chkEnable = true;
                    }
                }
                else if (quest2.idx <= 8) {
                    if (stageModel.idx <= 5) {
                        chkEnable = true;
                    }
                }
                else if (quest2.idx <= 9) {
                    if (stageModel.idx <= 6) {
                        chkEnable = true;
                    }
                }

            } else {
                chkEnable = true;
            }

           
        } else {
            chkEnable = false;
        }

        //시련의 던전은 알림 아이콘 없애기
        if (sectionModel.type == 3) {
            imgNew.enabled = false;
            string stageMsgS = L.get("ID_PAGE_STAGE_MSG_SPECIAL_DAY_REQ_LEVEL", stageModel.req_level.ToString());
            StringBuilder sbMsgS = new StringBuilder();
            if (PlayerData.player.level >= stageModel.req_level) {
                sbMsgS.Append("<color=#b4ff00>").Append(stageMsgS).Append("</color>").ToString();
            } else {
                sbMsgS.Append("<color=#620000>").Append(stageMsgS).Append("</color>").ToString();
            }
            
            textReq.text = sbMsgS.ToString();

            chkCurrent = false;
            chkEnable = true;
        }
        
        // Locked rows get the grey material and the lock icon, and they lose the new marker even
        // if view info set it.
        if (chkEnable) {
            imgHasPuzzle.material = null;
            imgNoPuzzle.material = null;
            imgLock.enabled = false;
        } else {
            imgHasPuzzle.material = ImageLoader.grayMaterial;
            imgNoPuzzle.material = ImageLoader.grayMaterial;
            imgLock.enabled = true;
            imgNew.enabled = false;
        }

		// first_reward is parsed by RewardItem. Stage info above 0 at idx - 1 means the reward was
		// already earned, so the slot is also marked complete. The locked state is passed to
		// onBuild, and a stage with no reward builds an empty slot.
		if(stageModel.first_reward !=null && stageModel.first_reward.Length > 0) {
			RewardItem r = new RewardItem(stageModel.first_reward);
			Section section = MapData.getSection(stageModel.section_id);
			if(section != null && section.getSatgeInfo(stageModel.idx - 1) > 0) {
                itemSlot.GetComponent<ItemSlot>().onBuild(r, !chkEnable);
                itemSlot.GetComponent<ItemSlot>().onComplete();
            } else {
                itemSlot.GetComponent<ItemSlot>().onBuild(r, !chkEnable);
            }	
        } else {
            itemSlot.GetComponent<ItemSlot>().onBuild(null, false);
        }

		textUseAp.text = model.use_ap.ToString();

		// Labels use the section model's idx, not section_id: section idx 2, stage 5 reads "2-5".
		// Section 1 gets a "Tutorial" prefix, and its AP cost moves to textUseApTuto.
		if(stageModel.section_id == 1) {
			this.textStageName.text = "Tutorial " + sectionModel.idx + "-" + model.idx;
			textStageDesc.text = model.name;
			textUseAp.text = string.Empty;
			textUseApTuto.text = model.use_ap.ToString();
		} else {
			this.textStageName.text = sectionModel.idx + "-" + model.idx;
			textStageDesc.text = model.name;
			textUseAp.text = model.use_ap.ToString();
			textUseApTuto.text = string.Empty;
		}

		//시련의 던전은 AP 표시 없애기
		if(sectionModel.type == 3) {
			textUseAp.text = string.Empty;
			this.textStageName.text = sectionModel.name;
			textUseApTuto.text = model.use_ap.ToString();
		}

		// The puzzle string is a reward whose id names the puzzle and whose amount is the piece
		// number; the piece counts as owned when the player's puzzle info at amount - 1 is above
		// 0.
		string puzzle = model.puzzle;
		if(puzzle == null || puzzle.Length <= 0) {
			imgHasPuzzle.enabled = false;
			imgNoPuzzle.enabled = true;

			if(objPuzzle.activeSelf) {
				objPuzzle.SetActive(false);
			}
		} else {
			imgHasPuzzle.enabled = true;
			imgNoPuzzle.enabled = false;

			RewardItem puzzleReward = new RewardItem(puzzle);
			PuzzleModel puzzleModel = CollectionData.getPuzzle(puzzleReward.id);

			StringBuilder sbImageName = new StringBuilder();
			sbImageName.Append(puzzleModel.image).Append("_").Append(puzzleReward.amount.ToString());
			if(!objPuzzle.activeSelf) {
				objPuzzle.SetActive(true);
			}

			itemSlotPuzzle.onBuild(puzzleReward, false);

			Puzzle playerPuzzle = CollectionData.getPlayerPuzzle(puzzleModel.id);
			if(playerPuzzle != null) {
				if(playerPuzzle.getPuzzleInfo(puzzleReward.amount - 1) > 0) {
					itemSlotPuzzle.onComplete();
				}
			}
		}

        
        
        // The guide arrow depends only on the quest, not on chkEnable. While the main quest is in
        // state 1 with a dungeon or player-level condition, quest idx 1, 3, 5, 6, 8 and 9 point at
        // stages 1 to 6 in that order.
        if (PlayerData.player.tutorial <= 0) {
            Quest2 quest2 = null;
            if (Quest2Data.mainQuestQcode > 0) {
                quest2 = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
            }

            if (quest2 != null && quest2.state == 1) {
                if (quest2.cond == "do_dungeon_fix" || quest2.cond == "reach_player_level") {
                    if (quest2.idx == 1) {
                        if (stageModel.idx == 1) {
                            onViewArrow();
                        }
                    } else if (quest2.idx == 3) {
                        if (stageModel.idx == 2) {
                            onViewArrow();
                        }
                    } else if (quest2.idx == 5) {
                        if (stageModel.idx == 3) {
                            onViewArrow();
                        }
                    } else if (quest2.idx == 6) {
                        if (stageModel.idx == 4) {
                            onViewArrow();
                        }
                    } else if (quest2.idx == 8) {
                        if (stageModel.idx == 5) {
                            onViewArrow();
                        }
                    } else if (quest2.idx == 9) {
                        if (stageModel.idx == 6) {
                            onViewArrow();
                        }
                    }
                }
            }
        }
	}
	
	/// <summary>
	/// The click sound plays even for locked rows. The callback runs, and the arrow hides, only
	/// when the row is enabled and a callback is set.
	/// </summary>
	public void onClickInfo() {
		if(model != null) {
            SoundManager.playSound(SoundManager.Ch.UI, "click");

            if (!chkEnable) {
                return;
            }
			if(callback != null) {
				callback(model.idx);
                onArrowHide();
            }
		}
	}

	/// <summary>
	/// Unlike Clear, this also drops the callback and ends the reward slot.
	/// </summary>
	public void OnEnd() {
		Clear();
		callback = null;
		itemSlot.GetComponent<ItemSlot>().onEnd();
	}

    public void onViewArrow() {
        arrowTutorial.SetActive(true);
    }

    public void onArrowHide() {
        arrowTutorial.SetActive(false);
    }
}
