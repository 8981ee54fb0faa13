// Stand-in for the host program that loads the plug-in: only the members that src/ uses, plain.
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Solrovan.Plugins
{
	public interface IPluginSite
	{
	}

	public abstract class BaseWpfPlugin
	{
		private readonly string _title;
		private Window _window;
		private IDisposable _viewModel;

		protected BaseWpfPlugin (string name, string title)
		{
			_title = title;
		}

		protected abstract Func<UserControl> ViewFactory { get; }

		protected abstract Func<IPluginSite, IDisposable> ViewModelFactory { get; }

		public Window
		CreateWindow (IPluginSite site)
		{
			// The view first: the plug-in's ViewModelFactory hands over the view it made.
			var view = ViewFactory();
			_viewModel = ViewModelFactory(site);
			_window = new Window { Title = _title, Content = view };
			// Close throws on a closed window, so a closed one is forgotten.
			_window.Closed += (sender, args) => _window = null;
			return _window;
		}

		public void
		Shutdown ()
		{
			OnShutdown();
		}

		protected abstract void
		OnShutdown ();

		protected void
		DestroyWindow ()
		{
			_window?.Close();
			_viewModel?.Dispose();
			_viewModel = null;
		}
	}
}

namespace Solrovan.Sys
{
	public enum EVT_LOG_TYPE
	{
		DEB_LOG_ERROR
	}

	public static class DebugLog
	{
		public static void
		DoDbgLog (string source, string method, string message, EVT_LOG_TYPE type)
		{
			Trace.WriteLine(type + " " + source + "." + method + ": " + message);
		}
	}
}

namespace Solrovan.SolrovanEnvironment
{
	public static class ConfigurationImpl
	{
		public static string
		GetSystemPath ()
		{
			return AppDomain.CurrentDomain.BaseDirectory;
		}
	}
}

namespace DJinUtils
{
	public interface IConfigMember
	{
		bool
		ProcessConfig (string[] strings);
	}
}

namespace D3API
{
	public interface IConfigPart
	{
		void
		ConfigFinished ();
	}
}
