/*
 * Wraps a Guid-keyed cache of ActCodeCache entries. The cache is built over ActCache.json in the
 * plugin's data storage directory. Construction and adding log their errors instead of throwing,
 * while DeleteAct lets an exception from Clear reach the caller.
 */
using LormeDor.Common.Cache;
using LormeDor.Front.Plugin.Kitchen.Models;
using Resto.Front.Api;
using System;
using System.IO;

namespace LormeDor.Front.Plugin.Kitchen
{
    public class ActToCheckCache
    {
        private const string fileName = "ActCache.json";
        public SerializableCache<ActCodeCache> Instanse { get; set; }
        /// <summary>
        /// Field initializers run before the constructor body, so the path is ready when the
        /// constructor uses it. An exception while building the path escapes the constructor's try.
        /// </summary>
        private readonly string _cacheFilePath = Path.Combine(
            PluginContext.Integration.GetDataStorageDirectoryPath(),
            ActToCheckCache.fileName);

        public ActToCheckCache()
        {
            try
            {                
                Instanse = new SerializableCache<ActCodeCache>(_cacheFilePath);                
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error($"{ex}");
            }
        }

        public void CheckAndAdd(ActCodeCache number, Guid guid)
        {
            try
            {
                
                Instanse.AddOrUpdate(guid, number);
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error($"{ex}");
            }
        }

        public void DeleteAct()
        {            
                Instanse.Clear();            
        }
    }
}
