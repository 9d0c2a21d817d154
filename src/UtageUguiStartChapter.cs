/*
 * An empty component registered under the template UI menu.
 */
using Utage;
using UnityEngine;

[AddComponentMenu("Utage/TemplateUI/StartChapter")]
public class UtageUguiStartChapter : MonoBehaviour
{
}
