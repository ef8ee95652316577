/*
 * A queued popup panel. Each Display overload ends in one of two that enqueue a PopupInfo,
 * carrying either a single ok callback or a bool response callback. Only the queue head is shown;
 * HandleNextPopup reads it without removing it. A button click dequeues the head, hides the panel
 * and runs the stored callback. If more popups wait, the next one shows after half a second.
 * Button one reports true and button two false, and a button with empty text is hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PridaLia;
using PridaLia.Utils;

namespace Library.Scripts.UI.Displays
{
    using Button = UnityEngine.UI.Button;
    public class PopupPanel : Panel
    {
        [SerializeField] private TMP_Text m_titleText;
        [SerializeField] private TMP_Text m_subTitleText;
        [SerializeField] private TMP_Text m_detailsText;
        [SerializeField] private Button m_buttonOne;
        [SerializeField] private Button m_buttonTwo;
        [SerializeField] private ParentColor m_parentColor;

        /// <summary>
        /// These hold the callbacks of the popup on screen. OnResponse calls okAction if it is set,
        /// otherwise responseAction.
        /// </summary>
        private Action okAction;
        private Action<bool> responseAction;

        /// <summary>
        /// The head of the queue is the popup on screen; it stays queued until a button is clicked.
        /// </summary>
        private readonly Queue<PopupInfo> m_popupInfo = new Queue<PopupInfo>();

        private static Color defaultColor => Settings.instance.color;

        private TMP_Text titleText => m_titleText;
        private TMP_Text subTitleText => m_subTitleText;
        private TMP_Text detailsText => m_detailsText;

        private Button buttonOne => m_buttonOne;
        private Button buttonTwo => m_buttonTwo;
        private ParentColor parentColor => m_parentColor;

        private Queue<PopupInfo> popupInfo => m_popupInfo;

        protected override void Awake()
        {
            base.Awake();
            // The listeners are added once here and removed in OnDestroy.
            buttonOne.onClick.AddListener(ButtonOneClicked);
            buttonTwo.onClick.AddListener(ButtonTwoClicked);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            buttonOne.onClick.RemoveListener(ButtonOneClicked);
            buttonTwo.onClick.RemoveListener(ButtonTwoClicked);
        }

        public void Display(string title, string text, Action okAction = null)
        {
            Display(title, text, defaultColor, okAction, "Ok".Localize());
        }

        public void Display(string title, string subTitle, string text, Action okAction = null)
        {
            Display(title, subTitle, text, defaultColor, okAction, "Ok".Localize());
        }

        public void Display(string title, string text, Color color, Action okAction)
        {
            Display(title, text, color, okAction, "Ok".Localize());
        }

        public void Display(string title, string text, Action okAction, string okText)
        {
            Display(title, text, defaultColor, okAction, okText);
        }

        public void Display(string title, string text, Color color, Action okAction, string okText)
        {
            Display(title, string.Empty, text, color, okAction, okText);
        }

        public void Display(string title, string subTitle, string text, Color color, Action okAction, string okText)
        {
            popupInfo.Enqueue(new PopupInfo(title, subTitle, text, color, okAction, okText));

            // A count of 1 means nothing was showing, so the popup appears at once. Otherwise it
            // waits until OnResponse reaches it.
            if (popupInfo.Count == 1)
            {
                HandleNextPopup();
            }
        }

        public void Display(string title, string text, Action<bool> responseAction)
        {
            Display(title, text, responseAction, "Ok".Localize(), "Cancel".Localize());
        }

        public void Display(string title, string text, Action<bool> responseAction, string responseOneText, string responseTwoText)
        {
            Display(title, text, defaultColor, responseAction, responseOneText, responseTwoText);
        }

        public void Display(string title, string text, Color color, Action<bool> responseAction, string responseOneText,
            string responseTwoText)
        {
            Display(title, string.Empty, text, color, responseAction, responseOneText, responseTwoText);
        }

        public void Display(string title, string subTitle, string text, Action<bool> responseAction, string responseOneText, string responseTwoText)
        {
            Display(title, subTitle, text, defaultColor, responseAction, responseOneText, responseTwoText);
        }

        public void Display(string title, string subTitle, string text, Color color, Action<bool> responseAction, string responseOneText, string responseTwoText)
        {
            // Response popups use the same queue, so they wait behind ok popups in arrival order.
            popupInfo.Enqueue(new PopupInfo(title, subTitle, text, color, responseAction, responseOneText, responseTwoText));

            if (popupInfo.Count == 1)
            {
                HandleNextPopup();
            }
        }

        private void HandleNextPopup()
        {
            // An empty queue leaves the panel as it is.
            if (popupInfo.Count == 0) return;

            var currPopup = popupInfo.Peek();
            parentColor.color = currPopup.color;
            titleText.text = currPopup.title;
            subTitleText.text = currPopup.subTitle;
            detailsText.text = currPopup.text;
            // The button is hidden when its text is null or empty.
            buttonOne.gameObject.SetActive(!string.IsNullOrEmpty(currPopup.responseOneText));
            buttonOne.GetComponentInChildren<TMP_Text>().text = currPopup.responseOneText;
            // GetComponentInChildren skips inactive objects by default, so the button is activated
            // before its label lookup. Its final state is set two lines below.
            buttonTwo.gameObject.SetActive(true);
            buttonTwo.GetComponentInChildren<TMP_Text>().text = currPopup.responseTwoText;
            buttonTwo.gameObject.SetActive(!string.IsNullOrEmpty(currPopup.responseTwoText));
            okAction = currPopup.okAction;
            responseAction = currPopup.responseAction;
            visible = true;
        }

        private void ButtonOneClicked()
        {
            OnResponse(true);
        }

        private void ButtonTwoClicked()
        {
            OnResponse(false);
        }

        private void OnResponse(bool response)
        {
            // Dequeued before the callback runs, so a Display call made from the callback finds an
            // empty queue and shows at once.
            popupInfo.Dequeue();
            visible = false;

            if (okAction != null)
            {
                // The field is cleared before the call, so a popup that the callback shows
                // immediately keeps its own stored action.
                var action = okAction;
                okAction = null;
                action();
            }
            else if (responseAction != null)
            {
                var action = responseAction;
                responseAction = null;
                action(response);
            }

            if (popupInfo.Count > 0)
            {
                StartCoroutine(HandleNextPopupCoroutine());
            }
        }

        protected IEnumerator HandleNextPopupCoroutine()
        {
            // Waits half a second after the previous popup was hidden, then shows the new queue
            // head.
            yield return new WaitForSeconds(.5f);
            HandleNextPopup();
        }
    }
}
