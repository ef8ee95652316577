/*
 * Keeps a key-value settings table that is fetched from a remote text file and cached in
 * ObscuredPrefs. Awake fills the table from the cached copy, and Start and each resume download
 * the file again. A successful download replaces the cache, sets areSettingsReceived and raises
 * settingsReceived. The typed getters return the caller's default for keys that are missing.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Events;

namespace Library.Scripts.Managers
{
  public class ServerSettingsManager : PridaLia.Singleton<ServerSettingsManager>
  {
    #region Class Variables
    [SerializeField]
    private UnityEvent m_settingsReceived = new UnityEvent();

    private Dictionary<string, string> settings;
    private ObscuredString settingsLocation;
    public bool areSettingsReceived = false;
    #endregion
    #region Properties
    public UnityEvent settingsReceived
    {
      get
      { return m_settingsReceived; }
    }
    #endregion
    #region Private Functions

    protected override void Awake()
    {
      base.Awake();

      // A random query value from 1 to 99,999,999 is added so each launch requests a different
      // URL.
      settingsLocation = "http://www.settings-host.example/gamesettings/sagesolitaire.txt?t="
        + UnityEngine.Random.Range(1, 100000000).ToString();

      settings = new Dictionary<string, string>();

      setSettings(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs
                         .GetString("serverSettings", string.Empty));
    }

    // Use this for initialization
    private void Start()
    {
      StartCoroutine(Check());
      // The flag is cleared after the coroutine starts; the download cannot finish before its
      // first yield, so a received result is not overwritten here.
      areSettingsReceived = false;
    }

    private void OnApplicationPause(bool pauseStatus)
    {
      if(!pauseStatus)
      {
        StartCoroutine(Check());
      }
    }

    private IEnumerator Check()
    {
      WWW w = new WWW(settingsLocation);
      yield return w;

      // On error nothing changes: the cached or earlier settings stay in use and the event is not
      // raised.
      if(w.error == null)
      {
        setSettings(w.text);

        areSettingsReceived = true;

        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs
                 .SetString("serverSettings", w.text);

        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();

        settingsReceived.Invoke();
      }

      yield break;
    }

    /// <summary>
    /// Reads one key=value pair per line and splits only at the first '=', so "a=b=c" gives key "a"
    /// and value "b=c". Lines without '=' are skipped, keys are not trimmed, and later values
    /// overwrite earlier ones. Keys missing from new text keep their old values.
    /// </summary>
    private void setSettings(string settingsString)
    {
      var stringSplitAlt = new[] { "\r", "\n" };

      var lines = new List<string>
        (settingsString
         .Split(stringSplitAlt,System.StringSplitOptions.RemoveEmptyEntries));

      foreach(var line in lines)
      {
        var keyValue = line.Split(new[] { '=' }, 2);

        if(keyValue.Length < 2)
        {
          continue;
        }

        if(settings.ContainsKey(keyValue[0]))
        {
          settings[keyValue[0]] = keyValue[1];
        }
        else
        {
          settings.Add(keyValue[0],keyValue[1]);
        }
      }
    }
    #endregion
    #region Public Functions
    public bool getBool(string key, bool def)
    {
      if(!settings.ContainsKey(key))
      {
        return def;
      }

      // Only the exact text "1" counts as true.
      if(settings[key] == "1")
      {
        return true;
      }

      return false;
    }

    public int getInt(string key, int def)
    {
      if(!settings.ContainsKey(key))
      {
        return def;
      }

      // int.Parse throws when the stored value is not a whole number.
      return int.Parse(settings[key]);
    }

    public string getString(string key, string def)
    {
      if(!settings.ContainsKey(key))
      {
        return def;
      }

      return settings[key];
    }
    #endregion
  }
}
