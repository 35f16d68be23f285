// Stand-in for Otimiza.Serialization.ObjectCloner of the maker's Otimiza library: a deep copy of a serializable object.
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Otimiza.Serialization
{
    public static class ObjectCloner
    {
        /// <summary>A deep copy of the object, through binary serialization.</summary>
        public static T Clone<T>(T obj)
        {
            using (var buffer = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(buffer, obj);
                buffer.Position = 0;
                return (T)formatter.Deserialize(buffer);
            }
        }
    }
}
