using System;
using System.Globalization;
using UnityEngine;

namespace Assets.Scripts.Controllers.Common
{
    /// <summary>
    /// Typed access to PlayerPrefs. A missing key reads as the given default, and every Save is
    /// written to disk at once. Bools are kept as 1 or 0, dates as round-trip ("o") strings.
    /// </summary>
    public class PlayerPrefsController : Singleton<PlayerPrefsController>
    {
        private const string DateTimeFormat = "o";

        public int GetInt(string key, int defaultValue)
        {
            if (!PlayerPrefs.HasKey(key))
            {
                return defaultValue;
            }
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public float GetFloat(string key, float defaultValue)
        {
            if (!PlayerPrefs.HasKey(key))
            {
                return defaultValue;
            }
            return PlayerPrefs.GetFloat(key, defaultValue);
        }

        public bool GetBool(string key, bool defaultValue)
        {
            if (!PlayerPrefs.HasKey(key))
            {
                return defaultValue;
            }
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public DateTime GetDateTime(string key, DateTime defaultValue)
        {
            if (!PlayerPrefs.HasKey(key))
            {
                return defaultValue;
            }

            DateTime value;
            // A value that is not a date, e.g. written by hand, also reads as the default.
            if (DateTime.TryParseExact(PlayerPrefs.GetString(key), DateTimeFormat, CultureInfo.InvariantCulture,
                                       DateTimeStyles.RoundtripKind, out value))
            {
                return value;
            }
            return defaultValue;
        }

        public void Save(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
        }

        public void Save(string key, float value)
        {
            PlayerPrefs.SetFloat(key, value);
            PlayerPrefs.Save();
        }

        public void Save(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
            PlayerPrefs.Save();
        }

        public void Save(string key, DateTime value)
        {
            PlayerPrefs.SetString(key, value.ToString(DateTimeFormat, CultureInfo.InvariantCulture));
            PlayerPrefs.Save();
        }
    }
}
