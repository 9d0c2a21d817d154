/*
 * Opens the lineup of the gacha banner currently shown in a category's scroll view. When the
 * lineup button is pressed, it reads the selected category from Gacha and the page index from
 * DescriptionRotation. It then fetches that gacha's list, sets LineUp's static flags and creates a
 * lineup panel on the front layer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

namespace BL
{
    public class GachaCategory : MonoBehaviour
    {
        [SerializeField] private GameObject gacha;
        [SerializeField] private Button linenupButton;
        [SerializeField] private GameObject lineup;

        private void Start()
        {
            ViewLinup();
        }

        private void OnEnable()
        {
            ViewLinup();
        }
        
        private void ViewLinup()
        {
            // Clearing the listeners first means Start and each OnEnable leave exactly one handler
            // on the button.
            linenupButton.onClick.RemoveAllListeners();
            linenupButton.onClick.AddListener(() =>
            {
                var categoryIndex = gacha.GetComponent<Gacha>().GetToggleCategory();
                // The current horizontal page is used as the entry index inside the category.
                var num = this.GetComponent<DescriptionRotation>().hIndex;
 
                StartCoroutine(GachaLineup(categoryIndex, num));
             });
        }

        private IEnumerator GachaLineup(int category, int num)
        {
            yield return SingletonMonoBehaviour<APIManager>.instance.APIGetGachaList(Singleton<OtherData>.instance.listgacha[category][num].id);

            //約束ガチャのIDによるPercentを隠す
            int hyakurenid = 100;
            int hidepercentid = 9000;
            // Percentages are hidden for id 100 and any id of 9000 or more. For example, 9001
            // hides them and 8999 shows them.
            if (Singleton<OtherData>.instance.listgacha[category][num].id == hyakurenid)
            {
                LineUp.isPrecentHide = true;
            }
            else if (hidepercentid <= Singleton<OtherData>.instance.listgacha[category][num].id)
            {
                LineUp.isPrecentHide = true;
            }
            else
            {
                LineUp.isPrecentHide = false;
            }

            //リストアップチェック用
            if (Singleton<OtherData>.instance.listgacha[category][num].type == TESTGACHA.EVENT)
            {
                LineUp.isEvent = true;
            }
            else
            {
                LineUp.isEvent = false;
            }

            // The flags above are set before the panel is created.
            var l = Utility.Instantiate(lineup.gameObject,
                SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform);
            l.GetComponent<LineUp>().SetSecretFileNme((Singleton<OtherData>.instance.listgacha[category][num].name));

            yield return null;
        }
    }
}
