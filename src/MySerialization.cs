/*
 * Converts objects to bytes with BinaryFormatter and back, and compresses or expands byte arrays
 * with GZip. Data is copied in 32 KB chunks until a read returns zero.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO.Compression;

public class MySerialization
{
    public static byte[] SerializeToStream(object objectType)
    {
        MemoryStream stream = new MemoryStream();
        IFormatter formatter = new BinaryFormatter();
        formatter.Serialize(stream, objectType);
        return stream.ToArray();
    }

    public static object DeserializeFromStream(MemoryStream stream)
    {
        IFormatter formatter = new BinaryFormatter();
        // Rewinds first, so a stream that was just written or partly read still deserializes from
        // its start.
        stream.Seek(0, SeekOrigin.Begin);
        object objectType = formatter.Deserialize(stream);
        return objectType;
    }

    public static byte[] Zip(byte[] bytes)
    {
        using (var msi = new MemoryStream(bytes))
        using (var mso = new MemoryStream())
        {
            // The GZipStream is disposed before ToArray, because disposal writes the last
            // compressed block. ToArray still works after that even though the MemoryStream is
            // closed.
            using (var gs = new GZipStream(mso, CompressionMode.Compress))
            {
                CopyStream(msi, gs);
            }

            return mso.ToArray();
        }
    }

    public static byte[] Unzip(byte[] bytes)
    {
        using (var msi = new MemoryStream(bytes))
        using (var mso = new MemoryStream())
        {
            using (var gs = new GZipStream(msi, CompressionMode.Decompress))
            {
                CopyStream(gs, mso);
            }

            return mso.ToArray();
        }
    }

    public static void CopyStream(System.IO.Stream input, System.IO.Stream output)
    {
        byte[] buffer = new byte[32768];
        int read;
        // Read returns 0 only at the end of the stream, which ends the loop.
        while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
        {
            output.Write(buffer, 0, read);
        }
    }
}
