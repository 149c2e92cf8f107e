/*
 * Shows Play Games leaderboards and submits scores, deferring either request until sign-in when
 * the player is not signed in. A deferred request sets a flag and stores its leaderboard id and
 * score in fields; authenticationSucceededEvent then replays whatever is flagged and clears the
 * flag. A successful submission writes the last stored score to the best PlayerPrefs key. Each
 * call first checks for a connection and otherwise shows a notification through game_gui.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Net;

public class p31_google_leaderboards : MonoBehaviour
{
    public GameObject gui_object;
    private game_gui game_gui_script;

    //----
    private bool leaderboard_request;
    /// <summary>
    /// These flags mark requests waiting for authentication; both can be set at once, and one
    /// authentication event serves both.
    /// </summary>
    private bool submit_score_request;
    private int score_= 0;
	/// <summary>
	/// Overwritten by show_leaderboard or submit_score_coroutine before a deferred request reads
	/// it.
	/// </summary>
	private string leaderboard_id_ = "dsrgfvsrgvs";
	//----

    void OnEnable()
    {
        // Cleared on each enable, so a request that was pending when the object was disabled is
        // dropped.
        leaderboard_request = false;
        submit_score_request = false;

        GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
        GPGManager.submitScoreSucceededEvent += submitScoreSucceededEvent;

    }
    void OnDisable()
    {
        // Remove all event handlers
        GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;
        GPGManager.submitScoreSucceededEvent -= submitScoreSucceededEvent;
    }

    void Start()
    {
        game_gui_script = gui_object.GetComponent<game_gui>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void authenticate_GPG()
    {

        if (HasConnection())
        {
            if (PlayGameServices.isSignedIn())
            {
                game_gui_script.show_notification("you are already logged in", false, true, 5);
            }
            else
            {
                PlayGameServices.authenticate();
            }


        }
        else
        {
            game_gui_script.show_notification("internet connection not availaible", false, true, 6);
        }


    }


    public void show_leaderboard(string leaderboard_id)
    {

        if (HasConnection())
        {
            if (PlayGameServices.isSignedIn())
            {
                PlayGameServices.showLeaderboard(leaderboard_id, GPGLeaderboardTimeScope.AllTime);
            }
            else
            {
                leaderboard_id_ = leaderboard_id;

                PlayGameServices.authenticate();
                leaderboard_request = true;
            }
        }
        else
        {
            game_gui_script.show_notification("internet connection not availaible", false, true, 4);
        }

    }

    public void submit_score(string leaderboard_id, int score)
    {

        StartCoroutine(submit_score_coroutine(leaderboard_id, score));
    }

    public IEnumerator submit_score_coroutine(string leaderboard_id, int score)
    {
        // Waits half a second before checking the connection and sign-in.
        yield return new WaitForSeconds(0.5f);


        if (HasConnection())
        {
            if (PlayGameServices.isSignedIn())
            {


                PlayGameServices.submitScore(leaderboard_id, score);
                // Stored on both paths so that submitScoreSucceededEvent can save it as best,
                // whichever leaderboard was submitted.
                score_ = score;
            }
            else
            {
                score_ = score;
                leaderboard_id_ = leaderboard_id;
                PlayGameServices.authenticate();

                submit_score_request = true;

            }
        }
        else
        {
            game_gui_script.show_notification("internet connection not availaible", false, true, 5);
        }

    }



    #region GPG Events

    void authenticationSucceededEvent(string param)
    {
        if (leaderboard_request)
        {
            PlayGameServices.showLeaderboard(leaderboard_id_, GPGLeaderboardTimeScope.AllTime);

            leaderboard_request = false;
        }

        if (submit_score_request)
        {
            PlayGameServices.submitScore(leaderboard_id_, score_);
            submit_score_request = false;
        }
    }
    void submitScoreSucceededEvent(string leaderboardId, Dictionary<string, object> scoreReport)
    {
        // Saves score_, the last score passed to submit_score, rather than a value from
        // scoreReport.
        PlayerPrefs.SetInt("best", score_);

    }

    #endregion
    /// <summary>
    /// Same blocking DNS check as in p31_IAB; any exception means no connection.
    /// </summary>
    public static bool HasConnection()
    {
        try
        {
            Dns.GetHostEntry("www.google.com");
            return true;
        }
        catch
        {
            return false;
        }
    }


}
