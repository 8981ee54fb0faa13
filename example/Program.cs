// Example host for the plug-in: does the host program's part, as far as the plug-in needs it.
using System;
using System.Windows;
using WebBrowserPlugin;

namespace ExampleHost
{
	internal static class Program
	{
		[STAThread]
		private static void
		Main (string[] args)
		{
			var plugin = new WebBrowserWpfPlugin();
			// Each argument is one layout line, KEY=VALUE split at the first '='.
			foreach (var arg in args)
				plugin.ProcessConfig(arg.Split(new[] { '=' }, 2));
			plugin.ConfigFinished();

			new Application().Run(plugin.CreateWindow(null));
			plugin.Shutdown();
		}
	}
}
