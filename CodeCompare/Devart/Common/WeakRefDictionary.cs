using System.Runtime.CompilerServices;

namespace Devart.Common
{
	/// <summary>
	/// Maps keys to values without keeping the keys alive: an entry goes when its key is collected.
	/// </summary>
	public class WeakRefDictionary<TKey, TValue> where TKey : class where TValue : class
	{
		private readonly ConditionalWeakTable<TKey, TValue> table = new ConditionalWeakTable<TKey, TValue>();

		public void Add(TKey key, TValue value)
		{
			this.table.Add(key, value);
		}

		public bool Remove(TKey key)
		{
			return this.table.Remove(key);
		}

		/// <summary>The value of the key, or null when it has none.</summary>
		public TValue GetValue(TKey key)
		{
			TValue value;
			return this.table.TryGetValue(key, out value) ? value : null;
		}
	}
}
