/*
 * Keeps NewActCache entries keyed by Guid in a cache over ActToSendCache.json in the plugin data
 * storage directory, with add, lookup, single delete and full delete. Construction, adding and
 * lookup log their failures. The two delete methods let exceptions reach the caller.
 */
using LormeDor.Common.Cache;
using LormeDor.Front.Plugin.Kitchen.Models;
using Resto.Front.Api;
using System;
using System.IO;

namespace LormeDor.Front.Plugin.Kitchen
{
    public class ActToSendCache
    {
        private const string fileName = "ActToSendCache.json";
        public SerializableCache<NewActCache> Instanse { get; set; }
        private readonly string _cacheFilePath = Path.Combine(
            PluginContext.Integration.GetDataStorageDirectoryPath(),
            ActToSendCache.fileName);

        public ActToSendCache()
        {
            try
            {                
                // If construction fails, Instanse stays null and every later call fails on it.
                // CheckAndAdd and CheckAct log that failure rather than throw.
                Instanse = new SerializableCache<NewActCache>(_cacheFilePath);                
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error($"{ex}");
            }
        }

        public void CheckAndAdd(NewActCache newActCache, Guid guid)
        {
            try
            {                
                Instanse.AddOrUpdate(guid, newActCache);
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error($"{ex}");
            }
        }

        public void DeleteAct(Guid cacheGuide)
        {
            
            Instanse.Delete(cacheGuide);
        }

        public void DeleteAllAct()
        {

            Instanse.Clear();
        }

        /// <summary>
        /// Returns the cached act for num. It returns null both when the Guid is absent and when
        /// the lookup throws, and each null path logs an error.
        /// </summary>
        public NewActCache CheckAct(Guid num)
        {
            try
            {
                if (Instanse.TryGetById(num, out NewActCache outValue))
                {
                    return outValue;
                }
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error("CheckAct   ", ex);
            }
            PluginContext.Log.Error("Cannot finde act in cache");
            return null;

        }
    }
}
