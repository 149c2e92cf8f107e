/*
 * Shares the player's score through a FacebookAndroid feed dialog. Start caches the game_gui
 * script and initializes Facebook. share_on_facebook looks up the gameplay script on first use,
 * fills the dialog parameters from fixed text and the current score, and opens the stream.publish
 * dialog.
 */
using System.Collections.Generic;
using UnityEngine;

public class p31_social_networking : Prime31.MonoBehaviourGUI
{

    public GameObject gui_object;
    private game_gui game_gui_script;
    private string environment_name;

    public GameObject gameplay_object;
    private gameplay gameplay_script;

    /// <summary>
    /// Logs the error when one is given; otherwise it dumps the result object through Prime31's
    /// logger.
    /// </summary>
    void completionHandler(string error, object result)
    {
        if (error != null)
            Debug.LogError(error);
        else
            Prime31.Utils.logObject(result);
    }




    public static string screenshotFilename = "someScreenshot.png";




    void Start()
    {
        game_gui_script = gui_object.GetComponent<game_gui>();

        FacebookAndroid.init(true);
    }

    public static bool HasConnection()
    {
        return true;
    }

    private void share_on_facebook()
    {
        // Fetched on the first share and reused afterwards.
        if (gameplay_script == null)
        {
            gameplay_script = gameplay_object.GetComponent<gameplay>();
        }

        bool logged_in = FacebookAndroid.isSessionValid();
        if (HasConnection())
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("link", "http://www.studio.example");
            dict.Add("name", "Jumping Ninja Jump");
            dict.Add("picture", "http://www.studio.example/images/game_logos/jumping_ninja_jump.png"); 
            dict.Add("caption", "I am playing 'Jumping Ninja Jump' right now.");
			// The only dynamic value is the current gameplay score, concatenated into the text.
			dict.Add("description", "I discovered " + gameplay_script.score + " meters of the undiscovered sky. Let see if you can beat my score.");

            FacebookAndroid.showDialog("stream.publish", dict);
        }
        else
        {
            game_gui_script.show_notification("You Have No Internet Connection. You Will Not Be Able To Use Features Like Sharing On Facebook And Google Leader Boards", false, true, 5);  
        }
    }

    
}
