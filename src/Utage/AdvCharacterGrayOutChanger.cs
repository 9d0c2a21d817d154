/*
 * Handles scenario SendMessageByName commands: both methods read the Arg3 cell as a string array
 * and replace the NoGrayoutCharacters list on the sibling AdvCharacterGrayOutContoller.
 */
using System.Collections.Generic;
using UnityEngine;
using Utage;

namespace Utage
{
    /// <summary>
    /// 立ち絵のグレーアウトの例
    /// グレーアウトするスロットを変更する
    /// </summary>
    public class AdvCharacterGrayOutChanger : MonoBehaviour
	{
		[AddComponentMenu("Utage/ADV/Examples/AdvCharacterGrayOutChanger")]
		// グレーアウトするスロットを変更する
		void ChangeNoGrayoutCharancter(AdvCommandSendMessageByName message)
		{
			AdvCharacterGrayOutContoller grayOutContoller = GetComponent<AdvCharacterGrayOutContoller>();
			// When Arg3 is absent, the empty default leaves the list empty.
			string[] noGrayoutCharancters = message.RowData.ParseCellOptionalArray<string>("Arg3", new string[0]);
			// A new list is assigned, so earlier entries are replaced, not merged.
			grayOutContoller.NoGrayoutCharacters = new List<string>(noGrayoutCharancters);
		}

		// グレーアウトするスロットを変更する
		void ChangeNoGrayoutCharacter(AdvCommandSendMessageByName message)
		{
			AdvCharacterGrayOutContoller grayOutContoller = GetComponent<AdvCharacterGrayOutContoller>();
			string[] noGrayoutCharacters = message.RowData.ParseCellOptionalArray<string>("Arg3", new string[0]);
			grayOutContoller.NoGrayoutCharacters = new List<string>(noGrayoutCharacters);
		}
	}
}
