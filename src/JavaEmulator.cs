/*
 * Feeds UnityJavaBridge a message built from inspector fields, passed as JSON through FromJava
 * once at Start and again on clicks when game switching or real-time data is enabled. The
 * message's data text comes from the config JSON loaded from Resources: either inline under
 * "data", empty, or read from the file path stored under "initdatafile", "datafile" or
 * "comingdatafile". WriteDataToDB writes received data back to those same paths, so a later run
 * can read it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Cengatrix.Scripts;
using Assets.Common.Scripts;
using MiniJSON;
using UnityEngine;

public class JavaEmulator : MonoBehaviour
{
    private const string CONF_FILE = "Config/unityconfig";

    /// <summary>
    /// Enum names go into the message lowercased, so WIN becomes "win", which GameEngine checks
    /// for, while DRAW becomes "draw", which it does not handle.
    /// </summary>
    public enum GameStateEnum
    {
        WIN,
        DRAW,
        LOSE
    }

    public enum GameEnum
    {
        JENGATRIX,
        CURLING,
        BACKGAMMON,
        COOKIEBLAST,
        BOWLING
    }

    /// <summary>
    /// Sent lowercased as the command string, for example "open_game" for OPEN_GAME.
    /// </summary>
    public enum CommandEnum
    {
        GAME_FINISHED,
        OPEN_GAME
    }

    public static JavaEmulator Instance;

    [Header("Emulator Config")]
    public bool EnableGameSwitch;
    public bool EnableRealTimeData;

    /// <summary>
    /// The data-source flags are checked in field order: FixedData wins over EmptyData, which wins
    /// over ReadFromInitialData; with none of them set, the "datafile" path is read.
    /// </summary>
    [Header("Config")]
    public bool FixedData;
    public bool EmptyData;
    public bool ReadFromInitialData;
    /// <summary>
    /// Extra copies written by WriteDataToDB; the "datafile" copy is written regardless of these
    /// flags.
    /// </summary>
    [Header("")]
    public bool WriteDataAsInitial;
    public bool WriteDataAsComing;

    [Header("Message")]
    public CommandEnum Command;
    public GameEnum Game;
    public bool BooleanExtra;
    public int Creator;
    public string OpponentName;
    public GameStateEnum GameState;
    public int Turn;
    public bool SwitchGame;
    public bool ShareActive;

    private TextAsset _confFile;


    // Use this for initialization
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }


        DontDestroyOnLoad(transform.gameObject);

        // Resources.Load takes a path relative to a Resources folder, without the file extension.
        _confFile = Resources.Load(CONF_FILE, typeof(TextAsset)) as TextAsset;

        if (_confFile == null)
        {
            print("Can not load configuration data");
            // Returning here leaves _confFile null, so reading its text in Start throws inside the
            // try and is only logged.
            return;
        }

    }

    // Use this for initialization
    void Start()
    {
        GameObject go = GameObject.Find("UnityJavaBridge");
        // Start expects an object named UnityJavaBridge in the scene; Find returns null otherwise,
        // and GetComponent then throws outside the try.
        UnityJavaBridge unityJavaBridge = go.GetComponent<UnityJavaBridge>();

        try
        {

            // data starts empty and is replaced below according to the data-source flags.
            UnityJavaBridge.Message message = new UnityJavaBridge.Message
            {
                boolean_extra = BooleanExtra,
                command = Command.ToString().ToLower(),
                creator = Creator,
                data = string.Empty,
                game = Game.ToString().ToLower(),
                game_state = GameState.ToString().ToLower(),
                opponent_name = OpponentName,
                turn = Turn,
                switch_game = SwitchGame,
                share_active = ShareActive
            };

            Dictionary<string, object> dict = Json.Deserialize(_confFile.text) as Dictionary<string, object>;
        
            if (FixedData)
            {
                message.data = dict["data"].ToString();
            }
            else if (EmptyData)
            {
                message.data = string.Empty;
            }
            else if (ReadFromInitialData)
            {
                message.data = File.ReadAllText(dict["initdatafile"].ToString());
            }
            else
            {
                message.data = File.ReadAllText(dict["datafile"].ToString());
            }

            unityJavaBridge.FromJava(JsonUtility.ToJson(message));

        }
        catch (Exception e)
        {
            // A missing config key, an unreadable file or a null config all end here, and the
            // message is not sent.
            Debug.LogError(e.Message);
            Debug.Log("error occurred while reading the config file. Quitting...");
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Game switching is tested first, so with both flags on, a click takes this branch and the
        // real-time file is never read.
        if (EnableGameSwitch && Input.GetMouseButtonDown(0))
        {

            GameObject go = GameObject.Find("UnityJavaBridge");
            UnityJavaBridge unityJavaBridge = go.GetComponent<UnityJavaBridge>();

            try
            {

                UnityJavaBridge.Message message = new UnityJavaBridge.Message
                {
                    boolean_extra = BooleanExtra,
                    command = Command.ToString().ToLower(),
                    creator = Creator,
                    data = string.Empty,
                    game = Game.ToString().ToLower(),
                    game_state = GameState.ToString().ToLower(),
                    opponent_name = OpponentName,
                    turn = Turn,
                    switch_game = SwitchGame,
                    share_active = ShareActive
                };

                Dictionary<string, object> dict = Json.Deserialize(_confFile.text) as Dictionary<string, object>;
        
                // Same selection as in Start but without the ReadFromInitialData case, so that
                // flag has no effect on clicks.
                if (FixedData)
                {
                    message.data = dict["data"].ToString();
                }
                else if (EmptyData)
                {
                    message.data = string.Empty;
                }
                else
                {
                    message.data = File.ReadAllText(dict["datafile"].ToString());
                }

                unityJavaBridge.FromJava(JsonUtility.ToJson(message));

            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                Debug.Log("error occurred while reading the config file. Quitting...");
            }
        }
        else if (EnableRealTimeData&& Input.GetMouseButtonDown(0))
        {
            GameObject go = GameObject.Find("UnityJavaBridge");
            UnityJavaBridge unityJavaBridge = go.GetComponent<UnityJavaBridge>();

            try
            {

                UnityJavaBridge.Message message = new UnityJavaBridge.Message
                {
                    boolean_extra = BooleanExtra,
                    command = Command.ToString().ToLower(),
                    creator = Creator,
                    data = string.Empty,
                    game = Game.ToString().ToLower(),
                    game_state = GameState.ToString().ToLower(),
                    opponent_name = OpponentName,
                    turn = Turn,
                    switch_game = SwitchGame,
                    share_active = ShareActive
                };

                Dictionary<string, object> dict = Json.Deserialize(_confFile.text) as Dictionary<string, object>;

                // Real-time clicks always read the file named by "comingdatafile" and ignore the
                // data-source flags.
                message.data = File.ReadAllText(dict["comingdatafile"].ToString());

                unityJavaBridge.FromJava(JsonUtility.ToJson(message));

            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                Debug.Log("error occurred while reading the config file. Quitting...");
            }
        }
    }

    public void WriteDataToDB(string data)
    {
        // The config is parsed again on every call; a null _confFile or a missing key throws out
        // of this method, because there is no try here.
        Dictionary<string, object> dict = Json.Deserialize(_confFile.text) as Dictionary<string, object>;

        if (WriteDataAsComing)
            File.WriteAllText(dict["comingdatafile"].ToString(), data);

        if (WriteDataAsInitial)
            File.WriteAllText(dict["initdatafile"].ToString(), data);

        // With WriteDataAsInitial set, the same data later serves Start's ReadFromInitialData
        // branch; with WriteDataAsComing set, it serves real-time clicks.
        File.WriteAllText(dict["datafile"].ToString(), data);

        print("data was written to the db");
    }
}
