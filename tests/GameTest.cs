/*
 * Base for every test class. The constructor takes a free loopback port and serves the files
 * dictionary on it from a background thread. It then resets StoreKit, the ad and Locks state, and
 * starts Program with its bundle, ad and password URLs aimed at that server. Tests drive the game
 * with Tap, Load and Until and read it back with Get, Shown and Output. Tests run one at a time
 * because Console, Locks and Program are static and shared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the example afresh, with a server on 127.0.0.1 for its downloads (files, by
// path; a missing one answers 404), and reads what the game prints.
public abstract class GameTest : IDisposable
{
	readonly StringWriter output = new StringWriter();
	readonly HttpListener server = new HttpListener();
	protected readonly Dictionary<string, string> files = new Dictionary<string, string>();
	protected readonly List<string> asked = new List<string>();
	protected int delay;
	protected readonly string url;

	protected GameTest()
	{
		// Port 0 lets the system pick a free port. The probe is then stopped so that HttpListener
		// can bind the same port.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		url = "http://127.0.0.1:" + ((IPEndPoint) free.LocalEndpoint).Port + "/";
		free.Stop();
		server.Prefixes.Add(url);
		server.Start();
		new Thread(Serve) { IsBackground = true }.Start();
		StoreKit.Clear();
		Locks.ad = null;
		Locks.AdTempEnvUnlocked = Locks.AdTempPlaneUnlocked = -1;
		Locks.os = OS.Android;
		Locks.store = Store.GooglePlay;
		Game.destinationAirport = 2;
		Program.Start("bundleUrl=" + url + "bundles/", "adUrl=" + url + "ad.txt", "passwordUrl=" + url + "password.txt");
		// Console is redirected only after Program.Start, so Output holds what is printed after
		// startup.
		Console.SetOut(output);
	}

	void Serve()
	{
		while(server.IsListening)
		{
			HttpListenerContext call;
			// When Dispose closes the server, GetContext throws and the serving thread ends.
			try { call = server.GetContext(); } catch(HttpListenerException) { return; }
			string path = call.Request.Url.AbsolutePath, body;
			// The lock is there because the test thread also reads asked. A path is recorded even
			// when it then answers 404.
			lock(asked) asked.Add(path);
			// The delay comes before the answer, so a test can hold a download open. MenuTests
			// uses 1000 ms to cancel one mid-flight.
			Thread.Sleep(delay);
			call.Response.StatusCode = files.TryGetValue(path, out body) ? 200 : 404;
			// A missing file leaves body null, so a 404 is sent with an empty body.
			byte[] data = Encoding.UTF8.GetBytes(body ?? "");
			try
			{
				call.Response.OutputStream.Write(data, 0, data.Length);
				call.Response.Close();
			}
			catch(HttpListenerException) { }
		}
	}

	public void Dispose()
	{
		server.Close();
	}

	protected string Output { get { return output.ToString(); } }

	protected static void Tap(params string[] lines)
	{
		foreach(string line in lines) Program.Input(line);
	}

	// Runs frames until done, as a player waits for a download.
	protected static void Until(Func<bool> done)
	{
		// Runs at most 300 frames, and the assert then fails if the condition never came true.
		for(int i = 0; i < 300 && !done(); i++) Application.Frame();
		Assert.True(done());
	}

	protected static void Load(string level)
	{
		Application.LoadLevel(level);
		Application.Frame();
		Application.Frame();
	}

	protected static T Get<T>(string name) where T : Component
	{
		// Find returns null for a missing object, as Shown relies on, so Get on an absent name
		// throws NullReferenceException.
		return (T) GameObject.Find(name).GetComponent(typeof(T));
	}

	protected static bool Shown(string name)
	{
		return GameObject.Find(name) != null;
	}
}
