/*
 * Wraps a ComboBox's item collection and forwards each list operation to the ObjectCollection held
 * in ItemsBase. Calls that change the items (Add, Insert, Remove, Clear, RemoveAt) update that
 * collection first, then invoke UpdateItems with this collection as sender and null arguments.
 * Lookups, Count and enumeration only read through. The new members hide their CollectionBase
 * counterparts.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace ComboxExtended
{
    public class ComboCollection<TComboBoxItem> : CollectionBase, IList
    {
        /// <summary>
        /// This delegate is invoked directly after each change with no null check, so it must be
        /// assigned before any adding or removing call.
        /// </summary>
        public EventHandler UpdateItems;

        /// <summary>
        /// Every member, the inherited Count, GetEnumerator, Clear and RemoveAt included, works on
        /// this list, not CollectionBase's own list, so set it first.
        /// </summary>
        private ComboBox.ObjectCollection _itemsBase;

        public ComboBox.ObjectCollection ItemsBase
        {
            get { return _itemsBase; }
            set { _itemsBase = value; }
        }

        public ComboCollection()
        {
        }

        public ComboBoxItem this[int index]
        {
            get
            {
                // An item that is not a ComboBoxItem makes this cast throw InvalidCastException.
                return (ComboBoxItem)ItemsBase[index];
            }
            set
            {
                // Replacing an item through the indexer does not invoke UpdateItems.
                ItemsBase[index] = value;
            }
        }

        public int Add(ComboBoxItem value)
        {
            int _index = ItemsBase.Add(value);
            UpdateItems(this, null);
            return _index;
        }

        public int IndexOf(ComboBoxItem value)
        {
            return ItemsBase.IndexOf(value);
        }

        public void Insert(int index, ComboBoxItem value)
        {
            ItemsBase.Insert(index, value);
            UpdateItems(this, null);
        }
        public void Remove(ComboBoxItem value)
        {
            ItemsBase.Remove(value);
            UpdateItems(this, null);
        }

        public bool Contains(ComboBoxItem value)
        {
            return ItemsBase.Contains(value);
        }

        public new int Count
        {
            get { return ItemsBase.Count; }
        }

        public new IEnumerator GetEnumerator()
        {
            return ItemsBase.GetEnumerator();
        }

        public new void Clear()
        {
            ItemsBase.Clear();
            UpdateItems(this, null);
        }

        public new void RemoveAt(int index)
        {
            ItemsBase.RemoveAt(index);
            UpdateItems(this, null);
        }
    }
}
