/*
 * Checks the ad, purchase, leaderboard, share and ad-configuration plugins through what they print
 * and the state they leave. Each test loads the scene and reads the plugin components from
 * plugins_object. Most assertions capture printed output over a series of waits, so the wait
 * lengths mark when a call must, or must not yet, have happened. A purchase succeeds only when
 * Prime31.Services.store_pays is set.
 */
using UnityEngine;
using VservPlugin;
using Xunit;
using static game;

public class services {
	static T plugin<T>() where T : MonoBehaviour => plugins.GetComponent<T>();

	[Fact]
	public void the_launch_caches_an_interstitial_then_shows_the_banner_and_the_ad_calls_work() {
		scene.load();
		// Nothing prints in the first 0.9 s after load; the interstitial is cached between 0.9 and
		// 1.1 s.
		Assert.Equal("", output("wait 0.9"));
		Assert.Contains("[chartboost] interstitial cached at ItemStore", output("wait 0.2"));
		Assert.True(plugin<p31_chartboost>().are_interstitial_ready());
		// The banner appears between 0.9 + 0.2 + 5.3 = 6.4 and 6.6 s after load.
		Assert.DoesNotContain("[admob]", output("wait 5.3"));
		Assert.Contains("[admob] banner phone320x50 shown", output("wait 0.2"));
		Assert.Contains("[admob] banner hidden", output(plugin<p31_admob>().hide_banner));
		Assert.Contains("[admob] banner shown", output(plugin<p31_admob>().show_banner));
		// Showing an interstitial uses up the requested one, so the second show prints nothing.
		// More apps likewise shows only after caching, and only once per cache.
		Assert.Equal("[admob] interstitial requested\n[admob] interstitial shown\n", output(() => {
			plugin<p31_admob>().request_interstitial();
			plugin<p31_admob>().show_interstitial();
			plugin<p31_admob>().show_interstitial();
		}));
		Assert.Equal("[chartboost] more apps cached\n[chartboost] more apps shown\n", output(() => {
			plugin<p31_chartboost>().show_chartboost_more_apps();
			plugin<p31_chartboost>().cache_chartboost_more_apps();
			plugin<p31_chartboost>().show_chartboost_more_apps();
			plugin<p31_chartboost>().show_chartboost_more_apps();
		}));
		// Showing the cached interstitial leaves none ready.
		plugin<p31_chartboost>().show_chartboost_interstitial();
		Assert.False(plugin<p31_chartboost>().are_interstitial_ready());
	}

	[Fact]
	public void buying_moves_is_refused_by_a_store_that_is_not_paid() {
		load("wait 7", "press 3_GUI buy_moves_window");
		Assert.True(gui.buy_moves_screen.activeSelf);
		play("press 3_GUI buy_moves_window_close_btn");
		Assert.False(gui.buy_moves_screen.activeSelf);
		play("press 3_GUI buy_moves_window");
		// The buy message is sent straight to the GUI. With the store not paying, the please-wait
		// screen shows, the error prompt follows within a second, and the purchase flag stays 2.
		gui.gameObject.SendMessage("btn_buy_more_moves_2");
		Assert.True(gui.please_wait_screen.activeSelf);
		Assert.True(until(() => notice == "Some Problem Occurred Please Try Again Later", 1));
		Assert.False(gui.please_wait_screen.activeSelf);
		Assert.True(gui.buy_moves_screen.activeSelf);
		Assert.Equal(2, PlayerPrefs.GetInt("game_purchased"));
	}

	[Fact]
	public void a_paid_purchase_is_consumed_hides_the_banner_and_resumes_play() {
		load("wait 7");
		// With store_pays on, buying from the game-over screen prints the purchase and its
		// consumption and hides the banner. It also sets the flag to 1, closes all three screens
		// and resumes play.
		Prime31.Services.store_pays = true;
		gui.gameover_screen.SetActive(true);
		gameplay_script.game_is_active = false;
		play("press 3_GUI buy_moves_window");
		var said = output("press 3_GUI btn_buy_more_moves_3", "wait 0.1");
		Assert.Contains("[billing] purchase buy_more_moves_3", said);
		Assert.Contains("[billing] consumed buy_more_moves_3", said);
		Assert.Contains("[admob] banner hidden", said);
		Assert.Equal(1, PlayerPrefs.GetInt("game_purchased"));
		Assert.False(gui.please_wait_screen.activeSelf || gui.buy_moves_screen.activeSelf || gui.gameover_screen.activeSelf);
		Assert.True(gameplay_script.game_is_active && controls_script.controls_active);
	}

	[Fact]
	public void the_leaderboard_signs_in_first_and_a_new_best_is_submitted() {
		load("wait 7");
		// The first leaderboard press signs in and then shows the empty board. A second sign-in
		// call is answered with an already-logged-in prompt.
		var said = output("press 3_GUI leaderboard_btn", "wait 0.1");
		Assert.Contains("[play games] signing in", said);
		Assert.Contains("[play games] leaderboard YOUR_LEADERBOARD_ID (AllTime): no scores yet", said);
		plugin<p31_google_leaderboards>().authenticate_GPG();
		Assert.Equal("you are already logged in", notice);
		play("press 3_GUI hide_notification_ok_button", "wait 1");
		gameplay_script.score = 42;
		gui.show_gameover_screen();
		PlayerPrefs.SetInt("best", 0);
		// The ok press on the game-over prompt submits score 42 only after 0.45 s, by 0.55 s. The
		// best score is then stored as 42.
		said = output("press 3_GUI notification_ok_button", "wait 0.45");
		Assert.DoesNotContain("submitted", said);
		Assert.Contains("[play games] score 42 submitted to YOUR_LEADERBOARD_ID", output("wait 0.1"));
		Assert.Equal(42, PlayerPrefs.GetInt("best"));
	}

	[Fact]
	public void a_score_submitted_while_signed_out_signs_in_first() {
		load("wait 7");
		// A score submitted while signed out signs in first. The best score is stored within a
		// tenth of a second after the submission prints.
		plugin<p31_google_leaderboards>().submit_score("board", 7);
		var said = output("wait 0.6");
		Assert.Contains("[play games] signing in", said);
		Assert.Contains("[play games] score 7 submitted to board", said);
		play("wait 0.1");
		Assert.Equal(7, PlayerPrefs.GetInt("best"));
	}

	[Fact]
	public void the_facebook_share_carries_the_score() {
		load("wait 7");
		gameplay_script.score = 31;
		// The share dialog text carries the current score in meters.
		var said = output("press plugins_object share_on_facebook");
		Assert.Contains("[facebook] stream.publish dialog:", said);
		Assert.Contains("description=I discovered 31 meters of the undiscovered sky.", said);
	}

	[Fact]
	public void vserv_is_configured_by_its_plugin_and_by_the_gui() {
		scene.load();
		// The flag is set right after load, and a tenth of a second later the ads plugin has read
		// it. Both configurations, read by reflection, give refresh rate 40, timeout 30 and test
		// mode off.
		PlayerPrefs.SetInt("game_purchased", 1);
		play("wait 0.1");
		var ads = plugin<windows_vserv_ads>();
		Assert.Equal(1, field<int>(ads, "checking_game_purchased_variable"));
		foreach (var vserv in new[] { field<VservWP8Plugin>(ads, "vservPlugin"), field<VservWP8Plugin>(gui, "vservPlugin") })
			Assert.Equal((40, (ushort)30, false), (vserv.refresh_rate, vserv.request_time_out, vserv.test_mode));
	}
}
