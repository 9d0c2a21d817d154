/*
 * Holds the character panel prefabs that the title loading screen instantiates.
 */
using System.Collections.Generic;
using UnityEngine;

public class BannerChara : MonoBehaviour
{
    public List<GameObject> BannerCharactersList;
}
