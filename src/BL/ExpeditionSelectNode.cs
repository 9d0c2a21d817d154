/*
 * Fills one expedition stage entry with the stage name, up to two reward item icons that open item
 * details when tapped, the stage duration and the coin reward. It stores the caller's callback,
 * which OnNextScreenButton invokes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using BL.MD;

namespace BL{
public class ExpeditionSelectNode : MonoBehaviour {

    [SerializeField]
    private Text mTextTitle;

    [SerializeField]
    private Image mImageItem1;

    [SerializeField]
    private Button mButtonItem1;

    [SerializeField]
    private Image mImageItem2;

    [SerializeField]
    private Button mButtonItem2;
    
    [SerializeField]
    private Text mTextTime;
    
    [SerializeField]
    private Text mTextCoin;

    System.Action action;

    public void SetUp(ExpeditionStage expeditionStage , System.Action _action = null)
    {
        mTextTitle.text = expeditionStage.name;
        // Without a first reward, the button is disabled and the whole image object is hidden.
        if (expeditionStage.reward.Count > 0){
            var item = Singleton<MasterData>.instance.GetItemById(expeditionStage.reward[0].item_id);
            if(item != null){
                Sprite spI = AssetBundleManger.instance.GetSpriteFromAssetBundle(item.image);
                if( spI != null ){
                    mImageItem1.GetComponent<Image>().sprite = spI;
                }
                mButtonItem1.onClick.AddListener(()=>
                {
                    IXVEBEXManager.instance.CreateItemDetail(item.id, Utility.ItemType.ITEM, ItemDetail.DialogType.OS);
                });
            }
        } else {
            mButtonItem1.enabled = false;
            mImageItem1.gameObject.SetActive(false);
        }

        // The second icon needs at least two rewards.
        if (expeditionStage.reward.Count > 1){
            var item = Singleton<MasterData>.instance.GetItemById(expeditionStage.reward[1].item_id);
            if(item != null){
                Sprite spI = AssetBundleManger.instance.GetSpriteFromAssetBundle(item.image);
                if( spI != null ){
                    mImageItem2.GetComponent<Image>().sprite = spI;
                }
                mButtonItem2.onClick.AddListener(()=>
                {
                    IXVEBEXManager.instance.CreateItemDetail(item.id, Utility.ItemType.ITEM, ItemDetail.DialogType.OS);
                });
            }
        } else {
            mButtonItem2.enabled = false;
            mImageItem2.gameObject.SetActive(false);
        }

        // Stage time is in seconds and shown through TimeSpan, e.g. 5400 displays as "01:30:00".
        System.TimeSpan ts = new System.TimeSpan(0, 0, expeditionStage.time);
		mTextTime.text = ts.ToString();
        mTextCoin.text = string.Format("{0:#,0}",expeditionStage.coin);

        // A null callback leaves OnNextScreenButton doing nothing.
        action = _action;

    }

    public void OnNextScreenButton()
    {
        if (action != null) {
            action();
        }

    }
}
}
