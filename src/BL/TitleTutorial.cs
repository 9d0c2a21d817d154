/*
 * If the tutorial starts, this clears all saved preferences, resets the selected block and stops
 * the BGM; otherwise it moves to the login bonus screen.
 */
using System.Collections;

namespace BL
{
    public class TitleTutorial : ScreenBase
    {
        protected override IEnumerator ScreenStart()
        {
            bool isTutorial = TutorialManager.instance.StartTutorial();
            if (isTutorial)
            {
                UnityEngine.PlayerPrefs.DeleteAll();
                Singleton<UserData>.instance.selectBlockId = 0;
                SoundManager.instance.stopBgm();
            }
            else
            {
                ScreenManager.instance.Reset(ScreenName.LoginBonus, null);
            }

            yield break;
        }
    }
}
