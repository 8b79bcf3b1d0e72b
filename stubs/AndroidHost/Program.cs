// Stand-in of the Android device: starts the app and reads the user's input, one command per line, from stdin:
// menu <idName> | dropdown <n> | down/move/up/tap <x> <y> | pinch <x> <y> <scale> | press <text> | type <text-or-id> <value>
// | pick <file> | cancel | back | print | png <file> | wait <ms> | quit
using System;
using System.IO;
using System.Reflection;
using Android.Host;

static class Program
{
	static int Main(string[] args)
	{
		var dir = AppContext.BaseDirectory;
		var app = Assembly.LoadFrom(Path.Combine(dir, "ProLandscapeCompanionDroid.dll"));
		AndroidHost.Install(app, dir, args.Length > 0 ? args[0] : null);
		Console.WriteLine("data folder: " + AndroidHost.DataDir);
		AndroidHost.Start();
		string line;
		while (!AndroidHost.Killed && AndroidHost.CurrentActivity != null && (line = Console.ReadLine()) != null)
		{
			var parts = line.Trim().Split(' ', 2);
			var rest = parts.Length > 1 ? parts[1].Trim() : "";
			var a = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			float F(int i) => float.Parse(a[i], System.Globalization.CultureInfo.InvariantCulture);
			try
			{
				switch (parts[0])
				{
					case "": case "#": break;
					case "menu": Say(AndroidHost.ChooseMenu(rest)); break;
					case "dropdown": Say(AndroidHost.DropDown(int.Parse(rest))); break;
					case "down": AndroidHost.TouchDown(F(0), F(1)); break;
					case "move": AndroidHost.TouchMove(F(0), F(1)); break;
					case "up": AndroidHost.TouchUp(F(0), F(1)); break;
					case "tap": AndroidHost.Touch(F(0), F(1)); break;
					case "pinch": AndroidHost.Pinch(F(0), F(1), F(2)); break;
					case "press": Say(AndroidHost.Tap(rest)); break;
					case "type": { var t = rest.Split(' ', 2); Say(AndroidHost.SetText(t[0], t.Length > 1 ? t[1] : "")); break; }
					case "pick": Say(AndroidHost.Pick(rest)); break;
					case "cancel": Say(AndroidHost.Cancel()); break;
					case "back": AndroidHost.Back(); break;
					case "print": Console.Write(AndroidHost.Describe()); break;
					case "png": AndroidHost.SaveScreenPng(rest); break;
					case "wait": AndroidHost.Pump(int.Parse(rest), int.Parse(rest) + 10000); break;
					case "quit": return Finish();
					default: Console.WriteLine("unknown command: " + parts[0]); break;
				}
				AndroidHost.Pump();
			}
			catch (Exception e) { Console.WriteLine("error: " + e); }
		}
		return Finish();
	}

	static void Say(bool done) { if (!done) Console.WriteLine("(nothing to do)"); }
	static int Finish() { Console.Write(AndroidHost.Describe()); return 0; }
}
