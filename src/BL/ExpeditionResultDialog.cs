/*
 * Shows the outcome of a finished expedition. It plays a cut-in sound, then a return voice from a
 * random character who is not one of the two partners, fills in the reward items, coins, the two
 * dispatched cards and a result banner, and plays a return animation before scaling the panel in.
 * SetUp starts coSetUp, which stores the result and progress in fields and starts coAnimation.
 * When the scale-in tween completes, coAnimation starts coPartner, which counts the partner gauge
 * up using getExp, oldExp and nowExp as coSetUp left them. The yes button closes the panel through
 * closeAction.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

using BL.MD;

namespace BL {
public class ExpeditionResultDialog : MonoBehaviour
{

    [SerializeField]
    private Image mImageItem1;

    [SerializeField]
    private Text mTextItem1Count;

    [SerializeField]
    private Image mImageItem2;

    [SerializeField]
    private Text mTextItem2Count;

    [SerializeField]
    private Text mTextCoin;

    [SerializeField]
    private Text mTextPartner;

    [SerializeField]
    private Text mTextGetPartner;

    [SerializeField]
    private Image baseImage;

    [SerializeField]
    private Button yesButton;

    [SerializeField]
    private Image mImageSelect1;

    [SerializeField]
    private Image mImageSelect2;

    [SerializeField]
    private GameObject imageBase;

    [SerializeField]
    private Image mImageResult;

    [SerializeField]
    private List<Sprite> mListResult;

    [SerializeField]
    private GameObject mExplorationReturnAnimation;

    [SerializeField]
    private Transform mTransformLink;

    [SerializeField]
    private GameObject mUpAnimation;

    [SerializeField]
    private Button mButtonItem1;

    [SerializeField]
    private Button mButtonItem2;

    [SerializeField]
    private Image mImageGauge;

    [SerializeField]
    private Text mTextExp;

    [SerializeField]
    private Animator animator;

    /// <summary>
    /// Sensitivity gained on this expedition, copied from reward.sensitivity; coPartner counts the
    /// gauge up to this total.
    /// </summary>
    private int getExp ;
    /// <summary>
    /// Partner sensitivity before this reward (current minus gained); only assigned when both
    /// partner ids are nonzero.
    /// </summary>
    private float oldExp;
    private int nowExp;
    /// <summary>
    /// Level matching oldExp, shown before the count-up; coPartner recomputes its own local copy.
    /// </summary>
    private int oldLevel;

    System.Action action;

    private UserExpeditionProgress userExpeditionProgress;
    private UserExpeditionResult userExpeditionResult;

    /// <summary>
    /// Runs coSetUp as a coroutine on this component, so the dialog has to be active; the call
    /// returns at once while downloads and animation carry on.
    /// </summary>
    public void SetUp(UserExpeditionResult _userExpeditionResult , UserExpeditionProgress _userExpeditionProgress , System.Action yesAction = null) {
        StartCoroutine (coSetUp (_userExpeditionResult , _userExpeditionProgress , yesAction));
    }

    private IEnumerator coSetUp(UserExpeditionResult _userExpeditionResult , UserExpeditionProgress _userExpeditionProgress , System.Action yesAction = null) {

		// Waits for the cut-in sound bundle to download before asking to play it.
		yield return AssetBundleManger.instance.coAssetBundleDownload(SoundManager.instance.GetSeName(AB_SE.SKILL_CUTIN));
		SoundManager.instance.playSeByAssetBundlep(AB_SE.SKILL_CUTIN , 0f);

        userExpeditionProgress = _userExpeditionProgress;
        userExpeditionResult = _userExpeditionResult;
        // On the Home screen the return voice is picked from the home characters; on any other
        // screen it is picked from the released characters.
        if( ScreenManager.instance.GetCurrentScreenName() == ScreenName.Home ){
            if( Singleton<UserData>.instance.userHomeCharacter.Count > 0 ){
				List<UserHomeCharacter> listCharacterID = new List<UserHomeCharacter>(Singleton<UserData>.instance.userHomeCharacter);
				int count = 0;
				// Draws random entries until one matches neither partner id; after 21 misses it
				// gives up and plays no voice, which also ends the loop when every candidate is a
				// partner.
				while(true)
				{
                    UserHomeCharacter randomId = listCharacterID.GetAtRandom();
                    if(randomId.partner_id != userExpeditionProgress.parnter_id1 && randomId.partner_id != userExpeditionProgress.parnter_id2) {
						
                        // Waits for the voice download, and the callback plays it for the chosen
                        // character.
                        yield return StartCoroutine( AssetBundleManger.instance.coVoiceDownload( SoundManager.VOICETYPE.EXPEDITION_RETURN , randomId.partner_id , ()=> {
							SoundManager.instance.PlayVoiceByAssetBundle( SoundManager.VOICETYPE.EXPEDITION_RETURN , randomId.partner_id );
						}));
									 
						break;
					}
					
					count++ ;
					if(count > 20) {
						break;
					}
				}
            }
        } else {
			Debug.Log("UserData.instance.releaseCharacter.Count:" + Singleton<UserData>.instance.releaseCharacter.Count);
            if( Singleton<UserData>.instance.releaseCharacter.Count > 0 ){
				List<int>listCharacterID = new List<int>(Singleton<UserData>.instance.releaseCharacter);
				Debug.Log("listCharacterID.Count:" + listCharacterID.Count);
				int count = 0;
				while(true)
				{
					int randomId = listCharacterID.GetAtRandom();
					if(randomId != userExpeditionProgress.parnter_id1 && randomId != userExpeditionProgress.parnter_id2 ) {
						
						Debug.Log("randomIdrandomId:" + randomId);

						// The lambda captures randomId from this iteration, so the voice played is
						// the one that was downloaded.
						yield return StartCoroutine( AssetBundleManger.instance.coVoiceDownload( SoundManager.VOICETYPE.EXPEDITION_RETURN , randomId , ()=> {
							SoundManager.instance.PlayVoiceByAssetBundle( SoundManager.VOICETYPE.EXPEDITION_RETURN , randomId );
						}));
									
						break;
					}
					
					count++ ;
					if(count > 20) {
						break;
					}
				}
			}
		}
		int selectCharacterId = Singleton<UserData>.instance.releaseCharacter[ Random.Range(0 , Singleton<UserData>.instance.releaseCharacter.Count) ];
		
        // First reward item: the icon is set only if the bundle sprite is found, and tapping opens
        // the item detail. With no items, both the button and the image are disabled.
        if (userExpeditionResult.reward.items.Count > 0){
            var item = Singleton<MasterData>.instance.GetItemById(userExpeditionResult.reward.items[0].item);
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
            mTextItem1Count.text = userExpeditionResult.reward.items[0].count.ToString();
            mImageItem1.enabled = true;
        } else {
            mButtonItem1.enabled = false;
            mImageItem1.enabled = false;
        }

        // Same handling for the second reward item, which needs at least two rewards.
        if (userExpeditionResult.reward.items.Count > 1){
            var item = Singleton<MasterData>.instance.GetItemById(userExpeditionResult.reward.items[1].item);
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
            mTextItem2Count.text = userExpeditionResult.reward.items[1].count.ToString();
            mImageItem2.enabled = true;
        } else {
            mButtonItem2.enabled = false;
            mImageItem2.enabled = false;
        }

        // A card slot is shown only for a nonzero serial; an imageBase prefab is instantiated
        // under the slot and sized to it.
        if (userExpeditionProgress.card_serial1 != 0){
            mImageSelect1.gameObject.SetActive(true);
            UserCard uc = Singleton<UserData>.instance.GetCardkById(userExpeditionProgress.card_serial1);
            GameObject gi = Utility.Instantiate(imageBase, mImageSelect1.gameObject.transform);
            gi.GetComponent<ImageBaseCard>().SetCardGraphic_User(uc , mImageSelect1.gameObject);
            gi.GetComponent<ImageBaseCard>().SetImageBaseScale(mImageSelect1.gameObject);
        } else {
            mImageSelect1.gameObject.SetActive(false);
        }

        if (userExpeditionProgress.card_serial2 != 0){
            mImageSelect2.gameObject.SetActive(true);
            UserCard uc = Singleton<UserData>.instance.GetCardkById(userExpeditionProgress.card_serial2);
            GameObject gi = Utility.Instantiate(imageBase, mImageSelect2.gameObject.transform);
            gi.GetComponent<ImageBaseCard>().SetCardGraphic_User(uc , mImageSelect2.gameObject);
            gi.GetComponent<ImageBaseCard>().SetImageBaseScale(mImageSelect2.gameObject);
        } else {
            mImageSelect2.gameObject.SetActive(false);
        }

        // "#,0" adds group separators, e.g. 12345 coins shows as "12,345".
        mTextCoin.text = string.Format("{0:#,0}", userExpeditionResult.reward.coin);

        // The gained-sensitivity counter starts at 0 and is raised by coPartner.
        mTextGetPartner.text = "0";

        getExp = userExpeditionResult.reward.sensitivity;

        // Exp is worked out only when both partners are set, e.g. current sensitivity 500 with
        // getExp 120 gives oldExp 380 and nowExp 500, and the level for 380 is shown.
        if(userExpeditionProgress.parnter_id1 != 0 && userExpeditionProgress.parnter_id2 != 0) {
            Debug.Log("userExpeditionProgress.parnter_id1:" + userExpeditionProgress.parnter_id1);
            Debug.Log("userExpeditionProgress.parnter_id2:" + userExpeditionProgress.parnter_id2);

            var userPartner = Singleton<UserData>.instance.GetUserPartner(userExpeditionProgress.parnter_id1 , userExpeditionProgress.parnter_id2);
            oldExp = userPartner.sensitivity - getExp ;
            nowExp = userPartner.sensitivity ;
			oldLevel = Singleton<MasterData>.instance.GetPartnerLevelByExp((int)oldExp);
        	mTextPartner.text = oldLevel.ToString();

        }

        // Result -1, 0 and 1 pick sprites 0, 1 and 2; any other value leaves the banner sprite
        // unchanged.
        switch (userExpeditionResult.result){
            case -1:
            mImageResult.sprite = mListResult[0];
            break;
            case 0:
            mImageResult.sprite = mListResult[1];
            break;
            case 1:
            mImageResult.sprite = mListResult[2];
            break;
        }

        yesButton.onClick.AddListener(() =>
        {
            SoundManager.instance.playSe(SE.ENTER);
            closeAction(yesAction);

        });

        // Keeps the panel hidden at zero scale until coAnimation scales it in.
        baseImage.transform.localScale = Vector3.zero;

        // Not awaited: coSetUp finishes right after starting the animation.
        StartCoroutine(coAnimation());
		
		yield return 0 ;
	}
    /// <summary>
    /// Fills the two character images under the return animation with skill cut-ins of the cards'
    /// partner characters. It waits for the animation to finish, destroys it, then tweens the panel
    /// open and hands off to coPartner.
    /// </summary>
    private IEnumerator coAnimation()
    {
        var animator = mExplorationReturnAnimation.GetComponent<Animator>();
        var image01 = mExplorationReturnAnimation.transform.Find("Chara/01").GetComponent<Image>();
        var image02 = mExplorationReturnAnimation.transform.Find("Chara/02").GetComponent<Image>();

        image01.gameObject.SetActive(true);
        image02.gameObject.SetActive(true);

        var characterId01 = Singleton<UserData>.instance.GetCardkById(userExpeditionProgress.card_serial1).partnerId;
        var characterId02 = Singleton<UserData>.instance.GetCardkById(userExpeditionProgress.card_serial2).partnerId;
        var characterResourceId01 = Singleton<MasterData>.instance.GetCharacterById(characterId01).resourceId;
        var characterResourceId02 = Singleton<MasterData>.instance.GetCharacterById(characterId02).resourceId;
        image01.sprite = Utility.AssetBundle.GetSpriteCutin(characterResourceId01, Utility.CutinType.SKILL_NORMAL);
        image02.sprite = Utility.AssetBundle.GetSpriteCutin(characterResourceId02, Utility.CutinType.SKILL_NORMAL);

        // Polls once per frame until layer 0's current state reaches normalizedTime 1, meaning one
        // full play.
        while (true)
        {
            
            var animInfo = animator.GetCurrentAnimatorStateInfo(0);
            if (animInfo.normalizedTime < 1.0f){
                yield return null;
            } else {
                break;
            }
            
        }

        Destroy(mExplorationReturnAnimation);


		SoundManager.instance.playSe(SE.WINDOW_OPEN);

        RectTransform rt = baseImage.GetComponent<RectTransform>();

        // Grows the panel from 0 to full scale over 0.2 seconds; coPartner starts only when this
        // tween completes.
        rt.DOScale(Vector3.one , 0.2f)
        .OnComplete(()=>
        {
            StartCoroutine(coPartner());

        })
        .SetEase(Define.EASE_OUT);

        rt.localScale = Vector3.zero;

    }

    /// <summary>
    /// Shrinks the panel to zero over 0.2 seconds, then runs the caller's action, if any, before
    /// deactivating the dialog.
    /// </summary>
    void closeAction(System.Action action)
    {
        RectTransform rt = baseImage.GetComponent<RectTransform>();

        rt.DOScale(Vector3.zero, 0.2f)
        .OnComplete(() =>
        {
            if (action != null)
                action();

            gameObject.SetActive(false);
        })
        .SetEase(Define.EASE_IN);
    }

    /// <summary>
    /// Plays partner 1's success voice for result 0 or great-success voice for result 1, with no
    /// voice for -1. It then animates the level gauge frame by frame, one pass per level from
    /// oldLevel up to the new level.
    /// </summary>
    private IEnumerator coPartner(){

		if( userExpeditionResult.result == 0 ) {
			yield return StartCoroutine( AssetBundleManger.instance.coVoiceDownload( SoundManager.VOICETYPE.EXPEDITION_SUCCESS , userExpeditionProgress.parnter_id1 , ()=> {
				SoundManager.instance.PlayVoiceByAssetBundle( SoundManager.VOICETYPE.EXPEDITION_SUCCESS , userExpeditionProgress.parnter_id1 );
			}));
		} else if( userExpeditionResult.result == 1 ) {
			yield return StartCoroutine( AssetBundleManger.instance.coVoiceDownload( SoundManager.VOICETYPE.EXPEDITION_GREATE_SUCCESS , userExpeditionProgress.parnter_id1 , ()=> {
				SoundManager.instance.PlayVoiceByAssetBundle( SoundManager.VOICETYPE.EXPEDITION_GREATE_SUCCESS , userExpeditionProgress.parnter_id1 );
			}));
		}

        MasterData md = Singleton<MasterData>.instance;
        float count = 0f;
        int oldLevel = md.GetPartnerLevelByExp((int)oldExp);
        // Number of levels gained, e.g. going from level 3 to level 5 gives 2.
        int nextLvCount = md.GetPartnerLevelByExp(nowExp) - oldLevel;
        // Exp already earned within the starting level, found by subtracting that level's base exp
        // from oldExp.
        float CharacterExp = oldExp - md.GetPartnerExpByLevel(oldLevel);
        // Per-frame step, so the whole gain is counted over about 240 frames, e.g. getExp 120
        // gives 0.5 per frame.
        float gageUp = getExp / 240f;

		int maxLinkLevel = Singleton<MasterData>.instance.GetConfigByTypeInt(Config.TYPE.MAX_SENSITIVITY_LV);
        
        // Inclusive bound: for levels 3 to 5 the body runs for 3, 4 and 5, and the last pass fills
        // toward the new level's requirement.
        for (int i = 0; i <= nextLvCount; i++){

            mTextPartner.text = (oldLevel + i).ToString();
			
			// At or above the configured max level, the gauge stops: the remaining text shows 0
			// and the full gain is displayed.
			if(oldLevel + i >= maxLinkLevel) {
				mTextExp.text = "0";
				mTextGetPartner.text = string.Format("{0:#,0}", getExp);
				break;
			}

            var maxExp = md.GetRequirePartnerExpByLevel(oldLevel + i);
            while (true)
            {

                // Raises both the in-level exp and the running total shown as gained.
                CharacterExp += gageUp;
                count += gageUp;

                mTextGetPartner.text = string.Format("{0:#,0}", (int)count);

                float percent = CharacterExp / maxExp;

                mImageGauge.fillAmount = percent;

                // Shows exp still needed for the next level, truncating the in-level exp.
                mTextExp.text = string.Format("{0:#,0}", maxExp - (int)CharacterExp);

                // On a full gauge, in-level exp restarts at 0, a level-up effect is spawned 30
                // units up under the link transform, and the next level's pass begins.
                if (percent >= 1f)
                {
                    CharacterExp = 0f;

                    GameObject uAnim = Utility.Instantiate(mUpAnimation, mTransformLink);
                    uAnim.transform.SetLocalPosY(30f);

                    break;
                }

                // Once the running total passes getExp, the exact gain is shown and the pass ends.
                if (count > getExp)
                {
                    mTextGetPartner.text = string.Format("{0:#,0}",getExp);
                    break;
                }
                yield return 0;
            }

        }

        yield return null;

    }

}
}
