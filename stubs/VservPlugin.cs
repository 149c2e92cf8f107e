// Stand-in for the Vserv ad plug-in for Windows Phone: it keeps its settings; nothing asks it for an ad.
using System;

namespace VservPlugin {

public class VservWP8Plugin {
	public event EventHandler VservAdClosed, VservAdError, VservAdNoFill;
	public int refresh_rate { get; private set; }
	public ushort request_time_out { get; private set; }
	public bool test_mode { get; private set; }
	public void SetRefreshRate(int seconds) => refresh_rate = seconds;
	public void SetRequestTimeOut(ushort seconds) => request_time_out = seconds;
	public void SetTestMode(bool on) => test_mode = on;
}
}
