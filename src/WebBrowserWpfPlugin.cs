/*
 * A WPF plugin that reads the URL and SCHEME configuration lines and builds a BrowserView from
 * them. Both factories share one captured local, so the view-model they return is the view that
 * was just created, handed over only once.
 */
using Solrovan.Plugins;
using Solrovan.Sys;
using DJinUtils;
using D3API;
using System;
using System.Windows.Controls;

namespace WebBrowserPlugin
{
	public sealed class WebBrowserWpfPlugin : BaseWpfPlugin, IConfigMember, IConfigPart
	{
		private string _address;
		private string _scheme;

		protected override Func<UserControl> ViewFactory { get; }

		protected override Func<IPluginSite, IDisposable> ViewModelFactory { get; }

		public WebBrowserWpfPlugin () : base ("WebBrowserWpfPlugin", "Web Browser")
		{
			BrowserView view = null;
			// The address is built when the view is created. An unset or invalid SCHEME gives
			// "://host", which BrowserView rejects by showing its error.
			ViewFactory = () => view = new BrowserView(_scheme + "://" + _address);
			ViewModelFactory = _ =>
			{
				// Returns the last view once and clears it, so a second call returns null until a
				// new view is built.
				var created = view;
				view = null;
				return created;
			};
		}

		public bool
		ProcessConfig (string[] strings)
		{
			if (strings == null || strings.Length == 0)
				return false;

			// Only two-item lines carry a value, so "URL" on its own or with extra items sets
			// null.
			var value = strings.Length == 2 ? strings[1]?.Trim() : null;
			if (string.Equals(strings[0], "URL", StringComparison.OrdinalIgnoreCase))
				_address = value;
			else if (string.Equals(strings[0], "SCHEME", StringComparison.OrdinalIgnoreCase)) {
				var scheme = value?.ToLowerInvariant();
				// "HTTPS" becomes "https", and any other scheme clears the value.
				_scheme = scheme == Uri.UriSchemeHttp || scheme == Uri.UriSchemeHttps ? scheme : null;
			}
			else
				return false;

			return true;
		}

		public void
		ConfigFinished ()
		{
		}

		protected override void
		OnShutdown ()
		{
			DestroyWindow();
		}
	}
}
