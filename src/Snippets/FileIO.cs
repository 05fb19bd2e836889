/*
 * Declares file access split into content, roaming, global and local storage, plus a static class
 * that passes content reads and roaming and local reads and writes straight to the IFileIO
 * service.
 */
using System;
using System.IO;

namespace Snippets
{
	public interface IFileIO
	{
		void initialize();
		MemoryStream readContentFile(string fn);
		bool contentFileExists(string fn);
		MemoryStream readRoamingFile(string fn);
		void writeRoamingFile(string fn, MemoryStream ms);
		MemoryStream readGlobalFile(string fn);
		void writeGlobalFile(string fn, MemoryStream ms);
		MemoryStream readLocalFile(string fn);
		/// <summary>
		/// Of the writes, only the local one returns a bool, which FileIO.writeLocalFile hands back
		/// unchanged.
		/// </summary>
		bool writeLocalFile(string fn, MemoryStream ms);
		bool localFileExists(string fn);
		bool roamingFileExists(string fn);
		bool eraseLocalFile(string fn);
		DateTime getFileTimestamp(string fn);
	}

	/// <summary>
	/// Static front of the IFileIO service registered at start.
	/// </summary>
	public static class FileIO
	{
		/// <summary>
		/// Not cached: every call looks the service up again through ServiceManager.
		/// </summary>
		static IFileIO io
		{
			get { return ServiceManager.GetService<IFileIO>(); }
		}

		public static MemoryStream readContentFile(string fn)
		{
			return io.readContentFile(fn);
		}

		public static MemoryStream readRoamingFile(string fn)
		{
			return io.readRoamingFile(fn);
		}

		public static void writeRoamingFile(string fn, MemoryStream ms)
		{
			io.writeRoamingFile(fn, ms);
		}

		public static MemoryStream readLocalFile(string fn)
		{
			return io.readLocalFile(fn);
		}

		public static bool writeLocalFile(string fn, MemoryStream ms)
		{
			return io.writeLocalFile(fn, ms);
		}
	}
}
