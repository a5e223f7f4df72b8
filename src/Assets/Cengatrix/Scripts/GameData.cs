/*
 * Stores the replay speed factor as a one-key JSON object in cookie.dat under the persistent data
 * path. On Awake a readable file pushes its stored value into PlaybackHandler. A missing file, or
 * one without the key, is overwritten with the handler's current value. The public SaveGameData
 * writes the current value at any later time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine;

namespace Assets.Cengatrix.Scripts
{
    public class GameData : Singleton<GameData>
    {
        public static string SGameData = "cookie.dat";
        public static string SReplaySpeedFactor = "replay_speed_factor";

        // Use this for initialization
        void Awake()
        {
            if (LoadGameData() == null)
                SaveGameData(PrepareGameData());
        }

        // Update is called once per frame
        void Update()
        {
        
        }

        private string PrepareGameData()
        {
            Dictionary<string, object> toWrite =
                new Dictionary<string, object>()
                {
                    {SReplaySpeedFactor, PlaybackHandler.Instance.ReplaySpeedFactor}
                };

            return Json.Serialize(toWrite);
        }

        private void SaveGameData(string jsonString)
        {
            File.WriteAllText(Application.persistentDataPath + "/" + SGameData, jsonString);
        }

        private string LoadGameData()
        {
            if (File.Exists(Application.persistentDataPath + "/" + SGameData))
            {
                string json = File.ReadAllText(Application.persistentDataPath + "/" + SGameData);

                Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;
                // A file that is not a JSON object, or that lacks the key, counts as absent, so
                // Awake rewrites it.
                if (dict == null || !dict.ContainsKey(SReplaySpeedFactor))
                    return null;

                // Int32.Parse throws if the stored value's text is not a whole number, for example
                // "1.5".
                PlaybackHandler.Instance.ReplaySpeedFactor = Int32.Parse(dict[SReplaySpeedFactor].ToString());

                return json;

            }
            return null;
        }

        public void SaveGameData()
        {
            SaveGameData(PrepareGameData());
        }

    }
}
