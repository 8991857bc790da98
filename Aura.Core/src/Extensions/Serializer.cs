namespace Aura.Core.Extensions
{
    using System;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// XML files of settings lists (installers, widget settings).
    /// </summary>
    public static class Serializer
    {
        public static void SerializeObjectToFile(this object obj, string path)
        {
            using (var stream = File.Create(path))
            {
                new XmlSerializer(obj.GetType()).Serialize(stream, obj);
            }
        }

        /// <summary>
        /// Null when the file is missing or holds no object of the type.
        /// </summary>
        public static object DeserializeObjectFromFile(Type type, string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            try
            {
                using (var stream = File.OpenRead(path))
                {
                    return new XmlSerializer(type).Deserialize(stream);
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}
