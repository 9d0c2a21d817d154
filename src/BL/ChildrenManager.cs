/*
 * Each OnActiveButton call flips every listed child's own active flag, showing hidden children and
 * hiding shown ones.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BL
{
    public class ChildrenManager : MonoBehaviour
    {
        public List<GameObject> children = new List<GameObject>();

        public void OnActiveButton()
        {
            foreach (var child in children)
            {
                child.SetActive(!child.activeSelf);
            }
        }
    }
}
