/*
 * Converts Property and SpawnedGameNetwork values to and from the byte streams of UNET's
 * NetworkWriter and NetworkReader, both singly and as arrays. An array is framed as a ushort
 * element count followed by each element in order. A null array is written with a count of zero,
 * so it reads back as an empty array rather than null. Each read method consumes fields in exactly
 * the order its matching write method emits them, so any change to one side must be mirrored on
 * the other. All members are static and share no state.
 */
namespace Unity
{
    using MasterServerKit;
    using System.Runtime.InteropServices;
    using UnityEngine;
    using UnityEngine.Networking;

    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    public class GeneratedNetworkCode
    {
        /// <summary>
        /// Emits the two strings name then value; _ReadProperty_None reads them back in that same
        /// order.
        /// </summary>
        public static void _WriteProperty_None(NetworkWriter writer, Property value)
        {
            writer.Write(value.name);
            writer.Write(value.value);
        }

        /// <summary>
        /// Writes the count first so the reader knows how many elements follow, e.g. a two-element
        /// array becomes count 2, then name and value for element 0, then name and value for
        /// element 1.
        /// </summary>
        public static void _WriteArrayProperty_None(NetworkWriter writer, Property[] value)
        {
            // Null and empty arrays produce the same bytes, a single zero count.
            if (value == null)
            {
                writer.Write((ushort) 0);
            }
            else
            {
                ushort num = (ushort) value.Length;
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    _WriteProperty_None(writer, value[i]);
                }
            }
        }

        public static Property _ReadProperty_None(NetworkReader reader)
        {
            // Object initializers evaluate in source order, so name is read before value, matching
            // the write order.
            return new Property { name = reader.ReadString(), value = reader.ReadString() };
        }

        public static Property[] _ReadArrayProperty_None(NetworkReader reader)
        {
            // The count is read as the ushort written by the array writers, giving a range of 0 to
            // 65535.
            int length = reader.ReadUInt16();
            if (length == 0)
            {
                // An empty result is returned instead of null, so callers can index and iterate
                // without a null check.
                return new Property[0];
            }
            Property[] objArray = new Property[length];
            for (int i = 0; i < length; i++)
            {
                objArray[i] = _ReadProperty_None(reader);
            }
            return objArray;
        }

        /// <summary>
        /// Produces the same bytes as _WriteArrayProperty_None, so its output is read by
        /// _ReadArrayProperty_None.
        /// </summary>
        public static void WritePropertyArray1(NetworkWriter writer, Property[] value)
        {
            if (value == null)
            {
                writer.Write((ushort) 0);
            }
            else
            {
                ushort num = (ushort) value.Length;
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    _WriteProperty_None(writer, value[i]);
                }
            }
        }

        /// <summary>
        /// Same framing as WritePropertyArray1, readable by _ReadArrayProperty_None.
        /// </summary>
        public static void WritePropertyArray2(NetworkWriter writer, Property[] value)
        {
            if (value == null)
            {
                writer.Write((ushort) 0);
            }
            else
            {
                ushort num = (ushort) value.Length;
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    _WriteProperty_None(writer, value[i]);
                }
            }
        }

        /// <summary>
        /// Same framing as the other Property array writers; used for the properties of a
        /// SpawnedGameNetwork.
        /// </summary>
        public static void WritePropertyArray3(NetworkWriter writer, Property[] value)
        {
            if (value == null)
            {
                writer.Write((ushort) 0);
            }
            else
            {
                ushort num = (ushort) value.Length;
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    _WriteProperty_None(writer, value[i]);
                }
            }
        }

        public static void _WriteSpawnedGameNetwork_None(NetworkWriter writer, SpawnedGameNetwork value)
        {
            // Int fields are cast to uint and written in packed, variable-length form, so small
            // values take fewer bytes. A negative value still round-trips: -1 becomes 4294967295
            // and is cast back to -1 on read.
            writer.WritePackedUInt32((uint) value.id);
            writer.Write(value.ip);
            writer.WritePackedUInt32((uint) value.port);
            writer.Write(value.name);
            writer.WritePackedUInt32((uint) value.numPlayers);
            writer.WritePackedUInt32((uint) value.maxPlayers);
            writer.Write(value.isPrivate);
            // The properties array goes last, after isPrivate, which is where
            // _ReadSpawnedGameNetwork_None reads it.
            WritePropertyArray3(writer, value.properties);
        }

        public static void _WriteArraySpawnedGameNetwork_None(NetworkWriter writer, SpawnedGameNetwork[] value)
        {
            if (value == null)
            {
                writer.Write((ushort) 0);
            }
            else
            {
                // The same ushort count framing as the Property arrays, with each entry written in
                // full by _WriteSpawnedGameNetwork_None.
                ushort num = (ushort) value.Length;
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    _WriteSpawnedGameNetwork_None(writer, value[i]);
                }
            }
        }

        public static SpawnedGameNetwork _ReadSpawnedGameNetwork_None(NetworkReader reader)
        {
            // The fields are read in order: id, ip, port, name, numPlayers, maxPlayers, isPrivate,
            // properties. This is the write order of _WriteSpawnedGameNetwork_None.
            return new SpawnedGameNetwork { id = (int) reader.ReadPackedUInt32(), ip = reader.ReadString(), port = (int) reader.ReadPackedUInt32(), name = reader.ReadString(), numPlayers = (int) reader.ReadPackedUInt32(), maxPlayers = (int) reader.ReadPackedUInt32(), isPrivate = reader.ReadBoolean(), properties = _ReadArrayProperty_None(reader) };
        }

        public static SpawnedGameNetwork[] _ReadArraySpawnedGameNetwork_None(NetworkReader reader)
        {
            int length = reader.ReadUInt16();
            if (length == 0)
            {
                // A zero count, whether from a null or an empty array, yields an empty array.
                return new SpawnedGameNetwork[0];
            }
            SpawnedGameNetwork[] objArray = new SpawnedGameNetwork[length];
            for (int i = 0; i < length; i++)
            {
                objArray[i] = _ReadSpawnedGameNetwork_None(reader);
            }
            return objArray;
        }

        /// <summary>
        /// Same ushort count and per-element format as the other Property array writers.
        /// </summary>
        public static void WritePropertyArray4(NetworkWriter writer, Property[] value)
        {
            if (value == null)
            {
                writer.Write((ushort) 0);
            }
            else
            {
                ushort num = (ushort) value.Length;
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    _WriteProperty_None(writer, value[i]);
                }
            }
        }

        /// <summary>
        /// Identical byte layout to WritePropertyArray4.
        /// </summary>
        public static void WritePropertyArray5(NetworkWriter writer, Property[] value)
        {
            if (value == null)
            {
                writer.Write((ushort) 0);
            }
            else
            {
                ushort num = (ushort) value.Length;
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    _WriteProperty_None(writer, value[i]);
                }
            }
        }

        /// <summary>
        /// Identical byte layout to the other Property array writers, so _ReadArrayProperty_None
        /// decodes it.
        /// </summary>
        public static void WritePropertyArray6(NetworkWriter writer, Property[] value)
        {
            if (value == null)
            {
                writer.Write((ushort) 0);
            }
            else
            {
                ushort num = (ushort) value.Length;
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    _WriteProperty_None(writer, value[i]);
                }
            }
        }
    }
}
