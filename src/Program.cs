/*
 * Round-trips a cash shop binary file through XML and back, then compares the rebuilt file with
 * the original byte by byte. Data is read from the binary, written to two XML files, read back
 * from those files, and written to a new binary, so the check covers both conversions together.
 */
using System;
using BinXmlConverter.Classes;

internal class Program
{
    private static void Main(string[] args)
    {
        string binPath = @"C:\GDMO\BDMO\DProject_vs2022\Tool\BinXmlConverter2\bin\Debug\net8.0-windows\DATA\CashShop.bin";
        string tablesXmlPath = @"C:\GDMO\BDMO\DProject_vs2022\Tool\BinXmlConverter2\bin\Debug\net8.0-windows\XML\CashShop\CashShopTables.xml";
        string webDataXmlPath = @"C:\GDMO\BDMO\DProject_vs2022\Tool\BinXmlConverter2\bin\Debug\net8.0-windows\XML\CashShop\CashShopWebData.xml";
        string rebuiltBinPath = @"C:\GDMO\BDMO\_tmp_cashshopdump\CashShop.rebuilt.bin";

        var binData = CashShopPackage.ReadFromBinary(binPath);
        CashShopPackage.ExportToXml(tablesXmlPath, webDataXmlPath, binData);
        // Reading back from the files just written, rather than reusing binData, is what brings
        // the XML path into the check.
        var xmlData = CashShopPackage.ImportFromXml(tablesXmlPath, webDataXmlPath);
        CashShopPackage.WriteToBinary(rebuiltBinPath, xmlData);

        var origBytes = System.IO.File.ReadAllBytes(binPath);
        var rebuiltBytes = System.IO.File.ReadAllBytes(rebuiltBinPath);
        int firstDiff = -1;
        // Only the shared prefix is compared, so if one file is longer but the prefix matches,
        // firstDiff stays -1 and only the printed lengths show the mismatch.
        for (int i = 0; i < Math.Min(origBytes.Length, rebuiltBytes.Length); i++)
        {
            if (origBytes[i] != rebuiltBytes[i])
            {
                firstDiff = i;
                break;
            }
        }

        Console.WriteLine($"orig={origBytes.Length}");
        Console.WriteLine($"rebuilt={rebuiltBytes.Length}");
        Console.WriteLine($"firstDiff={firstDiff}");
        // Guarded because a firstDiff of -1 would index out of range.
        if (firstDiff >= 0)
        {
            Console.WriteLine($"origByte={origBytes[firstDiff]}");
            Console.WriteLine($"rebuiltByte={rebuiltBytes[firstDiff]}");
        }
    }
}
