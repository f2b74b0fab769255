using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace LormeDor.Common.Cache
{
    /// <summary>
    /// Items keyed by Guid, kept as JSON in one file: the file is read when the cache is created
    /// and rewritten on every change, so the items outlive a restart.
    /// </summary>
    public class SerializableCache<T>
    {
        private readonly string _filePath;
        private readonly Dictionary<Guid, T> _items = new Dictionary<Guid, T>();

        public SerializableCache(string filePath)
        {
            _filePath = filePath;
            if (File.Exists(filePath))
            {
                _items = JsonConvert.DeserializeObject<Dictionary<Guid, T>>(File.ReadAllText(filePath));
            }
        }

        public IEnumerable<T> Items => _items.Values;

        public void AddOrUpdate(Guid id, T item)
        {
            _items[id] = item;
            Save();
        }

        public bool TryGetById(Guid id, out T item)
        {
            return _items.TryGetValue(id, out item);
        }

        public void Delete(Guid id)
        {
            _items.Remove(id);
            Save();
        }

        public void Clear()
        {
            _items.Clear();
            Save();
        }

        private void Save()
        {
            File.WriteAllText(_filePath, JsonConvert.SerializeObject(_items));
        }
    }
}
