/*
 * Implements file access on Android. Content files are read from the app's assets under a
 * "Content/" prefix. Local and roaming names map to the same file in the Documents folder, and
 * global names use the path as given. Reads return the whole file as a new MemoryStream, or null
 * on any failure, and writes report success as a bool.
 */
using System;
using System.IO;

namespace Snippets
{
  public class ImplFileIO : IFileIO
  {
    public void initialize()
    {
    }

    private Stream openAssetFile(string fn)
    {
      try
      {
        // Any exception from opening the asset is swallowed, so callers see null.
        return TordeNo.g.AndroidAssets.Open(fn);
      }
      catch{}
      return null;
    }

    public MemoryStream readContentFile(string fn)
    {
      // Backslashes become slashes and the prefix is added once, so "Levels\a.bin" opens
      // "Content/Levels/a.bin".
      fn = fn.Replace("\\", "/");
      if (!fn.StartsWith("Content/"))
        fn = "Content/" + fn;

      Stream s = openAssetFile(fn);
      if (s==null)
        return (null);

      MemoryStream ms = new MemoryStream();
      s.CopyTo(ms);
      s.Dispose();
      // Wraps the exact bytes in a new stream positioned at zero.
      ms = new MemoryStream(ms.ToArray());
      return (ms);
      
    }
    public bool contentFileExists(string fn)
    {
      fn = fn.Replace("\\", "/");
      if (!fn.StartsWith("Content/"))
        fn = "Content/" + fn;
      
      // An asset counts as present if it can be opened; the stream is closed at once.
      Stream s = openAssetFile(fn);
      if (s != null)
      {
        s.Dispose();
        return (true);

      }
      return (false);
    }
    
    public System.IO.MemoryStream readRoamingFile(string fn)
    {
      return (readLocalFile(fn));
    }

    public void writeRoamingFile(string fn, MemoryStream ms)
    {
      writeLocalFile(fn, ms);
    }

    public System.IO.MemoryStream readGlobalFile(string fn)
    {
      return (readGenericFile(fn));
    }

    public void writeGlobalFile(string fn, MemoryStream ms)
    {
      writeGenericFile(fn, ms);
    }

    private string getLocalFileName(string fn)
    {
      fn = fn.Replace("\\", "/");
      // Path.Combine returns fn unchanged when it is already rooted.
      fn = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments),fn);
      return (fn);
    }

    public System.IO.MemoryStream readLocalFile(string fn)
    {
      return (readGenericFile(getLocalFileName(fn)));
    }

    public bool writeLocalFile(string fn, MemoryStream ms)
    {
      string lfn = getLocalFileName(fn);
      return (writeGenericFile(lfn, ms));
    }

    public bool localFileExists(string fn)
    {
      string lfn = getLocalFileName(fn);


      try
      {
        // Opening for read is the whole test, so a missing file or denied access both give false.
        using (FileStream f = new FileStream(lfn, FileMode.Open, FileAccess.Read))
        {
          if (f == null)
            return (false);
          return (true);
        }
      }
      catch (System.Exception)
      {
        return (false);
      }      
    }

    public bool roamingFileExists(string fn)
    {
      return (localFileExists(fn));
    }

    public bool eraseLocalFile(string fn)
    {
      string lfn = getLocalFileName(fn);

      try
      {
        File.Delete(lfn);
        return (true);
      }
      catch (System.Exception)
      {
        return (false);
      }
    }

    public System.DateTime getFileTimestamp(string fn)
    {
      return(new System.DateTime(2010, 1, 1));
    }

    /// <summary>
    /// Any exception while opening or reading is swallowed and null is returned.
    /// </summary>
    private MemoryStream readGenericFile(string fn)
    {

      try
      { 
        using (FileStream f = new FileStream(fn, FileMode.Open, FileAccess.Read))
        {
          long len = f.Length;
          byte[] b = new byte[len];
          f.Read(b, 0, (int)len);
          return (new MemoryStream(b));
        }
      }
      catch
      {
      }
        return (null);
    }

  private bool writeGenericFile(string fn, MemoryStream ms)
  {

    try {
      // FileMode.Create truncates an existing file or makes a new one.
      using (FileStream fs = new FileStream(fn, FileMode.Create, FileAccess.Write)) {
        byte[] b = ms.ToArray();
        fs.Write(b, 0, (int)ms.Length);
        fs.Close ();
        return (true);
      }
    } catch(Exception) {
        return false;
      }

    }
  }

}
