/*
 * Stores and restores objects as XML files in the app's local folder, keyed by file name, blocking
 * on the asynchronous storage calls. Both directions swallow errors: Save does nothing and Load
 * returns the caller's default.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;
using System.Xml.Serialization;

namespace GarlaZa.Common.Helpers
{
    public static class StateUtils
    {
        /// <summary>
        /// This is captured once, when the class is first used, and reused for every folder lookup.
        /// </summary>
        private static ApplicationData appData = ApplicationData.Current;

        public static void Save<T>(string key, T obj)
        {
            try
            {
                // A null object writes nothing and leaves any existing file in place, so a later
                // Load still returns the old contents.
                if (obj != null)
                {
                    // ReplaceExisting truncates any earlier file under the same key, so each save
                    // holds only the latest object.
                    var file = GetFolder(StorageType.Local).CreateFileAsync(key, CreationCollisionOption.ReplaceExisting).AsTask().Result;
                    var serializer = new XmlSerializer(typeof(T));
                    // The streams are disposed at the end of the using blocks, which flushes the
                    // serialized XML before the file is released.
                    using (var writeStream = file.OpenAsync(FileAccessMode.ReadWrite).AsTask().Result)
                    using (var stream = Task.Run(() => writeStream.AsStreamForWrite()).Result)
                    {
                        serializer.Serialize(stream, obj);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// A missing file, unreadable XML or a type mismatch all end in the catch, and def is
        /// returned instead; when def is omitted, that is null for reference types.
        /// </summary>
        public static T Load<T>(string key, T def = default(T))
        {
            try
            {
                var file = GetFolder(StorageType.Local).GetFileAsync(key).AsTask().Result;
                var serializer = new XmlSerializer(typeof(T));
                using (var readStream = file.OpenAsync(FileAccessMode.Read).AsTask().Result)
                using (var stream = Task.Run(() => readStream.AsStreamForRead()).Result)
                {
                    return (T)serializer.Deserialize(stream);
                }
            }
            catch (Exception)
            {
            }

            return def;
        }

        /// <summary>
        /// Only Local is requested by the methods above; an enum value outside the three listed
        /// cases throws.
        /// </summary>
        private static StorageFolder GetFolder(StorageType storageType)
        {
            switch (storageType)
            {
                case StorageType.Roaming:
                    return appData.RoamingFolder;
                case StorageType.Local:
                    return appData.LocalFolder;
                case StorageType.Temporary:
                    return appData.TemporaryFolder;
                default:
                    throw new Exception(String.Format("Unknown StorageType: {0}", storageType));
            }
        }
    }
}
