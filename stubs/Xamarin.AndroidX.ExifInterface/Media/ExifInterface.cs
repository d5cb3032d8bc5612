// Stand-in for Xamarin.AndroidX.ExifInterface's AndroidX.ExifInterface.Media.ExifInterface: reads a JPEG's EXIF (APP1, TIFF IFD0) and answers GetAttributeInt for the orientation tag.
using System.Buffers.Binary;

namespace AndroidX.ExifInterface.Media;

/// <summary>
/// EXIF attributes of a JPEG image. The stream is read up to the first image scan; the integer
/// tags of the first image directory (IFD0) are kept. Data that is not a JPEG, or has no or a
/// damaged EXIF block, has no attributes.
/// </summary>
public class ExifInterface : Java.Lang.Object
{
    /// <summary>Name of the orientation tag (EXIF 0x0112).</summary>
    public const string TagOrientation = "Orientation";

    /// <summary>Orientation: stored upright.</summary>
    public const int OrientationNormal = 1;

    /// <summary>Orientation: display after turning 180 degrees.</summary>
    public const int OrientationRotate180 = 3;

    /// <summary>Orientation: display after turning 90 degrees clockwise.</summary>
    public const int OrientationRotate90 = 6;

    /// <summary>Orientation: display after turning 270 degrees clockwise.</summary>
    public const int OrientationRotate270 = 8;

    // Tag names this reader knows, with their EXIF tag numbers in IFD0.
    private static readonly Dictionary<string, ushort> s_tagNumbers = new(StringComparer.Ordinal)
    {
        [TagOrientation] = 0x0112,
    };

    private readonly Dictionary<ushort, int> _ifd0 = new();

    /// <summary>Reads the EXIF attributes from <paramref name="inputStream"/>'s current position.</summary>
    public ExifInterface(Stream inputStream)
    {
        ArgumentNullException.ThrowIfNull(inputStream);
        var tiff = ReadJpegExif(inputStream);
        if (tiff is not null)
        {
            ReadIfd0(tiff, _ifd0);
        }
    }

    /// <summary>The integer value of <paramref name="tag"/>, or <paramref name="defaultValue"/> when the image has none.</summary>
    public int GetAttributeInt(string tag, int defaultValue)
    {
        ArgumentNullException.ThrowIfNull(tag);
        return s_tagNumbers.TryGetValue(tag, out var number) && _ifd0.TryGetValue(number, out var value)
            ? value
            : defaultValue;
    }

    // The TIFF block of the first APP1 "Exif\0\0" segment before the image scan, or null.
    private static byte[]? ReadJpegExif(Stream stream)
    {
        Span<byte> two = stackalloc byte[2];
        if (!ReadExactly(stream, two) || two[0] != 0xFF || two[1] != 0xD8)
        {
            return null; // not a JPEG (no SOI)
        }

        while (true)
        {
            int b = stream.ReadByte();
            if (b != 0xFF)
            {
                return null; // not at a marker: damaged
            }
            int marker;
            do
            {
                marker = stream.ReadByte(); // 0xFF fill bytes may precede a marker
            }
            while (marker == 0xFF);
            if (marker < 0 || marker == 0xD9 || marker == 0xDA)
            {
                return null; // end of data, end of image or start of scan: no EXIF
            }
            if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
            {
                continue; // markers without a length
            }

            if (!ReadExactly(stream, two))
            {
                return null;
            }
            int length = BinaryPrimitives.ReadUInt16BigEndian(two) - 2;
            if (length < 0)
            {
                return null;
            }
            var payload = new byte[length];
            if (!ReadExactly(stream, payload))
            {
                return null;
            }
            if (marker == 0xE1 && length > 6 && payload.AsSpan(0, 6).SequenceEqual("Exif\0\0"u8))
            {
                return payload[6..];
            }
        }
    }

    // Integer values (BYTE, SHORT, LONG, SBYTE, SSHORT, SLONG; first of each) of the IFD0 entries.
    private static void ReadIfd0(byte[] tiff, Dictionary<ushort, int> values)
    {
        if (tiff.Length < 8)
        {
            return;
        }
        bool little;
        if (tiff[0] == (byte)'I' && tiff[1] == (byte)'I')
        {
            little = true;
        }
        else if (tiff[0] == (byte)'M' && tiff[1] == (byte)'M')
        {
            little = false;
        }
        else
        {
            return;
        }

        ushort U16(int at) => little
            ? BinaryPrimitives.ReadUInt16LittleEndian(tiff.AsSpan(at, 2))
            : BinaryPrimitives.ReadUInt16BigEndian(tiff.AsSpan(at, 2));
        uint U32(int at) => little
            ? BinaryPrimitives.ReadUInt32LittleEndian(tiff.AsSpan(at, 4))
            : BinaryPrimitives.ReadUInt32BigEndian(tiff.AsSpan(at, 4));

        if (U16(2) != 42)
        {
            return;
        }
        uint ifd = U32(4);
        if (ifd > (uint)(tiff.Length - 2))
        {
            return;
        }
        int count = U16((int)ifd);
        for (int i = 0; i < count; i++)
        {
            int entry = (int)ifd + 2 + i * 12;
            if (entry + 12 > tiff.Length)
            {
                return;
            }
            ushort tag = U16(entry);
            ushort type = U16(entry + 2);
            uint n = U32(entry + 4);
            if (n == 0)
            {
                continue;
            }
            int valueAt = entry + 8; // the first value is held inline for these types
            int? value = type switch
            {
                1 => tiff[valueAt],
                6 => (sbyte)tiff[valueAt],
                3 => U16(valueAt),
                8 => (short)U16(valueAt),
                4 => (int)U32(valueAt),
                9 => (int)U32(valueAt),
                _ => null,
            };
            if (value is int v)
            {
                values.TryAdd(tag, v);
            }
        }
    }

    private static bool ReadExactly(Stream stream, Span<byte> buffer)
    {
        try
        {
            stream.ReadExactly(buffer);
            return true;
        }
        catch (EndOfStreamException)
        {
            return false;
        }
    }
}
