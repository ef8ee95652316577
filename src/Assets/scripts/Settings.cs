/*
 * Project-wide inspector settings reached through SingletonScriptableObject. NotificationsManager
 * reads the crypto key, the first-download key and the update text. A colour and a forced
 * tournament length are also offered as read-only properties.
 */
using PridaLia;
using UnityEngine;

namespace Library.Scripts
{
  [CreateAssetMenu(fileName = "Settings", menuName = "Instant-Tournaments/Settings")]
  public class Settings : SingletonScriptableObject<Settings>
  {
    #region Class Variables

    [SerializeField]
    private Color m_color = new Color();
    /// <summary>
    /// NotificationsManager.Awake passes this to ObscuredPrefs.SetNewCryptoKey.
    /// </summary>
    [Tooltip("This will set up your obscured prefs with this key. It is the very first thing to run in the game.")]
    [SerializeField]
    private string m_obscuredCryptoKey;
    /// <summary>
    /// When this key is set and present in PlayerPrefs, NotificationsManager treats the launch as
    /// an existing install even without a stored version.
    /// </summary>
    [Tooltip("This is needed for games that did not include this from day 1. Otherwise you can leave it blank. You need to specify a key that is guaranteed to be on a user's device after their first play. A tutorial key is a good example of this.")]
    [SerializeField]
    private string m_checkIfFirstDownloadKey;
    /// <summary>
    /// When left empty, an update is still recorded but no popup is shown.
    /// </summary>
    [Tooltip("This will only be shown when the version number is incremented and doesn't match the current version. Leave this blank if you do not want an update to have update text.")]
    [SerializeField]
    [Multiline]
    private string m_updateText;
    [Space(8)]
    [Header("If this is 0, then the server length is used.")]
    [Header("Field only used in editor.")]
    [SerializeField]
    private int m_forceTournamentLengthSeconds = 0;

    #endregion

    #region Properties

    public Color color
    {
      get { return m_color; }
    }
    public string obscuredCryptoKey
    {
      get { return m_obscuredCryptoKey; }
    }
    public string checkIfFirstDownloadKey
    {
      get { return m_checkIfFirstDownloadKey; }
    }
    public string updateText
    {
      get { return m_updateText; }
    }
    public int forceTournamentLengthSeconds
    {
      get { return m_forceTournamentLengthSeconds; }
    }
    #endregion
  }
}
