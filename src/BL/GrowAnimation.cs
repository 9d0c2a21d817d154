/*
 * Shows a short waiting effect. On start, a coroutine clears the text and appends one dot every
 * 0.8 seconds, four times, then destroys this GameObject about 3.2 seconds later; the skip button
 * destroys it at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
  public class GrowAnimation : MonoBehaviour
  {
    /// <summary>
    /// テキスト
    /// </summary>
    [SerializeField]
    private Text TextView;
    // Use this for initialization
    void Start()
    {
      StartCoroutine(MixEffect());
    }

    private IEnumerator MixEffect()
    {
      // 余計なテキストを削除
      this.TextView.text = string.Empty;
      // ４回ループ
      for (int i = 0; i < 4; i++)
      {
        // ウェイト
        yield return new WaitForSeconds(0.8f);

        // ４回ループして、・を４文字表示
        this.TextView.text += "・";
      }

      Object.Destroy(gameObject);
      yield break;
    }

    /// <summary>
    /// スキップボタンが押された時に呼び出し
    /// </summary>
    public void OnSkipButton()
    {
      Object.Destroy(gameObject);
    }
  }
}
