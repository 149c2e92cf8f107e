// Stand-in for the Prime31 phone plug-ins (AdMob, Chartboost, Google billing, Google Play Games and
// Facebook for Android). Nothing leaves the machine: each thing a person would see, or that would leave
// the phone, is printed as one line. Billing answers unpaid unless a test sets Services.store_pays, and
// the billing and Play Games events come on a later frame, from the Update of their manager behaviour.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31 {

public class MonoBehaviourGUI : MonoBehaviour { }

public static class Utils {
	public static void logObject(object o) => Console.WriteLine(o);
}

// What the services hold for this run; loading a scene drops it.
public static class Services {
	public static bool store_pays;
	internal static bool banner_created, banner_hidden, interstitial_requested, more_apps_cached, billing_ready, signed_in;
	internal static HashSet<CBLocation> cached = new HashSet<CBLocation>();
	internal static HashSet<string> owned = new HashSet<string>();
	internal static Dictionary<string, long> boards = new Dictionary<string, long>();
	static List<(int frame, Action raise)> events = new List<(int, Action)>();

	internal static void reset() {
		store_pays = banner_created = banner_hidden = interstitial_requested = more_apps_cached = billing_ready = signed_in = false;
		cached.Clear(); owned.Clear(); boards.Clear(); events.Clear();
	}

	internal static void later(Action raise) => events.Add((Engine.frame_count, raise));

	internal static void raise_due() {
		var due = events.Where(e => e.frame < Engine.frame_count).ToList();
		events.RemoveAll(due.Contains);
		foreach (var e in due) e.raise();
	}

	internal static void say(string service, string what) => Console.WriteLine($"[{service}] {what}");
}
}

public enum AdMobAndroidAd { phone320x50 }
public enum AdMobAdPlacement { topCenter }

public static class AdMobAndroid {
	public static void init(string ad_unit_id) { }
	public static void setTestDevices(string[] devices) { }

	public static void createBanner(AdMobAndroidAd size, AdMobAdPlacement placement) {
		Prime31.Services.banner_created = true;
		Prime31.Services.banner_hidden = false;
		Prime31.Services.say("admob", $"banner {size} shown at {placement}");
	}

	public static void hideBanner(bool hide) {
		if (!Prime31.Services.banner_created) return;
		Prime31.Services.banner_hidden = hide;
		Prime31.Services.say("admob", hide ? "banner hidden" : "banner shown");
	}

	public static void requestInterstital(string id) {
		Prime31.Services.interstitial_requested = true;
		Prime31.Services.say("admob", "interstitial requested");
	}

	public static void displayInterstital() {
		if (!Prime31.Services.interstitial_requested) return;
		Prime31.Services.interstitial_requested = false;
		Prime31.Services.say("admob", "interstitial shown");
	}
}

public enum CBLocation { ItemStore }

public static class ChartboostAndroid {
	public static void init(string app_id, string app_signature, bool should_request_interstitials_in_test_mode) { }

	public static void cacheInterstitial(CBLocation location) {
		Prime31.Services.cached.Add(location);
		Prime31.Services.say("chartboost", $"interstitial cached at {location}");
	}

	public static bool hasCachedInterstitial(CBLocation location) => Prime31.Services.cached.Contains(location);

	// With none cached, the service loads one and shows it.
	public static void showInterstitial(CBLocation location) {
		Prime31.Services.cached.Remove(location);
		Prime31.Services.say("chartboost", $"interstitial shown at {location}");
	}

	public static void cacheMoreApps() {
		Prime31.Services.more_apps_cached = true;
		Prime31.Services.say("chartboost", "more apps cached");
	}

	public static bool hasCachedMoreApps() => Prime31.Services.more_apps_cached;

	public static void showMoreApps() {
		if (!Prime31.Services.more_apps_cached) return;
		Prime31.Services.more_apps_cached = false;
		Prime31.Services.say("chartboost", "more apps shown");
	}
}

public class GooglePurchase { }

public static class GoogleIAB {
	public static void init(string public_key) {
		Prime31.Services.billing_ready = true;
		Prime31.Services.later(GoogleIABManager.billing_supported);
	}

	public static void purchaseProduct(string product_id) {
		Prime31.Services.say("billing", "purchase " + product_id);
		if (!Prime31.Services.billing_ready) Prime31.Services.later(() => GoogleIABManager.purchase_failed("billing is not initialised"));
		else if (!Prime31.Services.store_pays) Prime31.Services.later(() => GoogleIABManager.purchase_failed("the payment was not made"));
		else {
			Prime31.Services.owned.Add(product_id);
			Prime31.Services.later(GoogleIABManager.purchase_succeeded);
		}
	}

	public static void consumeProduct(string product_id) {
		if (Prime31.Services.billing_ready && Prime31.Services.owned.Remove(product_id)) {
			Prime31.Services.say("billing", "consumed " + product_id);
			Prime31.Services.later(GoogleIABManager.consume_succeeded);
		} else Prime31.Services.later(() => GoogleIABManager.consume_failed(product_id + " is not owned"));
	}
}

public class GoogleIABManager : MonoBehaviour {
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent, purchaseFailedEvent, consumePurchaseFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent, consumePurchaseSucceededEvent;

	internal static void billing_supported() => billingSupportedEvent?.Invoke();
	internal static void purchase_failed(string error) => purchaseFailedEvent?.Invoke(error);
	/// <summary>
	/// Both success events carry an empty GooglePurchase, without the product id, order and token
	/// that the plug-in fills in.
	/// </summary>
	internal static void purchase_succeeded() => purchaseSucceededEvent?.Invoke(new GooglePurchase());
	internal static void consume_succeeded() => consumePurchaseSucceededEvent?.Invoke(new GooglePurchase());
	internal static void consume_failed(string error) => consumePurchaseFailedEvent?.Invoke(error);

	void Update() => Prime31.Services.raise_due();
}

public enum GPGLeaderboardTimeScope { AllTime }

public static class PlayGameServices {
	public static bool isSignedIn() => Prime31.Services.signed_in;

	/// <summary>
	/// Sign-in always succeeds here, as player "player", with no sign-in screen shown.
	/// </summary>
	public static void authenticate() {
		Prime31.Services.say("play games", "signing in");
		Prime31.Services.later(() => {
			Prime31.Services.signed_in = true;
			GPGManager.authentication_succeeded("player");
		});
	}

	/// <summary>
	/// Prints the best score kept by submitScore in place of the leaderboard screen that the
	/// plug-in opens.
	/// </summary>
	public static void showLeaderboard(string leaderboard_id, GPGLeaderboardTimeScope scope) {
		if (!Prime31.Services.signed_in) return;
		var best = Prime31.Services.boards.TryGetValue(leaderboard_id, out var s) ? "best " + s : "no scores yet";
		Prime31.Services.say("play games", $"leaderboard {leaderboard_id} ({scope}): {best}");
	}

	public static void submitScore(string leaderboard_id, long score) {
		if (!Prime31.Services.signed_in) return;
		Prime31.Services.say("play games", $"score {score} submitted to {leaderboard_id}");
		var boards = Prime31.Services.boards;
		boards[leaderboard_id] = Math.Max(score, boards.TryGetValue(leaderboard_id, out var s) ? s : long.MinValue);
		Prime31.Services.later(() => GPGManager.submit_score_succeeded(leaderboard_id, new Dictionary<string, object> { ["score"] = score }));
	}
}

public class GPGManager : MonoBehaviour {
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string, Dictionary<string, object>> submitScoreSucceededEvent;

	internal static void authentication_succeeded(string player) => authenticationSucceededEvent?.Invoke(player);
	internal static void submit_score_succeeded(string board, Dictionary<string, object> report) => submitScoreSucceededEvent?.Invoke(board, report);

	void Update() => Prime31.Services.raise_due();
}

public static class FacebookAndroid {
	public static void init(bool print_debug) { }
	/// <summary>
	/// Always false here, so no Facebook session ever counts as open; the plug-in reports whether
	/// the user is logged in.
	/// </summary>
	public static bool isSessionValid() => false;

	public static void showDialog(string dialog, Dictionary<string, string> parameters) =>
		Prime31.Services.say("facebook", dialog + " dialog: " + string.Join("; ", parameters.Select(p => p.Key + "=" + p.Value)));
}
