/*
 * Decides whether to show a store review prompt, and records the player's answer in PlayerPrefs
 * under one key per prompt type. IsViewInduction returns false outside the store build, when the
 * app version equals the review version from master data, and once any induction key holds 1;
 * otherwise it reads the stored status for the type. SetDialog shows a yes/no dialog whose buttons
 * write YES or NO through SetInductionPlayerPrefs, and YES also opens the given URL, so later
 * IsViewInduction calls see the answer.
 */
using UnityEngine;
using System;

namespace BL
{
	[System.Serializable]
	public class InductionData
	{
		/// <summary>
		/// Stored as its int value in PlayerPrefs; a key that was never set reads as 0, which is
		/// DEFAULT.
		/// </summary>
		public enum STATUS
		{
			DEFAULT = 0,
			YES = 1,
			NO = 2,
		}

		public enum TYPE
		{
			GACHA = 0,
			SCENARIO = 1,
			RANK = 2,
			LOGIN = 3,
		}

		public static bool IsViewInduction(InductionData.TYPE type)
		{
			//ストア以外は表示しない
			if (!Define.IsStore())
			{
				return false;
			}

			//審査バージョンは表示しない
			if (UniVersionManager.GetVersion() == GetReviewStoreVersion())
			{
				return false;
			}

			// 一度でも終了してたら表示しない
			if (IsEndInduction())
			{
				return false;
			}

			STATUS status = GetInductionPlayerPrefs(type);

			// GACHA and SCENARIO ask only while nothing is stored, so either answer hides them;
			// RANK and LOGIN ask again after NO and stop only on YES.
			switch (type)
			{
				case TYPE.GACHA:
				case TYPE.SCENARIO:
					if (status == STATUS.DEFAULT)
					{
						return true;
					}
					return false;
				case TYPE.RANK:
				case TYPE.LOGIN:
					if (status != STATUS.YES)
					{
						return true;
					}
					return false;
				default:
					return false;
			}
		}

		//レビュー終了したかどうか
		private static bool IsEndInduction()
		{
			// A stored 1 equals STATUS.YES, so a single YES on any type suppresses every prompt;
			// the tutorial key is also read here, though no TYPE writes it in
			// SetInductionPlayerPrefs.
			if (PlayerPrefs.GetInt(Define.PLAYERPREFS_INDUCTION_TUTORIAL, 0) == 1
			|| PlayerPrefs.GetInt(Define.PLAYERPREFS_INDUCTION_GACHA, 0) == 1
			|| PlayerPrefs.GetInt(Define.PLAYERPREFS_INDUCTION_SCENARIO, 0) == 1
			|| PlayerPrefs.GetInt(Define.PLAYERPREFS_INDUCTION_RANK, 0) == 1
			|| PlayerPrefs.GetInt(Define.PLAYERPREFS_INDUCTION_LOGIN, 0) == 1)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// A type with no case writes nothing.
		/// </summary>
		public static void SetInductionPlayerPrefs(TYPE type, STATUS status)
		{
			switch (type)
			{
				case TYPE.GACHA:
					PlayerPrefs.SetInt(Define.PLAYERPREFS_INDUCTION_GACHA, (int)status);
					break;
				case TYPE.SCENARIO:
					PlayerPrefs.SetInt(Define.PLAYERPREFS_INDUCTION_SCENARIO, (int)status);
					break;
				case TYPE.RANK:
					PlayerPrefs.SetInt(Define.PLAYERPREFS_INDUCTION_RANK, (int)status);
					break;
				case TYPE.LOGIN:
					PlayerPrefs.SetInt(Define.PLAYERPREFS_INDUCTION_LOGIN, (int)status);
					break;
				default:
					break;
			}
		}

		public static STATUS GetInductionPlayerPrefs(TYPE type)
		{
			switch (type)
			{
				case TYPE.GACHA:
					return (STATUS)PlayerPrefs.GetInt(Define.PLAYERPREFS_INDUCTION_GACHA, 0);
				case TYPE.SCENARIO:
					return (STATUS)PlayerPrefs.GetInt(Define.PLAYERPREFS_INDUCTION_SCENARIO, 0);
				case TYPE.RANK:
					return (STATUS)PlayerPrefs.GetInt(Define.PLAYERPREFS_INDUCTION_RANK, 0);
				case TYPE.LOGIN:
					return (STATUS)PlayerPrefs.GetInt(Define.PLAYERPREFS_INDUCTION_LOGIN, 0);
				default:
					return STATUS.DEFAULT;
			}
		}
		/// <summary>
		/// Neither button checks the current status, so showing the dialog again overwrites the
		/// earlier answer for that type; the YES handler stores the answer before Utility.OpenLink
		/// is called.
		/// </summary>
		public static void SetDialog(TYPE type, string url, IXVEBEXManager.ModalDialogType modalDialogType = IXVEBEXManager.ModalDialogType.OS)
		{
			SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateYesNoDialog("評価のお願い", "Bloody Chainを遊んでいただきありがとうございます。\nもしよろしかったらレビューをお願いします。", "OK",
			() =>
			{
				//評価お願いした
				SetInductionPlayerPrefs(type, STATUS.YES);
				//ストアへ飛ばす
				Utility.OpenLink(url);
			}
			, "NO",
			() =>
			{
				//評価お願いしない
				SetInductionPlayerPrefs(type, STATUS.NO);
			}
			, modalDialogType, SingletonMonoBehaviour<ScreenManager>.instance.InductionBase, TextAnchor.MiddleCenter);
		}

		/// <summary>
		/// Returns whatever master data holds for the Google store review URL config type, with no
		/// fallback.
		/// </summary>
		public static string GetURL()
		{
			string url = string.Empty;
			url = Singleton<MasterData>.instance.GetConfigByType(MD.Config.TYPE.URL_REVIEW_GOOGLE_STORE);
			return url;
		}

		private static bool mIsLoginView = false;
		/// <summary>
		/// Static and kept only in memory, not in PlayerPrefs, so it starts as false on each
		/// launch.
		/// </summary>
		public static bool isLoginView
		{
			get
			{
				return mIsLoginView;
			}
			set
			{
				if(mIsLoginView!=value)
				{
					mIsLoginView = value;
				}
			}
		}


		/// <summary>
		/// IsViewInduction compares this config string with UniVersionManager.GetVersion(), so both
		/// must use the same format for the review-version check to match.
		/// </summary>
		public static string GetReviewStoreVersion()
		{
			string url = string.Empty;
			url = Singleton<MasterData>.instance.GetConfigByType(MD.Config.TYPE.GOOGLE_STORE_REVIEW);
			return url;
		}
	}
}
