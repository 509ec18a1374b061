/*
 * Stores badge values in PlayerPrefs under a per-item key. The int item keeps counters as
 * PlayerPrefs ints, while the generic item JSON-serializes any new()-constructible T into a string
 * pref and can run a validation callback on it. ReadData and WriteData only move values between
 * memory and PlayerPrefs; SaveData flushes them to disk.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace dalnevex.soccer
{
    public abstract class BadgePrefItemBase
    {
        protected String _key = null;

        public BadgePrefItemBase(String k)
        {
            _key = k;
        }

        public abstract void ReadData();
        public abstract void WriteData();

        public virtual void ValidateData() { }

        public static void SaveData()
        {
            PlayerPrefs.Save();
        }
        /// <summary>
        /// Overwrites each known key rather than deleting it, so HasKey stays true. It does not
        /// call Save, and items already in memory keep their values until their next ReadData.
        /// </summary>
        public static void ClearData()
        {
            PlayerPrefs.SetString(BadgePrefItemType.ViewedPlayers.ToString(), String.Empty);
            PlayerPrefs.SetString(BadgePrefItemType.ViewedSwap.ToString(), String.Empty);
            PlayerPrefs.SetString(BadgePrefItemType.ViewedCombine.ToString(), String.Empty);
            PlayerPrefs.SetString(BadgePrefItemType.ViewedNewCupGroups.ToString(), String.Empty);
            PlayerPrefs.SetInt(BadgePrefItemType.TrophyRewardCount.ToString(), 0);
            PlayerPrefs.SetInt(BadgePrefItemType.TournamentRewardCount.ToString(), 0);
            PlayerPrefs.SetInt(BadgePrefItemType.TournamentActiveCount.ToString(), 0);
            PlayerPrefs.SetString(BadgePrefItemType.CountryCounts.ToString(), String.Empty);
        }
        /// <summary>
        /// Once a key is deleted, ReadData falls back to its no-key branch.
        /// </summary>
        public static void DeleteData(String key)
        {
            PlayerPrefs.DeleteKey(key);
        }
    }

    public class BadgePrefItem : BadgePrefItemBase
    {
        /// <summary>
        /// Increment and Decrement have no bounds, so the value can go below zero.
        /// </summary>
        int _data;

        public BadgePrefItem(String k, int d=0) : base(k)
        {
            _data = d;
        }

        /// <summary>
        /// A missing key gives 0, not the value passed to the constructor.
        /// </summary>
        public override void ReadData()
        {
            if(PlayerPrefs.HasKey(_key))
            {
                _data = PlayerPrefs.GetInt(_key);
            }
            else
            {
                _data = 0;
            }
        }

        public override void WriteData()
        {
            PlayerPrefs.SetInt(_key, _data);
        }

        public void Increment()
        {
            _data++;
        }

        public void Decrement()
        {
            _data--;
        }

        /// <summary>
        /// Only a strictly positive count shows a badge.
        /// </summary>
        public bool GetIsValidData()
        {
            return _data > 0;
        }
    }

    public class BadgePrefItem<T> : BadgePrefItemBase where T : new()
    {
        T _data;
        Action<T> _validateCB = null;

        public BadgePrefItem(String k, T data = default(T), Action<T> validateCB = null) : base(k)
        {
            _data = data;
            _validateCB = validateCB;
        }

        public override void ReadData()
        {
            if(PlayerPrefs.HasKey(_key))
            {
                String savedData = PlayerPrefs.GetString(_key);
                // Stored "null" or an empty string deserializes to null, so a fresh T is built
                // in that case.
                _data = JsonConvert.DeserializeObject<T>(savedData);
                if(_data == null)
                {
                    _data = new T();
                }
            }
            else
            {
                // For value types default(T) is used; for reference types default(T) is null, so a
                // new T is built. For example, a Dictionary<Country, int> item starts empty.
                _data = default(T) != null ? default(T) : new T();
            }
        }

        public override void WriteData()
        {
            String data = JsonConvert.SerializeObject(_data);
            PlayerPrefs.SetString(_key, data);
        }

        /// <summary>
        /// The callback receives the stored reference, so list edits change the data in place; for
        /// a value type T it would receive a copy.
        /// </summary>
        public override void ValidateData()
        {
            if(_validateCB != null)
            {
                _validateCB(_data);
            }
        }

        /// <summary>
        /// For reference types this is the live object, so callers that add to it change what
        /// WriteData saves.
        /// </summary>
        public T GetData()
        {
            return _data;
        }
    }
}
