using System;
using VservPlugin;
using UnityEngine;

/// <summary>
/// Wires vServ ad events. The handlers only record the name of the last event.
/// </summary>
public class windows_vserv_ads : MonoBehaviour {

    /// <summary>
    /// Read once at start, so a purchase made later is not reflected here.
    /// </summary>
    private int checking_game_purchased_variable = 0;
    public GameObject remove_ads_btn;
	  //--------------------------------------------------------- vServ ad 
	private VservWP8Plugin vservPlugin = new VservWP8Plugin ();
	/// <summary>
	/// Holds only the most recent event name, and each handler overwrites it.
	/// </summary>
	private string eventString="No Events";
	//--------------------------------------------------------- vServ ad ends 
	

    void Start()
    {
        //---------------------------------------------------------- vServ ad 
		vservPlugin.VservAdClosed += HandleAdClosed;         //Delegate for AdClosed notification
		vservPlugin.VservAdError += HandleAdError;              //Delegate for ad load error notification
		vservPlugin.VservAdNoFill += HandleNoFill;            //Delegate for ad no fill notification
		vservPlugin.SetTestMode (false);      //To test ads previously set the debug mode to true.
		vservPlugin.SetRefreshRate (40);     //Optional to reload the ad. Default and minimum is 40 seconds.
		vservPlugin.SetRequestTimeOut (30);   //Optional if the Loading is time out. Default and minimum is 30 seconds.
		//---------------------------------------------------------- vServ ad ends 

        checking_game_purchased_variable = PlayerPrefs.GetInt("game_purchased");
  
    }


	  //For ad no fill
    private void HandleNoFill (object sender, EventArgs e)
	{
		eventString = "HandleNoFill";  
	}
	//For method error
	private void HandleAdError (object sender, EventArgs e)
	{
		eventString = "HandleAdError"; 
	}
	//For ad closed
	private void HandleAdClosed (object sender, EventArgs e)
	{
		eventString = "HandleAdClosed";
	}

    void Update()
    {

    }


}
