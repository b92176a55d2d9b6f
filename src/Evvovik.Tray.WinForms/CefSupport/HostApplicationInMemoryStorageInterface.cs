using System.Collections.Concurrent;

namespace Evvovik.Tray.WinForms.CefSupport
{
	/// <summary>
	///   The storage that a browser window's localStorage and sessionStorage are mapped to, kept in memory by the host.
	/// </summary>
	public class HostApplicationInMemoryStorageInterface
	{
		private readonly ConcurrentDictionary<string, string> _items = new ConcurrentDictionary<string, string>();

		public static HostApplicationInMemoryStorageInterface LocalStorage { get; } = new HostApplicationInMemoryStorageInterface();

		public static HostApplicationInMemoryStorageInterface SessionStorage { get; } = new HostApplicationInMemoryStorageInterface();

		public void SetItem(string key, string value)
		{
			_items[key] = value;
		}

		/// <summary>
		/// The value stored under the key, or null, as the web storage answers.
		/// </summary>
		public string GetItem(string key)
		{
			return _items.TryGetValue(key, out var value) ? value : null;
		}

		public void RemoveItem(string key)
		{
			_items.TryRemove(key, out _);
		}

		public void Clear()
		{
			_items.Clear();
		}
	}
}
