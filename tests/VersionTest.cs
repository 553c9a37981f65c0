/*
 * A local server, made the HTTP proxy, answers the version check with a file the test rewrites; a
 * newer number must show the update button, an equal one hides it, and a stopped server leaves the
 * version empty and logs a FormatException.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

public class VersionTest : SceneTest {
	/// <summary>
	/// Reads the private latest version by reflection; it stays null until the check finishes,
	/// which Until polls for.
	/// </summary>
	static string Latest() => (string)typeof(VertexPaintRealTime).GetField("latestVersionNumber", BindingFlags.Instance | BindingFlags.NonPublic)
		.GetValue(GameObject.Find("VertexPaint").GetComponent<VertexPaintRealTime>());

	static bool UpdateButton => GUILayout.last.Any(c => c.StartsWith("Button NEW VERSION"));

	[Fact]
	public void Version_check_offers_the_update_only_when_the_server_has_a_newer_version() {
		IWebProxy proxy = HttpClient.DefaultProxy;
		string latest = Path.Combine(Dir, "latest.txt");
		File.WriteAllText(latest, "0.9.3\n");
		// Port 0 lets the system choose a free port, read back from LocalEndpoint.
		TcpListener server = VersionServer.Start(0, latest);
		try {
			HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
			Program.Load(Dir);
			Until(_ => UpdateButton);
			Assert.Equal(1, Control("Button NEW VERSION (0.9.3) AVAILABLE."));
			Assert.Contains("OpenURL http://flowpaint.example/?page_id=107?ref=Update", Click("NEW VERSION"));

			File.WriteAllText(latest, "0.9.2");
			Program.Load(Dir);
			Until(_ => Latest() != null);
			Assert.Equal("0.9.2", Latest());
			Assert.False(UpdateButton);

			server.Stop();
			string output = Capture(() => Program.Load(Dir)) + Until(_ => Latest() != null);
			Assert.Equal("", Latest());
			Assert.Contains("FormatException", output);
			Assert.False(UpdateButton);
			Assert.Equal("Button ?", GUILayout.last.Last());
		} finally {
			server.Stop();
			HttpClient.DefaultProxy = proxy;
		}
	}

	[Fact]
	public void Links_open_the_mail_address_and_the_readme_beside_the_save_folder() {
		Assert.Contains("OpenURL mailto:support@flowpaint.example?Subject=FlowMap%20Painter%20v0.9.2.%20Feedback/Support", Click("Feedback/Bug Report"));
		Set("Save to:", "/maps/flow");
		// The help link opens readme.txt in the parent of the save folder, so /maps/flow gives
		// /maps/readme.txt.
		Assert.Contains("OpenURL /maps/readme.txt", Click("Button ?"));
	}
}
