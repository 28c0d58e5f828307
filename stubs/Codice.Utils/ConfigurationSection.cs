// Stand-in for ConfigurationSection of the product's utilities (Codice.Utils): the key=value lines of one section.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Codice.Utils
{
    public class ConfigurationSection
    {
        public string GetString(string key)
        {
            return GetString(key, null);
        }

        public string GetString(string key, string defaultValue)
        {
            string value;
            return mEntries.TryGetValue(key, out value) ? value : defaultValue;
        }

        public bool GetBool(string key, bool defaultValue)
        {
            bool result;
            return bool.TryParse(GetString(key), out result) ? result : defaultValue;
        }

        public int GetInt(string key, int defaultValue)
        {
            int result;
            return int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ?
                result : defaultValue;
        }

        public long GetLong(string key, long defaultValue)
        {
            long result;
            return long.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ?
                result : defaultValue;
        }

        public float GetFloat(string key, float defaultValue)
        {
            float result;
            return float.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ?
                result : defaultValue;
        }

        public double GetDouble(string key, double defaultValue)
        {
            double result;
            return double.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ?
                result : defaultValue;
        }

        public void SetDouble(string key, double value)
        {
            SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void SetString(string key, string value)
        {
            if (value == null)
            {
                mEntries.Remove(key);
                return;
            }

            mEntries[key] = value;
        }

        public void SetBool(string key, bool value)
        {
            SetString(key, value.ToString());
        }

        public void SetInt(string key, int value)
        {
            SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void SetLong(string key, long value)
        {
            SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void SetFloat(string key, float value)
        {
            SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void Clear()
        {
            mEntries.Clear();
        }

        public List<string> GetKeys()
        {
            return new List<string>(mEntries.Keys);
        }

        public DateTime GetDateTime(string key, long defaultTicks)
        {
            return new DateTime(GetLong(key, defaultTicks));
        }

        public void SetDateTime(string key, DateTime value)
        {
            SetLong(key, value.Ticks);
        }

        internal IEnumerable<KeyValuePair<string, string>> GetEntries()
        {
            return mEntries;
        }

        readonly Dictionary<string, string> mEntries =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }
}
