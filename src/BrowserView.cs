/*
 * Hosts a WebView2 browser that starts only once the control is loaded: it checks the start
 * address, creates a profile folder under the system path, sets the native loader folder once per
 * process, and then navigates. Every navigation must target an absolute http or https address with
 * a host, external schemes are refused, and new-window requests open in this same view. Dispose
 * can run while WebView2 initialization is still awaited, so the loaded handler checks the
 * disposed flag after the await.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Solrovan.SolrovanEnvironment;
using Solrovan.Sys;
using System.IO;

namespace WebBrowserPlugin
{
	internal sealed class BrowserView : UserControl, IDisposable
	{
		/// <summary>
		/// Shared by all views, so the loader folder is set only when the first view is created.
		/// </summary>
		private static bool _loaderConfigured;
		private readonly string _url;
		private WebView2 _browser;
		private bool _disposed;
		
		public BrowserView (string url)
		{
			_url = url;
			Loaded += OnLoaded;
		}

		private async void
		OnLoaded (object sender, RoutedEventArgs args)
		{
			// Unsubscribing here keeps a later Loaded event, for example after re-parenting, from
			// starting a second initialization.
			Loaded -= OnLoaded;

			Uri startUri;
			if (!TryGetWebUri(_url, out startUri)) {
				ShowError("Укажите адрес без схемы в URL и http или https в SCHEME раскладки VID.");
				return;
			}

			string profilePath = null;
			try {
				profilePath = Path.GetFullPath(Path.Combine(ConfigurationImpl.GetSystemPath(), "..", "PluginConfigs", "WebBrowserPlugin", "WebView2"));
				Directory.CreateDirectory(profilePath);
				ConfigureLoader();
				_browser = new WebView2 {
					CreationProperties = new CoreWebView2CreationProperties { UserDataFolder = profilePath }
				};
				Content = _browser;
				await _browser.EnsureCoreWebView2Async();
				// Dispose may have run during the await, so stop before using the control.
				if (_disposed)
					return;

				var core = _browser.CoreWebView2;
				core.NavigationStarting += (source, navigation) => navigation.Cancel = !TryGetWebUri(navigation.Uri, out _);
				core.LaunchingExternalUriScheme += (_, externalUri) => externalUri.Cancel = true;
				core.NewWindowRequested += OnNewWindowRequested;
				_browser.Source = startUri;
			}
			catch (Exception ex) {
				// Failures after disposal are dropped without showing an error.
				if (_disposed)
					return;
				ShowError(ex is WebView2RuntimeNotFoundException
					? "Установите Microsoft Edge WebView2 Runtime."
					: "Не удалось запустить WebView2.\n" + profilePath + "\n" + ex.Message);
				DebugLog.DoDbgLog("WebBrowserWpfPlugin", "OnLoaded", ex.ToString(), EVT_LOG_TYPE.DEB_LOG_ERROR);
			}
		}

		private static void
		ConfigureLoader ()
		{
			if (_loaderConfigured)
				return;
			// Chosen by process bitness: a 64-bit process loads from runtimes/win-x64/native.
			var runtime = Environment.Is64BitProcess ? "win-x64" : "win-x86";
			CoreWebView2Environment.SetLoaderDllFolderPath(Path.Combine("runtimes", runtime, "native"));
			_loaderConfigured = true;
		}

		private static bool
		TryGetWebUri (string value, out Uri uri)
		{
			if (Uri.TryCreate(value, UriKind.Absolute, out uri) &&
				(uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
				return !string.IsNullOrEmpty(uri.Host);

			return false;
		}

		private void
		OnNewWindowRequested (object sender, CoreWebView2NewWindowRequestedEventArgs args)
		{
			// The request is marked handled before the check, so no popup window opens even when
			// the address is rejected.
			args.Handled = true;

			if (TryGetWebUri(args.Uri, out var uri))
				Dispatcher.BeginInvoke(new Action(() => _browser?.CoreWebView2?.Navigate(uri.AbsoluteUri)));
		}

		private void
		ShowError (string message)
		{
			Content = new TextBlock {
				Text = message,
				TextWrapping = TextWrapping.Wrap,
				Margin = new Thickness(12)
			};
		}

		public void
		Dispose ()
		{
			if (_disposed)
				return;

			// Set first, so an OnLoaded continuation that is still pending sees it and stops.
			_disposed = true;
			Loaded -= OnLoaded;

			if (_browser != null) {
				var core = _browser.CoreWebView2;
				if (core != null)
					core.NewWindowRequested -= OnNewWindowRequested;
				_browser.Dispose();
				_browser = null;
			}
		}
	}
}
