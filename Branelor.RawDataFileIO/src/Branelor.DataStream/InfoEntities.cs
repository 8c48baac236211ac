using System.Collections.Generic;

namespace Branelor.DataStream
{
    /// <summary>
    /// the entities of a stream by ID, in the order they were added
    /// </summary>
    public class InfoEntities<T> where T : InfoEntity
    {
        private readonly Dictionary<int, T> items = new Dictionary<int, T>();

        public void Add(T item)
        {
            items.Add(item.ID, item);
        }

        public Dictionary<int, T> GetItems()
        {
            return new Dictionary<int, T>(items);
        }

        public List<int> GetIDs()
        {
            return new List<int>(items.Keys);
        }

        public T GetItem(int id)
        {
            return items[id];
        }
    }
}
