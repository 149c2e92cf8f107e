/*
 * Runs in-app purchases through the GoogleIAB plugin. Start caches the game_gui script and
 * initializes billing when a host lookup succeeds, and OnEnable and OnDisable attach and detach
 * the manager's event handlers as a pair. purchase_product remembers the product id and shows the
 * wait screen. On success that id is consumed, the game_purchased flag is set and game_gui is
 * told; on failure a notification is shown and the wait screen is hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Net;

public class p31_IAB : MonoBehaviour {

    public GameObject gui_object;
    private game_gui game_gui_script;

    /// <summary>
    /// Set by purchase_product and read by purchaseSucceededEvent, which uses it instead of the
    /// GooglePurchase it receives.
    /// </summary>
    string just_tried_to_purchased_product_id;

    void Start()
    {
		
        string total_levels = PlayerPrefs.GetString("total_levels_unlocked");

        if (total_levels.Equals(string.Empty))
        {
            PlayerPrefs.SetString("just_purchased_product_id", "none");
        }
        
		PlayerPrefs.SetString("just_purchased_product_id", "none");
        game_gui_script = gui_object.GetComponent<game_gui>();

        if(p31_IAB.HasConnection())
        {
            initialize_IAB();
        }

    }


    void OnEnable()
    {
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }
    void OnDisable()
    {
        // Remove all event handlers
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }


    void billingSupportedEvent()
    {
    }
    void billingNotSupportedEvent(string error)
    {
    }


    void purchaseSucceededEvent(GooglePurchase purchase)
    {
        consume_product(just_tried_to_purchased_product_id);
        game_gui_script.moves_purchased(just_tried_to_purchased_product_id);
    }

    void purchaseFailedEvent(string error)
    {
        // Random.Range with int arguments excludes the upper bound, so the last argument is
        // between 1 and 6.
        game_gui_script.show_notification("Some Problem Occurred Please Try Again Later", false, true, UnityEngine.Random.Range(1, 7));
        game_gui_script.please_wait_screen.SetActive(false);
    }

    void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
    }
    void consumePurchaseFailedEvent(string error)
    {
    }


    /// <summary>
    /// Reports a connection when DNS resolution of a fixed host succeeds; any exception counts as
    /// no connection. The lookup is synchronous, so the calling frame waits for it.
    /// </summary>
    public static bool HasConnection()
    {
        try
        {
            IPHostEntry GG = Dns.GetHostEntry("www.google.com");
            return true;
        }
        catch
        {
            return false;
        }
    }

    public void purchase_product(string product_id)
    {
        if (HasConnection())
        {
            GoogleIAB.purchaseProduct(product_id);
            just_tried_to_purchased_product_id = product_id;
            StartCoroutine(show_please_wait_screen());
        }
        else
        {
            game_gui_script.show_notification("NO INTERNET CONNECTION", false, true, UnityEngine.Random.Range(1, 7));
        }

    }


    public void initialize_IAB()
    {

        string base64EncodedPublicKey = "your public key from the Android developer portal here";


        base64EncodedPublicKey = "YOUR_BASE64_ENCODED_PUBLIC_KEY";

        // Setup your public key
        GoogleIAB.init(base64EncodedPublicKey);
    }

    public void consume_product(string product_id)
    {
        GoogleIAB.consumeProduct(product_id);
        // Persists the purchase flag and hides the AdMob banner through game_gui's p31_admob
        // reference.
        PlayerPrefs.SetInt("game_purchased", 1);
        game_gui_script.p31_admob_script.hide_banner();
    }

    public IEnumerator show_please_wait_screen()
    {
        game_gui_script.please_wait_screen.SetActive(true);
        // The screen is hidden after 20 seconds even if no purchase event arrives;
        // purchaseFailedEvent can hide it earlier.
        yield return new WaitForSeconds(20);
        game_gui_script.please_wait_screen.SetActive(false);
    }
    	
}
