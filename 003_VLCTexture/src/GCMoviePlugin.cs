/*
 * Unity component that builds the video plugin's services from inspector fields, publishes each
 * through its static locator and then switches native rendering on; on destroy it reverses this.
 * Awake constructs the logging, device and two settings services first, then the media player
 * factory and movie plugin services that take them as constructor arguments, so construction order
 * follows those dependencies. Initialize enables rendering only after every locator is filled, and
 * Shutdown fires PluginShutdown, stops native rendering and empties the locators.
 */
using System;
using System.Linq;
using UnityEngine;
using VLCTexture.Implementations.Loggers;
using VLCTexture.Plugin;

namespace VLCTexture
{
	public class GCMoviePlugin : MonoBehaviour
	{
		/// <summary>
		/// Static hook that Shutdown invokes before rendering stops and before any locator is shut
		/// down, so handlers run while the services are still registered.
		/// </summary>
		public static Action PluginShutdown;

		private bool _initialized;

		public Int32 NetworkCachingValue = -1;
		public Int32 FileCachingValue = -1;
		private bool NoAudio;
		public VideoTransform Transform;
		public String TextureRenderer = "standard";
		public Color TextureClearColor = Color.black;
		/// <summary>
		/// Must be non-null when Awake runs, because Enumerable.ToList throws on a null source.
		/// </summary>
		public string[] Arguments;
		public bool EnableVLCLogging = false;

		private void Awake()
		{
			// Logging service
			var loggingService = new LoggingService(new UnityConsoleLogger());

			// Device service
			var deviceService = new DeviceService();

			// VLC Settings service
			var vlcSettingsService = new VLCSettingsService(deviceService)
			{
				Settings = new VLCSettings()
				{
					NoAudio = NoAudio,
					NetworkCaching = NetworkCachingValue,
					FileCaching = FileCachingValue,
					Options = Enumerable.ToList(Arguments),
					Transform = Transform,
				}
			};

			// Plugin Settings service
			var pluginSettingsService = new PluginSettingsService()
			{
				Settings = new PluginSettings()
				{
					EnableLogging = true,
					EnableVLCLogging = EnableVLCLogging,
					TextureRenderer = TextureRenderer,
					TextureClearColor = TextureClearColor
				}
			};

			// Media player factory
			var mediaPlayerFactoryService =
				new MediaPlayerFactoryService(deviceService, vlcSettingsService,
					pluginSettingsService, loggingService);

			// GC Movie Plugin service
			var moviePluginService = new MoviePluginService(deviceService, mediaPlayerFactoryService);

			MediaPlayerFactoryServiceLocator.Provide(mediaPlayerFactoryService);
			DeviceServiceLocator.Provide(deviceService);
			VLCSettingsServiceLocator.Provide(vlcSettingsService);
			PluginSettingsServiceLocator.Provide(pluginSettingsService);
			LoggingServiceLocator.Provide(loggingService);
			MoviePluginServiceLocator.Provide(moviePluginService);

			Initialize();
		}

		private void OnDestroy()
		{
			Shutdown();
		}

		private void Initialize()
		{
			// A second call only logs and returns, so rendering is not enabled twice.
			if (_initialized)
			{
				Debug.LogError("Initialize GCMoviePlugin failed because it was already initialized");
				return;
			}
			_initialized = true;

			RenderPluginApi.EnableRendering(true);
		}

		private void Shutdown()
		{
			// Only logs; the teardown below still runs even if Initialize never did.
			if (!_initialized)
			{
				Debug.LogError("Shutdown GCMoviePlugin failed because it was not previously not initialized");
			}

			if (PluginShutdown != null)
			{
				PluginShutdown();
			}

			RenderPluginApi.EnableRendering(false);
			RenderPluginApi.Shutdown();

			MediaPlayerFactoryServiceLocator.Shutdown();
			DeviceServiceLocator.Shutdown();
			VLCSettingsServiceLocator.Shutdown();
			PluginSettingsServiceLocator.Shutdown();
			LoggingServiceLocator.Shutdown();
			MoviePluginServiceLocator.Shutdown();

			_initialized = false;
		}
	}
}
