/*
 * Gives a UI button visual feedback. Pointer enter, down, up and exit tint the button, and a press
 * also shrinks it. While the button is not interactable, a tinted copy that lets clicks pass
 * through is laid over it. Update checks the Button's interactable flag every frame, creating that
 * overlay when the flag turns false and destroying it when the flag turns true. When isAnother is
 * set, recolouring is limited to the button's own Image instead of also covering every child Image
 * and Text.
 */
namespace BL
{
    using UnityEngine;
    using System.Collections.Generic;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;

    [RequireComponent(typeof(Button))]
    public class MouseHover : MonoBehaviour ,IPointerEnterHandler,IPointerExitHandler,IPointerUpHandler,IPointerDownHandler

    {
        Color mNormalcolor = new Color(1.0f, 1.0f, 1.0f);
        Color mHovercolor = new Color(215 / 255f, 180 / 255f, 227 / 255f);            //d7b4e3
        Color mTapcolor = new Color(157 / 255f, 123 / 255f, 158 / 255f);              //9d7b9e
        Color mNoActivecolor = new Color(176 / 255f, 185 / 255f, 204 / 255f);         //b0b9cc
        /// <summary>
        /// Colour given to the overlay copy that covers a non-interactable button.
        /// </summary>
        Color t = new Color(18 / 255f, 37 / 255f, 90 / 255f, 135 / 255f);
        private Vector2 defaultsize;
        /// <summary>
        /// Scale factor applied while the button is pressed. With a default scale of (1, 1), the
        /// button shrinks to (0.9, 0.9) until pointer up restores it.
        /// </summary>
        float scalling = 0.9f;

        [SerializeField]
        private bool isAnother=false;
        public bool IsAnother
        {
            set { isAnother = value; }
        }
        private Button baseButton;

        private GameObject obj;
        /// <summary>
        /// True while the overlay copy exists. Together with obj, it stops Update from cloning more
        /// than once while the button stays disabled.
        /// </summary>
        private bool isActive;

        private void Awake()
        {
            // The Image's colour at load replaces the white initializer, so pointer exit and
            // pointer up return the button to its designed colour.
            mNormalcolor = GetComponent<Image>().color;
            baseButton = GetComponent<Button>();
        }

        void Start()
        {

            if (baseButton == null)
            {
                baseButton = GetComponent<Button>();
            }
            // Captured once here, so pressing and releasing scale relative to the button's
            // starting scale.
            defaultsize = GetComponent<Transform>().localScale;
            if (!isActive&&baseButton.interactable == false && obj == null)
            {
                Debug.Log("this.transform.position:"+this.transform.localPosition);
                
                // Same overlay setup as in Update, done here so that a button which starts
                // non-interactable is covered before its first Update.
                obj = Utility.Instantiate(this.gameObject, this.transform, true, string.Empty);
                obj.transform.DestroyChildren();

                obj.GetComponent<Button>().enabled = false;
                obj.GetComponent<MouseHover>().enabled = false;

                obj.GetComponent<Image>().raycastTarget = false;
                obj.GetComponent<Image>().color = t;
                obj.transform.position = this.transform.position;
                Debug.Log("obj.name:" + obj.name);
                Debug.Log("obj.transform.position:" + obj.transform.localPosition);
                isActive = true;
            }
            else if (isActive && baseButton.interactable == true)
            {
                ChangeColor(mNormalcolor);
                Destroy(obj.gameObject);
                isActive = false;
            }
        }
        private void Update()
        {
            if (!isActive && baseButton.interactable == false && obj == null)
            {
                Debug.Log("TRUETRUETRUETRUETRUETRUETRUETRUETRUETRUETRUETRUETRUETRUETRUETRUETRUETRUETRUE");
                // The copy loses its children, and its Button and MouseHover are disabled. That
                // way it neither reacts to clicks nor, seeing a non-interactable button of its
                // own, clones itself again.
                obj = Utility.Instantiate(this.gameObject, this.transform, true, string.Empty);
                obj.transform.DestroyChildren();

                obj.GetComponent<Button>().enabled = false;
                obj.GetComponent<MouseHover>().enabled = false;

                // Turning raycastTarget off lets pointer events pass through the overlay to
                // whatever lies beneath.
                obj.GetComponent<Image>().raycastTarget = false;
                obj.GetComponent<Image>().color = t;
                obj.transform.position = this.transform.position;
                isActive = true;
            }

            else if (isActive && baseButton.interactable == true)
            {
                Debug.Log("FALSEFALSEFALSEFALSEFALSEFALSEFALSEFALSEFALSEFALSEFALSEFALSEFALSEFALSEFALSEFALSEFALSE");
                // When the button becomes interactable again, its colour is reset and the overlay
                // is destroyed.
                ChangeColor(mNormalcolor);
                Destroy(obj.gameObject);
                isActive = false;
            }
        }
        void CheckInteractable()
        {
            if (baseButton.interactable == true)
            {
                return;
            }

            ChangeColor(mNoActivecolor);
        }
        #region 背景カラー変更
        public void OnPointerEnter(PointerEventData eventData)
        {
            // Each pointer handler ignores a non-interactable button, so its colour is left alone.
            if (baseButton.interactable == false)
            {
                return;

            }
            ChangeColor(mHovercolor);
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            if (baseButton.interactable == false)
            {
                return;

            }
            ChangeColor(mNormalcolor);
        }
        public void OnPointerDown(PointerEventData eventData)
        {
            if (baseButton.interactable == false)
            {
                return;

            }
            // A press tints and shrinks the button. Every other ChangeColor call passes scale 1,
            // which restores defaultsize.
            ChangeColor(mTapcolor, scalling);
        }
        public void OnPointerUp(PointerEventData eventData)
        {
            if (baseButton.interactable == false)
            {
                return;

            }
            ChangeColor(mNormalcolor);
        }
        #endregion
        /// <summary>
        /// Routes to Another when isAnother is set; otherwise it routes to Default, which also
        /// recolours every descendant.
        /// </summary>
        void ChangeColor(Color setcolor, float scalling = 1)
        {
            if (isAnother == true)
            {
                Another(setcolor, scalling);
            }
            else
            {
                Default(setcolor, scalling);
            }
        }
        void Default(Color setcolor, float scalling = 1)
        {
            GetComponent<Transform>().localScale = new Vector2(defaultsize.x * scalling, defaultsize.y * scalling);
            GetComponent<Image>().color = setcolor;
            // Every descendant gets the same colour. An object with both an Image and a Text only
            // has its Image changed.
            List<GameObject> childObj = GetAll(gameObject);
            foreach (GameObject childobj in childObj)
            {
                if (childobj.GetComponent<Image>())
                {
                    childobj.GetComponent<Image>().color = setcolor;
                }
                else if (childobj.GetComponent<Text>())
                {
                    childobj.GetComponent<Text>().color = setcolor;
                }
            }
        }
        void Another(Color setcolor, float scalling = 1)
        {
            GetComponent<Transform>().localScale = new Vector2(defaultsize.x * scalling, defaultsize.y * scalling);
            GetComponent<Image>().color = setcolor;
        }
        #region 子要素の取得
        List<GameObject> GetAll(GameObject obj)
        {

            List<GameObject> allChildren = new List<GameObject>();
            GetChildren(obj, ref allChildren);

            return allChildren;
        }

        void GetChildren(GameObject obj, ref List<GameObject> allChildren)
        {
            // GetComponentInChildren checks the object itself first, and every GameObject has a
            // Transform, so this returns obj's own transform. Iterating over it yields obj's
            // direct children.
            var children = obj.GetComponentInChildren<Transform>();
            if (children.childCount == 0)
            {
                return;
            }

            // The walk is depth-first, with each parent listed before its children. For A holding
            // B (which holds C) and D, the list is B, C, D.
            foreach (Transform ob in children)
            {
                allChildren.Add(ob.gameObject);   // オブジェクトをリストに追加
                GetChildren(ob.gameObject, ref allChildren);          // 再帰呼び出し
            }
        }
            #endregion
    }

}
