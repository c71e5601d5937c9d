/*
 * Holds an ordered list of parameters that keeps names and stored IDs unique, built on
 * NamedModelCollection, whose add and update flow calls the overrides here. Names are compared
 * through ConnectorParameterNameComparer, both for lookup and for duplicate checks. Every new
 * parameter shares the ID None, so IDs are checked for duplicates only when they are not None.
 */
using Dorlavex.ETL;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Connectors
{
	public sealed class ConnectorParameterCollection : NamedModelCollection<ConnectorParameter>
	{
		ConnectorParameterNameComparer _nameComparer = new ConnectorParameterNameComparer();

		public ConnectorParameterCollection()
		{ }

		private ConnectorParameterCollection(IEnumerable<ConnectorParameter> parameters)
		{
			_items = parameters.ToList();
		}

		/// <summary>
		/// Returns null when no name matches under the comparer.
		/// </summary>
		public ConnectorParameter this[ConnectorParameterName key] => _items.FirstOrDefault(p => _nameComparer.Equals(p.Name, key));

		protected override int IndexById(ConnectorParameter item) => IndexOfId(item.ID);

		/// <summary>
		/// An unmatched ID passes null to IndexOf, and MoveParameter treats a result of -1 as not
		/// found.
		/// </summary>
		public int IndexOfId(ConnectorParameterId id) => IndexOf(_items.FirstOrDefault(p => p.ID == id));

		protected override int IndexByName(ConnectorParameter item) => IndexOf(this[item.Name]);

		protected override bool ItemIsNew(ConnectorParameter item) => item.ID == ConnectorParameterId.None;

		/// <summary>
		/// The name must be free. The ID is checked only when it is not None, because every new
		/// parameter has ID None.
		/// </summary>
		protected override bool ItemCanBeAddedToCollection(ConnectorParameter item)
			=> !ContainsKey(item.Name) && !(item.ID != ConnectorParameterId.None && ContainsId(item.ID));

		protected override string GetAddExceptionMessage(ConnectorParameter item)
			=> $"Cannot add a parameter with a duplicate ID or name ({item.ID}: '{item.Name}').";

		protected override string GetUpdateExceptionMessage(ConnectorParameter item)
			=> $"Cannot update a parameter in a way that would result in a duplicate ID or name ({item.ID}: '{item.Name}').";

		/// <summary>
		/// The stored instance keeps its ID; only the editable fields are copied onto it.
		/// </summary>
		protected override void UpdateValues(int index, ConnectorParameter item)
		{
			_items[index].Name = item.Name;
			_items[index].Value = item.Value;
			_items[index].Type = item.Type;
		}

		/// <summary>
		/// Every parameter in the copy has ID None, because ConnectorParameter.Clone drops the ID.
		/// </summary>
		public ConnectorParameterCollection Clone() => new ConnectorParameterCollection(_items.Select(p => p.Clone()));

		public bool ContainsId(ConnectorParameterId id) => _items.Any(p => p.ID == id);

		public bool ContainsKey(ConnectorParameterName key) => _items.Any(p => _nameComparer.Equals(p.Name, key));

		public void MoveParameter(ConnectorParameterId id, int displacement)
		{
			int currentIndex = IndexOfId(id);
			if (currentIndex == -1)
			{
				return;
			}

			int requestedIndex = currentIndex + displacement;
			// The target is clamped to the list bounds. For example, with 5 items at index 1, a
			// displacement of 10 requests 11 and is clamped to 4, while -3 is clamped to 0.
			int computedIndex = System.Math.Min(System.Math.Max(requestedIndex, 0), this.Count - 1);
			if (currentIndex == computedIndex)
			{
				return;
			}

			ConnectorParameter parameter = _items[currentIndex];
			this.RemoveAt(currentIndex);

			// RemoveAt has lowered Count by one, so a target equal to Count means the last
			// position and uses Add. With 5 items, moving index 1 to 4 leaves Count at 4, so the
			// item is appended.
			if (computedIndex == this.Count)
			{
				this.Add(parameter);
			}
			else
			{
				this.Insert(computedIndex, parameter);
			}
		}

		/// <summary>
		/// Removes the first item whose name matches under the comparer. Returns false when nothing
		/// matches.
		/// </summary>
		public bool Remove(ConnectorParameterName key)
		{
			int index = IndexOf(this[key]);
			if (index != -1)
			{
				this.RemoveAt(index);
				return true;
			}

			return false;
		}
	}
}
