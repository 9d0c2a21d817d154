/*
 * Base for screens: Unity's Awake, Start and Update call virtual hooks that subclasses override,
 * with a state field gating them. Start runs ScreenStart as a coroutine. Init waits for it to
 * finish, may pass saved data to ScreenArise, then sets State.Update so ScreenUpdate runs each
 * frame. Create hands prefab instantiation to IXVEBEXManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace BL
{
    public class ScreenBase : MonoBehaviour
    {
        [SerializeField]
        public ScreenName screenName;

        protected enum State
        {
            Start,
            StartCompleted,
            Processing,
            Update,
            End
        }

        private State _state;
        protected State state { get { return _state; } set { _state = value; } }

        [NonSerialized]
        public bool isArise;


        protected virtual void ScreenAwake() { }
        protected virtual IEnumerator ScreenStart() { yield return null; }
        protected virtual void ScreenUpdate() { }
        public virtual Dictionary<string, System.Object> ScreenSeal() { return null; }
        public virtual IEnumerator ScreenArise(Dictionary<string, System.Object> data = null) { yield return null; }
        public virtual void ScreenEnd() { }


        void Awake() { ScreenAwake(); }
        IEnumerator Start()
        {
            state = State.Start;
            yield return StartCoroutine(ScreenStart());
            state = State.StartCompleted;
            yield break;
        }
        void Update() { if (state == State.Update) ScreenUpdate(); }

        public IEnumerator Init(bool arise, ScreenData data)
        {
            while (state == State.Start) yield return null;
            // If arise is false, data is never read. If it is true, data must be non-null.
            if (arise && data.data != null)
            {
                yield return StartCoroutine(ScreenArise(data.data));
            }
            state = State.Update;
        }

        protected Type Create<Type>(Type prefabModel) where Type : MonoBehaviour
        {
            return Create<Type>(prefabModel, transform);
        }

        protected Type Create<Type>(Type prefabModel, Transform parentTransform) where Type : MonoBehaviour
        {
            return IXVEBEXManager.Create<Type>(prefabModel, parentTransform);
        }

        public virtual void MyGUI() { }

        public static string SetStyle(string source)
        {
            // Wraps text in a rich-text size tag. For example, "OK" becomes "<size=18>OK</size>".
            return string.Format("<size=18>{0}</size>", source);
        }
    }
}
