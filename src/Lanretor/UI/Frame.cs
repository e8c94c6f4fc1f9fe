using System;
using System.Collections;
using UnityEngine;
using Lanretor.EventArgs;
using Lanretor.Events;
using Lanretor.Util;

namespace Lanretor.UI
{
    /// <summary>
    /// A screen driven by RowanMcpaddles.RMFrameManager, which keeps the shown frames on a stack;
    /// only the top frame is focused. The plain back press does not close the frame.
    /// </summary>
    public class Frame : MonoBehaviour
    {
        [SerializeField] protected string identifier = "";

        protected bool isFocused;

        /// <summary>Raised when the frame has loaded (on show and from DidLoadFrameDelayed).</summary>
        public event Action OnFrameLoadAction;

        public string Identifier
        {
            get { return identifier; }
        }

        /// <summary>Set by the frame manager when the frame becomes or stops being the top frame.</summary>
        public bool IsFocused
        {
            get { return isFocused; }
            set { isFocused = value; }
        }

        /// <summary>True while the frame manager keeps the frame hidden under others (MinimizeCurrent).</summary>
        public bool IsMinimized { get; set; }

        protected virtual void Awake()
        {
        }

        protected virtual void Update()
        {
        }

        /// <summary>Called when the frame becomes the top frame again after the frames above it closed.</summary>
        public virtual void DidFocus()
        {
        }

        /// <summary>
        /// Called by the frame manager each time the frame is shown; the load is announced one
        /// frame later, after the frame's Start has built its content.
        /// </summary>
        public void Show()
        {
            DidShow();
            StartCoroutine(FocusDelayed());
            DidLoadFrameDelayed();
        }

        /// <summary>A frame that is still on top one frame after its show gets DidFocus, as when it is uncovered.</summary>
        IEnumerator FocusDelayed()
        {
            yield return null;
            if (isFocused)
            {
                DidFocus();
            }
        }

        protected virtual void DidShow()
        {
        }

        public virtual void DidPressBack()
        {
        }

        /// <summary>Reached by the Escape key through the frame manager; the base does nothing.</summary>
        public virtual void DidPressAndroidBack()
        {
        }

        public virtual void UpdateIPhoneXUI()
        {
        }

        /// <summary>Tells the frame's listeners and the tutorial (FrameLoadedEvent with the id) that the frame loaded.</summary>
        public void DidLoadFrame()
        {
            if (OnFrameLoadAction != null)
            {
                OnFrameLoadAction();
            }
            SingletonBehaviour<EventManager>.Instance.TriggerEvent(new FrameLoadedEvent(identifier));
        }

        /// <summary>DidLoadFrame one frame later, once the frame's content is built.</summary>
        public void DidLoadFrameDelayed()
        {
            StartCoroutine(LoadFrameDelayed());
        }

        IEnumerator LoadFrameDelayed()
        {
            yield return null;
            DidLoadFrame();
        }
    }
}
