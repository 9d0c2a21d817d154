/*
 * Fills one daily mission row from a UserMission record: source and name texts, a
 * counter-over-target progress string, the reward count, a received marker, a character image
 * loaded by file name and the reward item icon. It then wires the row button to the supplied
 * callback.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{

    public class DailyMissionNode : MonoBehaviour
    {
        [SerializeField] private Text mTextFrom;
        [SerializeField] private Text mTextName;
        [SerializeField] private Text mTextProgress;
        [SerializeField] private Text mTextItemCount;
        [SerializeField] private Image mImageItemIcon;
        [SerializeField] private Button mButton;
        [SerializeField] private GameObject mReceived;
        [SerializeField] private Image mImageCharacter;

        public void SetUp(UserMission userDailyMission,System.Action action)
        {
            mTextFrom.text = userDailyMission.from;
            mTextName.text = userDailyMission.name;
            mTextProgress.text = string.Format("<color=#f80784>{0}</color>/{1}", userDailyMission.counter, userDailyMission.conditionCount);
            mTextItemCount.text = string.Format("×{0}", userDailyMission.count);
            // Any status above zero shows the received marker; zero or a negative value hides it.
            mReceived.SetActive(userDailyMission.status > 0);
            // Only the file name without its extension is kept, so any folder part is dropped;
            // e.g. "a/b/c.png" loads "Textures/Mission/c".
            mImageCharacter.sprite = Utility.GetSprite("Textures/Mission/"+Path.GetFileNameWithoutExtension(userDailyMission.image));
            mImageItemIcon.sprite = Utility.AssetBundle.GetSprite(userDailyMission.item_id, (Utility.ItemType)userDailyMission.type, Utility.CardType.SMALL, EVOLUTION.NORMAL);
            mButton.onClick.AddListener(() => action?.Invoke());
        }

    }

}
