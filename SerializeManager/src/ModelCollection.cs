using System.Collections.Generic;
using System.Xml.Serialization;

namespace SerializeManager
{
    /// <summary>
    /// The list behind every collection of the model. Each collection exposes it as Items,
    /// under the element name its XML uses.
    /// </summary>
    public class ModelCollection<T>
    {
        protected List<T> items = new List<T>();

        public void Add(T item)
        {
            items.Add(item);
        }

        public bool Remove(T item)
        {
            return items.Remove(item);
        }

        [XmlIgnore]
        public int Count
        {
            get { return items.Count; }
        }

        public T this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }
    }
}
