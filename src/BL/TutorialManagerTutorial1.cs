/*
 * Runs each tutorial chapter as a small step machine. Each public chapter method hides all
 * overlays and stops if isSkip is set. Otherwise, while tutorialStep has not passed its chapter,
 * it runs the matching State method for the given step and returns true. State steps show an
 * overlay layer and arrow, play a named scenario, or on the last step write the next chapter into
 * UserData.tutorialStep, save it and move to the next screen or battle. Later steps are entered by
 * further calls with the next number, some of them from callbacks here, such as the movie
 * callbacks in Adventure1State.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Linq;
using BL;

namespace BL
{
	public partial class TutorialManager
	{
        /// <summary> 出だし専用のアドベンチャーバトル </summary>
        /// <param name="step"></param>
        public bool Adventure1(int step)
        {
            // CloseAll runs before the skip and clear checks, so even a call that returns false
            // leaves no tutorial overlay visible.
            CloseAll();

            if (isSkip)
                return false;

            // ADVENTURE1 is 0, so this passes only while tutorialStep is 0 or below.
            if (!TutorialClear(Type.ADVENTURE1))
            {
                Debug.Log("Adventure1 step:" + step);
                Adventure1State(step);
                return true;
            }
            return false;
        }

        void Adventure1State(int step)
        {
            switch (step)
            {
                case 0:
                    // プロローグムービー再生
                    GameObject moviePlayerPrologue = Utility.Instantiate(movieUrlDirect, SingletonMonoBehaviour<ScreenManager>.instance.DialogBase);
                    moviePlayerPrologue.GetComponent<MoviePlayer>().SetPlayURL_Direct(() =>
                    {
                        Adventure1(1);
                    }, true, MoviePlayer.VIDEOTYPE.PROLOG);
                    break;
                case 1:
                    // Step 1 plays the opening movie and chains to step 2 the same way.
                    GameObject moviePlayer = Utility.Instantiate(mMoviePlayer, SingletonMonoBehaviour<ScreenManager>.instance.DialogBase);
                    moviePlayer.GetComponent<MoviePlayer>().SetPlayURL_Direct(() =>
                    {
                        Adventure1(2);
                    }, true, MoviePlayer.VIDEOTYPE.OPENING);
                    break;
                case 2:
                    // After the first scenario the local step becomes BATTLE1 before the save, so
                    // TutorialClear(ADVENTURE1) is already true; the battle coroutine starts only
                    // once the save finishes.
                    StartCoroutine(PlayAdventure("ms_001_1c", () =>
                    {
                        // 次のチュートリアルに移動
                        Singleton<UserData>.instance.tutorialStep = (int)Type.BATTLE1;

                        // チュートリアルのステップを更新した事をサーバーに保存
                        SaveTutorial(Singleton<UserData>.instance.tutorialStep, () =>
                        {
                            // 戦闘してみように動く
                            StartCoroutine(coTutorialBattle());
                        });

                    }));
                    break;
                default:
                    break;
            }
        }

		/// <summary>
		/// 戦闘してみよう
		/// </summary>
		/// <param name="step"></param>
		public bool Battle1(int step)
		{
			CloseAll();

			if (isSkip)
				return false;

			// BATTLE1 is 1, so the gate passes while tutorialStep is at most 1 and closes once
			// step 1 below sets STORY1.
			if (!TutorialClear(Type.BATTLE1))
			{
				Debug.Log("Battle1 step:" + step);
				Battle1State(step);
				return true;
			}
			return false;
		}

		void Battle1State(int step)
		{
			switch (step)
			{
				case 0:
					// isPlaying stays true from before the one-second delay until tutorial_battle1
					// ends.
					isPlaying = true;
					StartCoroutine(PlayAdventure("tutorial_battle1", () =>
													{
														isPlaying = false;

													}, 1.0f));
					break;
				case 1:
					// Battle input stays blocked across both the scenario and the save, and is
					// restored only in the save callback just before leaving for the chapter
					// select screen.
					SingletonMonoBehaviour<IXVEBEXManager>.instance.battleTopGraphicRaycaster.enabled = false;
					StartCoroutine(PlayAdventure("tutorial_battle2", () =>
																		{
                                                                            // 次のチュートリアルへ移動
                                                                            Singleton<UserData>.instance.tutorialStep = (int)Type.STORY1;

																			// チュートリアルのステップを更新した事をサーバーに保存
																			SaveTutorial(Singleton<UserData>.instance.tutorialStep, () =>
																			{
																                SingletonMonoBehaviour<IXVEBEXManager>.instance.battleTopGraphicRaycaster.enabled = true;
																                SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.HomeScenarioMainChapterSelect);
                                                                            });
																		}));
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// ストーリーを見てみよう
		/// </summary>
		/// <param name="step"></param>
		public bool Story1(int step)
		{
			CloseAll();

			if (isSkip)
				return false;

			if (!TutorialClear(Type.STORY1))
			{
				Story1State(step);
				return true;
			}
			return false;
		}

		void Story1State(int step)
		{
			switch (step)
			{
				case 0:
					// Shows the overlay and arrow together with the scenario; the chapter moves on
					// only on a later Story1(1) call.
					mLayerStory1.SetActive(true);
					ArrowMove(215, 131);
					// No callback is passed, so nothing follows automatically when tutorial_story1
					// ends.
					StartCoroutine(PlayAdventure("tutorial_story1"));
					break;
				case 1:
					// 次のチュートリアルへ移動
					Singleton<UserData>.instance.tutorialStep = (int)Type.BATTLE2;

					// チュートリアルのステップを更新した事をサーバーに保存
					SaveTutorial(Singleton<UserData>.instance.tutorialStep, () =>
					{
						// 戦闘しようぜに動く
						StartCoroutine(coTutorialBattle());
					});
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// もう一回戦ってみよう
		/// </summary>
		/// <param name="step"></param>
		public bool Battle2(int step)
		{
			CloseAll();

			if (isSkip)
				return false;

			if (!TutorialClear(Type.BATTLE2))
			{
				Battle2State(step);
				return true;
			}
			return false;
		}

		void Battle2State(int step)
		{
			switch (step)
			{
				case 0:
					isPlaying = true;
					// Waits one second before tutorial_battle3; isPlaying drops when it ends.
					StartCoroutine(PlayAdventure("tutorial_battle3", () =>
													{
														isPlaying = false;

													}, 1.0f));
					break;
				case 1:
					// Input to the battle screen is blocked while tutorial_battle4 runs; the
					// callback restores it but leaves isPlaying true.
					SingletonMonoBehaviour<IXVEBEXManager>.instance.battleTopGraphicRaycaster.enabled = false;
					mLayerBattle2_1.SetActive(true);
					ArrowMove(349, 307);
					// ArrowMove placed the arrow at z 0; this line puts it at z 1000 with the same
					// x and y.
					mArrow.localPosition = new Vector3(349, 307, 1000.0f);
					isPlaying = true;
					StartCoroutine(PlayAdventure("tutorial_battle4", () =>
														{
															SingletonMonoBehaviour<IXVEBEXManager>.instance.battleTopGraphicRaycaster.enabled = true;

														}));
					break;
				case 2:
					SingletonMonoBehaviour<IXVEBEXManager>.instance.battleTopGraphicRaycaster.enabled = false;
					mLayerBattle2_2.SetActive(true);
					// Moves this overlay into the battle hierarchy, as the Battle3 and
					// StageSelect1 battle steps do with theirs.
					mLayerBattle2_2.transform.parent = mBattleTransform;
					ArrowMove(292, 69);
					mArrow.localPosition = new Vector3(292, 69, 1000.0f);
					isPlaying = true;
					SingletonMonoBehaviour<IXVEBEXManager>.instance.battleTopGraphicRaycaster.enabled = true;

					isPlaying = false;
					break;
				case 3:
					// Step 3 only hides the second overlay; the chapter ends on step 4.
					mLayerBattle2_2.SetActive(false);
					break;
				case 4:
					// 次の説明へ
					Singleton<UserData>.instance.tutorialStep = (int)Type.STORY2;

					// チュートリアルのステップを更新した事をサーバーに保存
					SaveTutorial(Singleton<UserData>.instance.tutorialStep, () =>
					{
						SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.HomeScenarioMainChapterSelect);
					});
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// 2章へ進もう
		/// </summary>
		/// <param name="step"></param>
		public bool Story2(int step)
		{
			CloseAll();

			if (isSkip)
				return false;

			if (!TutorialClear(Type.STORY2))
			{
				Story2State(step);
				return true;
			}
			return false;
		}

		void Story2State(int step)
		{
			switch (step)
			{
				case 0:
					mLayerStory2.SetActive(true);
					ArrowMove(215, 40);
					StartCoroutine(PlayAdventure("tutorial_story2"));
					break;
				case 1:
					// 次の説明へ
					Singleton<UserData>.instance.tutorialStep = (int)Type.HOME1;

					// チュートリアルのステップを更新した事をサーバーに保存
					SaveTutorial(Singleton<UserData>.instance.tutorialStep, () =>
					{
						SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.Home);
					});
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// ホームへ移動
		/// </summary>
		/// <param name="step"></param>
		public bool Home1(int step)
		{
			CloseAll();

			if (isSkip)
				return false;

			if (!TutorialClear(Type.HOME1))
			{
				Home1State(step);
				return true;
			}
			return false;
		}

		void Home1State(int step)
		{
			switch (step)
			{
				case 0:
					// Home1 has a single step: after tutorial_home1 the step becomes BATTLE3, and
					// the third tutorial battle loads once the save completes.
					StartCoroutine(PlayAdventure("tutorial_home1", () =>
					{
						// 次の説明へ
						Singleton<UserData>.instance.tutorialStep = (int)Type.BATTLE3;

						// チュートリアルのステップを更新した事をサーバーに保存
						SaveTutorial(Singleton<UserData>.instance.tutorialStep, () =>
						{
							// 3度目の戦闘がブレイク発生で
							StartCoroutine(coTutorialBattle());
						});
					}));
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// もう一回戦ってみよう
		/// </summary>
		/// <param name="step"></param>
		public bool Battle3(int step)
		{
			CloseAll();

			if (isSkip)
				return false;

			if (!TutorialClear(Type.BATTLE3))
			{
				Battle3State(step);
				return true;
			}
			return false;
		}

		void Battle3State(int step)
		{
			switch (step)
			{
				case 0:
					isPlaying = true;

					StartCoroutine(PlayAdventure("tutorial_battle5", () =>
														{
															isPlaying = false;
														}, 1.0f));
					break;
				// Steps 1 and 2 block battle input while their scenario runs; step 2 shows the
				// first overlay and arrow only after tutorial_battle7 ends.
				case 1:
					isPlaying = true;
					SingletonMonoBehaviour<IXVEBEXManager>.instance.battleTopGraphicRaycaster.enabled = false;
					StartCoroutine(PlayAdventure("tutorial_battle6", () =>
														{
															SingletonMonoBehaviour<IXVEBEXManager>.instance.battleTopGraphicRaycaster.enabled = true;
															isPlaying = false;
														}
									));
					break;
				case 2:
					isPlaying = true;
					SingletonMonoBehaviour<IXVEBEXManager>.instance.battleTopGraphicRaycaster.enabled = false;
					StartCoroutine(PlayAdventure("tutorial_battle7", () =>
									{
										SingletonMonoBehaviour<IXVEBEXManager>.instance.battleTopGraphicRaycaster.enabled = true;

										mLayerBattle3_1.SetActive(true);
										ArrowMove(568, 186);
										mArrow.localPosition = new Vector3(568, 186, 1000.0f);
									}));

					break;
				// Step 3 shows the second overlay inside the battle hierarchy; isPlaying, set in
				// step 2, stays true until step 4.
				case 3:

					mLayerBattle3_2.SetActive(true);
					mLayerBattle3_2.transform.parent = mBattleTransform;
					ArrowMove(165, -142);
					mArrow.localPosition = new Vector3(165, -142, 1000.0f);
					break;
				case 4:
					// Step 4 clears isPlaying and hides the second overlay; the save comes in step
					// 5.
					isPlaying = false;
					mLayerBattle3_2.SetActive(false);
					break;
				case 5:
					Singleton<UserData>.instance.tutorialStep = (int)Type.BATTLE_RESULT;

					// チュートリアルのステップを更新した事をサーバーに保存
					SaveTutorial(Singleton<UserData>.instance.tutorialStep, () =>
					{
						// Opens the result screen only after BATTLE_RESULT has been saved.
						SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.QuestBattleResult);
					});
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// 戦闘結果
		/// </summary>
		/// <param name="step"></param>
		public bool BattleResult(int step)
		{
			CloseAll();

			if (isSkip)
				return false;

			if (!TutorialClear(Type.BATTLE_RESULT))
			{
				BattleResultState(step);
				return true;
			}
			return false;
		}

		void BattleResultState(int step)
		{
			switch (step)
			{
				// Step 0 does nothing beyond the CloseAll in BattleResult, which hides any
				// leftover overlays.
				case 0:
					break;
				case 1:
					// Steps 1 and 2 each hold isPlaying true only while their own result scenario
					// plays.
					isPlaying = true;
					StartCoroutine(PlayAdventure("tutorial_result1", () =>
													{

														isPlaying = false;

													}));
					break;
				case 2:
					isPlaying = true;
					StartCoroutine(PlayAdventure("tutorial_result2", () =>
													{

														isPlaying = false;

													}));
					break;
				case 3:
					Singleton<UserData>.instance.tutorialStep = (int)Type.SHOP_TOP;

					SaveTutorial(Singleton<UserData>.instance.tutorialStep, () =>
					{
						SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.Home);
					});
					break;
				default:
					break;
			}
		}

		public bool ShopTop(int step)
		{
			CloseAll();

			if (isSkip)
				return false;

			if (!TutorialClear(Type.SHOP_TOP))
			{
				ShopTopState(step);
				return true;
			}
			return false;
		}

		void ShopTopState(int step)
		{
			switch (step)
			{
				case 0:
					StartCoroutine(PlayAdventure("tutorial_home2", () =>
					{
						mLayerHome4.SetActive(true);
						ArrowMove(266, -191);
					}));
					break;
				case 1:
					// Builds for which Define.IsStore returns true play a separate shop scenario
					// sheet.
					string csvname = "tutorial_shop1";
					if (Define.IsStore())
					{
						csvname = "tutorial_shop1_store";
					}
					// After the scenario, tutorialStep is set to GACHA in memory with no save call
					// in this step, and then the shop overlay and arrow appear.
					StartCoroutine(PlayAdventure(csvname, () =>
					{
						// 次の説明へ
						Singleton<UserData>.instance.tutorialStep = (int)Type.GACHA;

						mShopTop_1.SetActive(true);
						ArrowMove(341, -240);
					}));
					break;
				default:
					break;
			}
		}

		public bool Gacha(int step)
		{
			CloseAll();

			if (isSkip)
				return false;

			if (!TutorialClear(Type.GACHA))
			{
				GachaState(step);
				return true;
			}
			return false;
		}

		void GachaState(int step)
		{
			switch (step)
			{
				case 0:
					StartCoroutine(PlayAdventure("tutorial_shop2", () =>
													{
														// The card selection dialog opens only after
														// tutorial_shop2 finishes, and then Set is called on
														// its TutorialSelectDialog.
														mTutorialCardSelect.SetActive(true);
														mTutorialCardSelect.GetComponent<TutorialSelectDialog>().Set();
													}));
					break;
				case 1:
					// Step 1 sets HOME2 in memory and returns to Home without a save call.
					Singleton<UserData>.instance.tutorialStep = (int)Type.HOME2;
					SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.Home);
					break;
				default:
					break;
			}
		}

		public bool Home2(int step)
		{
			CloseAll();

			if (isSkip)
				return false;

			if (!TutorialClear(Type.HOME2))
			{
				Home2State(step);
				return true;
			}
			return false;
		}

		void Home2State(int step)
		{
			switch (step)
			{
				case 0:
					isPlaying = true;

					// 次の説明へ
					Singleton<UserData>.instance.tutorialStep = (int)Type.TRAINING_CHARA;

					// チュートリアルのステップを更新した事をサーバーに保存
					SaveTutorial(Singleton<UserData>.instance.tutorialStep);

					// The save above was started without a callback and is not waited for, so
					// tutorial_home3 plays while it runs.
					StartCoroutine(PlayAdventure("tutorial_home3", () =>
													{
														mLayerHome3.SetActive(true);
														ArrowMove(18, -192);

														isPlaying = false;
													}));
					break;
				default:
					break;
			}
		}

		public bool TrainingChara(int step)
		{
			Debug.Log("TrainingChara:" + step);

			CloseAll();
			if (isSkip)
				return false;

			if (!TutorialClear(Type.TRAINING_CHARA))
			{
				TrainingCharaState(step);
				return true;
			}

			return false;
		}

		void TrainingCharaState(int step)
		{
			Debug.Log("TrainingCharaState:" + step);

			switch (step)
			{
				case 0:
					// The partner id of the last card picks which of five overlays and arrow
					// positions to show; ids other than 2 to 6 show none, but tutorial_mix1 still
					// plays. Last throws on an empty card list.
					int partnerId = Singleton<UserData>.instance.userCards.Last().partnerId;
					if (partnerId == 4)
					{//バハムート
						mTrainingChara_1.SetActive(true);
						ArrowMove(-535, 164);
					}
					else if (partnerId == 2)
					{//ユラ
						mTrainingChara_2.SetActive(true);
						ArrowMove(-384, 164);
					}
					else if (partnerId == 3)
					{//エルドレッド
						mTrainingChara_3.SetActive(true);
						ArrowMove(-236, 164);
					}
					else if (partnerId == 5)
					{//ニーツ
						mTrainingChara_4.SetActive(true);
						ArrowMove(-535, -5);
					}
					else if (partnerId == 6)
					{//ゼロ
						mTrainingChara_5.SetActive(true);
						ArrowMove(-384, -5);
					}

					StartCoroutine(PlayAdventure("tutorial_mix1"));
					break;

				// Steps 1 to 5 each show one overlay and move the arrow; steps 1 and 3 also play a
				// scenario.
				case 1:
					mLayerMix_1.SetActive(true);
					ArrowMove(-535, -27);
					StartCoroutine(PlayAdventure("tutorial_mix2"));
					break;

				case 2:
					mLayerMix_2.SetActive(true);
					ArrowMove(342, -305);
					break;

				case 3:
					mLayerMix_3.SetActive(true);
					ArrowMove(-164, -90);
					StartCoroutine(PlayAdventure("tutorial_mix3"));
					break;

				case 4:
					mLayerMix_4.SetActive(true);
					ArrowMove(285, -305);
					break;

				case 5:
					mLayerMix_5.SetActive(true);
					ArrowMove(254, -262);
					break;

				// The server gets TREE1 while the local step is put back to TRAINING_CHARA (11).
				// At 11, TutorialClear(TRAINING_CHARA) is 11 > 11, which is false, so
				// TrainingChara(7) can still run; at 12 it would return false.
				case 6:
					// 次の説明へ
					SaveTutorial((int)Type.TREE1, () =>
					{
						Singleton<UserData>.instance.tutorialStep = (int)Type.TRAINING_CHARA;
					});
					break;

				case 7:
					// Step 7 sets the local step to the already saved TREE1 and opens the growth
					// screen.
					Singleton<UserData>.instance.tutorialStep = (int)Type.TREE1;

					SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.CharaGrowChara);
					break;
				default:
					break;
			}
		}

		public bool Tree1(int step)
		{
			CloseAll();

			if (isSkip)
				return false;

			if (!TutorialClear(Type.TREE1))
			{
				Tree1State(step);
				return true;
			}

			return false;
		}

		void Tree1State(int step)
		{
			switch (step)
			{
				case 0:
					// Step 0 reuses the first mix overlay and the arrow position from
					// TrainingChara step 1.
					mLayerMix_1.SetActive(true);
					ArrowMove(-535, -27);
					break;

				case 1:
					mLayerTree_1.SetActive(true);
					ArrowMove(341, -225);
					break;

				case 2:
					StartCoroutine(PlayAdventure("tutorial_tree1", () =>
													{
														mLayerTree_2.SetActive(true);
														ArrowMove(-107, -111);
													}));
					break;

				case 3:
					mLayerTree_3.SetActive(true);
					ArrowMove(237, -228);
					break;

				// Same pattern as TrainingChara step 6: the server stores TREE2 (13) while the
				// local step stays TREE1 (12), so Tree1(5) still passes its gate. Step 5 then sets
				// TREE2 locally and opens the tree screen.
				case 4:
					// 次の説明へ
					SaveTutorial((int)Type.TREE2, () =>
					{
						Singleton<UserData>.instance.tutorialStep = (int)Type.TREE1;
					});
					break;

				case 5:
					Singleton<UserData>.instance.tutorialStep = (int)Type.TREE2;

					SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.CharaGrowTree);
					break;
				default:
					break;
			}
		}

		public bool Tree2(int step)
		{
			CloseAll();

			if (isSkip)
				return false;

			if (!TutorialClear(Type.TREE2))
			{
				Tree2State(step);
				return true;
			}

			return false;
		}

		void Tree2State(int step)
		{
			switch (step)
			{
				case 0:
					// Step 0 shows the fourth tree overlay only after tutorial_tree2 ends; step 1
					// shows the sixth, and the fifth waits for step 3.
					StartCoroutine(PlayAdventure("tutorial_tree2", () =>
													{
														mLayerTree_4.SetActive(true);
														ArrowMove(-108, -259);
													}));
					break;

				case 1:
					mLayerTree_6.SetActive(true);
					ArrowMove(53, -228);
					break;

				// Step 2 does nothing but the CloseAll in Tree2, which clears the previous
				// overlay.
				case 2:
					break;

				// Saves TREE2 + 1, which is 14 (MEMBER_TOP), while the local step stays TREE2 (13)
				// so that Tree2(4) still passes; tutorial_tree3 plays only after the save.
				case 3:
							mLayerTree_5.SetActive(true);
							ArrowMove(-167, -142);

							// 次の説明へ
							SaveTutorial((int)Type.TREE2 + 1, () =>
							{
								Singleton<UserData>.instance.tutorialStep = (int)Type.TREE2;
								StartCoroutine(PlayAdventure("tutorial_tree3"));
							});
					break;

				case 4:
					// Step 4 sets MEMBER_TOP locally to match the saved value and returns to Home.
					Singleton<UserData>.instance.tutorialStep = (int)Type.MEMBER_TOP;

					SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.Home);
					break;
				default:
					break;
			}
		}

		public bool MamberTop(int step)
		{
			CloseAll();

			if (isSkip)
				return false;

			if (!TutorialClear(Type.MEMBER_TOP))
			{
				MamberTopState(step);
				return true;
			}

			return false;
		}

		void MamberTopState(int step)
		{
			switch (step)
			{
				// Both steps play a scenario and show their overlay and arrow only when it ends;
				// no step in this chapter changes tutorialStep.
				case 0:
					StartCoroutine(PlayAdventure("tutorial_home4", () =>
					{
						mLayerHome2.SetActive(true);
						ArrowMove(136, -300);
					}));
					break;

				case 1:
					StartCoroutine(PlayAdventure("tutorial_member1", () =>
					{
						mLayerMemberTop1.SetActive(true);
						ArrowMove(-275, -148);
					}));
					break;

				default:
					break;
			}
		}

		public bool Deck1(int step)
		{
			CloseAll();

			if (isSkip)
				return false;

			if (!TutorialClear(Type.DECK1))
			{
				Deck1State(step);
				return true;
			}

			return false;
		}

		void Deck1State(int step)
		{
			switch (step)
			{
				case 0:
					StartCoroutine(PlayAdventure("tutorial_team1", () =>
													{
														// Same partner id lookup as TrainingChara step 0,
														// but with the deck overlays and their own arrow
														// positions; other ids show nothing.
														int partnerId = Singleton<UserData>.instance.userCards.Last().partnerId;
														if (partnerId == 2)
														{	// ユラ
															mDeck1_1.SetActive(true);
															ArrowMove(-488, -29);
														}
														else if (partnerId == 3)
														{	// エルドレッド
															mDeck1_2.SetActive(true);
															ArrowMove(-258, -29);
														}
														else if (partnerId == 4)
														{	// バハムート
															mDeck1_3.SetActive(true);
															ArrowMove(-42, 66);
														}
														else if (partnerId == 5)
														{	// ニーツ
															mDeck1_4.SetActive(true);
															ArrowMove(138, 66);
														}
														else if (partnerId == 6)
														{	// ゼロ
															mDeck1_5.SetActive(true);
															ArrowMove(315, 66);
														}
													}));
					break;
				case 1:
					StartCoroutine(PlayAdventure("tutorial_team2", () =>
					{
						mLayerDeck2_2.SetActive(true);
						ArrowMove(-540, -11);
					}));
					break;

				case 2:
					// 次の説明へ
					Singleton<UserData>.instance.tutorialStep = (int)Type.HOME4;

					// HOME4 is set locally first; after the save, tutorial_team3 plays, and only
					// its end returns to Home.
					SaveTutorial(Singleton<UserData>.instance.tutorialStep, () =>
					{
						StartCoroutine(PlayAdventure("tutorial_team3", () =>
						{
							SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.Home);
						}));
					});
					break;
				default:
					break;
			}
		}

		public bool Home4(int step)
		{
			CloseAll();

			if (isSkip)
				return false;

			if (!TutorialClear(Type.HOME4))
			{
				Home4State(step);
				return true;
			}
			return false;
		}

		void Home4State(int step)
		{
			switch (step)
			{
				// Like Home2: the step moves to STAGESELECT1 and the save is not waited for, so
				// tutorial_home5 plays alongside it.
				case 0:
					isPlaying = true;

					// 次の説明へ
					Singleton<UserData>.instance.tutorialStep = (int)Type.STAGESELECT1;

					// チュートリアルのステップを更新した事をサーバーに保存
					SaveTutorial(Singleton<UserData>.instance.tutorialStep);

					StartCoroutine(PlayAdventure("tutorial_home5", () =>
					{
						mLayerHome1.SetActive(true);
						ArrowMove(521, -196);

						isPlaying = false;
					}));
					break;
				default:
					break;
			}
		}

		public bool StageSelect1(int step)
		{
			Debug.Log("StageSelect1 step:" + step);
			CloseAll();

			if (isSkip)
				return false;

			if (!TutorialClear(Type.STAGESELECT1))
			{
				StageSelect1State(step);
				return true;
			}
			return false;
		}
		void StageSelect1State(int step)
		{
			switch (step)
			{
				case 0:
					StartCoroutine(PlayAdventure("tutorial_stage1", () =>
											{
												mLayerStageSelect1_2.SetActive(true);
												ArrowMove(213, 170);
											}));
					break;
				// Step 1 shows nothing new; the call still hides the overlays from step 0.
				case 1:
					break;
				case 2:
					// Steps 2 and 3 each mark one more target; step 3 reuses the deck overlay
					// mLayerDeck2_4.
					mLayerStageSelect1_3.SetActive(true);
					ArrowMove(160, 81);
					break;
				case 3:
					mLayerDeck2_4.SetActive(true);
					ArrowMove(140, -252);
					break;
				case 4:
					// isPlaying set here stays true through step 5 and is cleared when
					// tutorial_battle9 ends.
					isPlaying = true;
					mLayerBattle4_1.SetActive(true);
					// Moved into the battle hierarchy, like the Battle2 and Battle3 overlays.
					mLayerBattle4_1.transform.parent = mBattleTransform;
					ArrowMove(579, 304);
					mArrow.localPosition = new Vector3(579, 304, 1000.0f);

					// Battle input is blocked while tutorial_battle8 plays and restored in its
					// callback.
					SingletonMonoBehaviour<IXVEBEXManager>.instance.battleTopGraphicRaycaster.enabled = false;
					StartCoroutine(PlayAdventure("tutorial_battle8", () =>
					{
						SingletonMonoBehaviour<IXVEBEXManager>.instance.battleTopGraphicRaycaster.enabled = true;
					}));
					break;
				case 5:
					// Step 5 hides the battle overlay from step 4 before the last battle scenario.
					mLayerBattle4_1.SetActive(false);

					SingletonMonoBehaviour<IXVEBEXManager>.instance.battleTopGraphicRaycaster.enabled = false;
					StartCoroutine(PlayAdventure("tutorial_battle9", () =>
					{
						isPlaying = false;
						SingletonMonoBehaviour<IXVEBEXManager>.instance.battleTopGraphicRaycaster.enabled = true;
					}));
					break;
				// Step 6 saves HOME5 to the server without changing the local tutorialStep.
				case 6:
					// 次の説明へ
					SaveTutorial((int)Type.HOME5);
					break;
				default:
					break;
			}
		}

		public bool Home5(int step)
		{
			CloseAll();

			if (isSkip)
				return false;

			if (!TutorialClear(Type.HOME5))
			{
				Home5State(step);
				return true;
			}
			return false;
		}

		void Home5State(int step)
		{
			switch (step)
			{
				// Setting END makes every TutorialClear check true. Once the save completes an
				// Adjust event is sent, and tutorial_home6 plays without waiting for the save.
				case 0:
					isPlaying = true;

					// チュートリアルの次項目へ
					Singleton<UserData>.instance.tutorialStep = (int)Type.END;

					// チュートリアルのステップをサーバーに保存
					SaveTutorial(Singleton<UserData>.instance.tutorialStep, () =>
				   {
					   // 特定ユーザー判定をadjustへ送信
					   Utility.Adjust.SetAdjust("YOUR_ADJUST_EVENT_TOKEN");
				   });

					StartCoroutine(PlayAdventure("tutorial_home6", () =>
					{
						isPlaying = false;
					}));
					break;
				default:
					break;
			}
		}

		public bool TEMPLATE1(int step)
		{
			CloseAll();

			if (isSkip)
				return false;

			// Gated on END (99), so it passes for every stored step up to 99, and its only step
			// does nothing beyond CloseAll.
			if (!TutorialClear(Type.END))
			{
				Template1State(step);
				return true;
			}
			return false;
		}

		void Template1State(int step)
		{
			switch (step)
			{
				case 0:
					break;
				default:
					break;
			}
		}
	}
}
