/*
 * Immutable data for a popup: title, subtitle, body text, colour, and either one or two buttons.
 * Each constructor sets only one of the two callbacks, okAction or responseAction; the other stays
 * null. The button labels are held in responseOneText and responseTwoText.
 */
namespace Library.Scripts.UI
{
    public class PopupInfo
    {
        /// <summary>
        /// Two-button form: both labels are stored, and the result goes to responseAction as a
        /// bool. okAction stays null.
        /// </summary>
        public PopupInfo(string title, string subTitle, string text,
            UnityEngine.Color color, System.Action<bool> responseAction,
            string responseOneText, string responseTwoText)
        {
            this.title = title;
            this.subTitle = subTitle;
            this.text = text;
            this.color = color;
            this.responseAction = responseAction;
            this.responseOneText = responseOneText;
            this.responseTwoText = responseTwoText;
        }

        /// <summary>
        /// One-button form: okText becomes responseOneText and responseTwoText is set to an empty
        /// string. responseAction stays null.
        /// </summary>
        public PopupInfo(string title, string subTitle, string text,
           UnityEngine.Color color, System.Action okAction, string okText)
        {
            this.title = title;
            this.subTitle = subTitle;
            this.text = text;
            this.color = color;
            this.okAction = okAction;
            responseOneText = okText;
            responseTwoText = string.Empty;
        }

        public string title
        {
            get;
            private set;
        }

        public string subTitle
        {
            get;
            private set;
        }

        public string text
        {
            get;
            private set;
        }

        public UnityEngine.Color color
        {
            get;
            private set;
        }

        public System.Action okAction
        {
            get;
            private set;
        }

        public System.Action<bool> responseAction
        {
            get;
            private set;
        }

        public string responseOneText
        {
            get;
            private set;
        }

        public string responseTwoText
        {
            get;
            private set;
        }
    }
}
