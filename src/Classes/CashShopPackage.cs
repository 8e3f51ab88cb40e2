/*
 * Converts a cash shop binary file into two XML trees and back. The file holds two sections one
 * after the other: the shop tables, then the web data. Each section is a nested list described by
 * a level spec, and the reader and writer walk the same specs. ImportFromXml and ExportToXml only
 * load and save the trees.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace BinXmlConverter.Classes;

public record CashShopPackage(XElement Tables, XElement WebData)
{
    // Per level: element name, then type letter and name per field: i int32, b bool, d 64-byte date, u text16, a text8
    private static readonly string[] TableLevels =
    {
        "Table iType", "MainCategory iType uName", "SubCategory iType uName", "ProductGroup iId",
        "Product uName uComment bActive iId dStart dEnd iCashType iPrice iSalePrice iSalePercent iIconId iMaskType iDisplayType iDisplayCount",
        "PackageItem iId iCount",
    };
    private static readonly string[] WebDataLevels = { "Table iType", "WebData aImage aLink" };

    public static CashShopPackage ReadFromBinary(string path)
    {
        using var reader = new BinaryReader(File.OpenRead(path));
        // The web data section starts where the tables section ends, so the tables must be read
        // first; C# evaluates the arguments left to right.
        return new(Read(reader, new XElement("CashShopTables"), TableLevels), Read(reader, new XElement("CashShopWebData"), WebDataLevels));
    }

    public static void ExportToXml(string tablesPath, string webDataPath, CashShopPackage data)
    {
        data.Tables.Save(tablesPath);
        data.WebData.Save(webDataPath);
    }

    public static CashShopPackage ImportFromXml(string tablesPath, string webDataPath) => new(XElement.Load(tablesPath), XElement.Load(webDataPath));

    public static void WriteToBinary(string path, CashShopPackage data)
    {
        using var writer = new BinaryWriter(File.Create(path));
        Write(writer, data.Tables, TableLevels);
        Write(writer, data.WebData, WebDataLevels);
    }

    private static XElement Read(BinaryReader reader, XElement parent, string[] levels)
    {
        // Each level starts with an int32 count of its elements. Once the specs run out, as below
        // PackageItem, no count is read and the element gets no children.
        for (int n = levels.Length > 0 ? reader.ReadInt32() : 0; n > 0; n--)
        {
            var fields = levels[0].Split(' ');
            // The first letter of each field picks how it is read, and the rest names the
            // attribute. For example, "ProductGroup iId" gives a ProductGroup element whose Id is
            // one int32.
            var element = new XElement(fields[0], fields[1..].Select(f => new XAttribute(f[1..], ReadValue(reader, f[0]))));
            parent.Add(Read(reader, element, levels[1..]));
        }
        return parent;
    }

    private static void Write(BinaryWriter writer, XElement parent, string[] levels)
    {
        if (levels.Length == 0)
        {
            return;
        }
        var fields = levels[0].Split(' ');
        // Every child element is counted and written with this level's fields, whatever its name.
        writer.Write(parent.Elements().Count());
        foreach (var element in parent.Elements())
        {
            // A missing attribute casts to null, and ToBytes then throws on it.
            writer.Write(fields[1..].SelectMany(f => ToBytes(f[0], (string)element.Attribute(f[1..]))).ToArray());
            Write(writer, element, levels[1..]);
        }
    }

    // ANSI text goes through Latin1, which keeps every byte.
    private static object ReadValue(BinaryReader reader, char type) => type switch
    {
        'i' => reader.ReadInt32(),
        'b' => reader.ReadBoolean(),
        'd' => Encoding.Latin1.GetString(reader.ReadBytes(64)).TrimEnd('\0'),
        'u' => Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadInt32() * 2)),
        _ => Encoding.Latin1.GetString(reader.ReadBytes(reader.ReadInt32())),
    };

    /// <summary>
    /// Text is prefixed with its length in characters, which ReadValue doubles for UTF-16. A
    /// 3-letter 'u' value takes 4 + 6 bytes, and an 'a' value 4 + 3.
    /// </summary>
    private static byte[] ToBytes(char type, string value) => type switch
    {
        'i' => BitConverter.GetBytes(int.Parse(value)),
        'b' => BitConverter.GetBytes(bool.Parse(value)),
        'd' => Encoding.Latin1.GetBytes(value.PadRight(64, '\0')),
        _ => [.. BitConverter.GetBytes(value.Length), .. (type == 'u' ? Encoding.Unicode : Encoding.Latin1).GetBytes(value)],
    };
}
