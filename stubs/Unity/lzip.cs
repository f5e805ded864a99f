// Replacement for the zip plug-in (lzip): unzips with System.IO.Compression, overwriting what is there.
using System;
using System.IO.Compression;

public class lzip
{
    /// <summary>Returns 1 on success, a negative number otherwise.</summary>
    public static int decompress_File(string zipArchive, string outPath, int[] progress, byte[] fileBuffer, int[] proc, string password)
    {
        try
        {
            ZipFile.ExtractToDirectory(zipArchive, outPath, true);
            return 1;
        }
        catch (Exception)
        {
            return -1;
        }
    }
}
