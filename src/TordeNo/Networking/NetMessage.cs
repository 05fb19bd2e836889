/*
 * Holds one queued server request: target script, type, KML or raw payload, flags, response bytes,
 * and retry counters per attempt and overall.
 */
using Snippets;
namespace TordeNo.Networking
{
	class NetMessage
	{
		public string dataType;
		public KMLWriter kmlData;
        public string phpFile;
        public NetFlags flags;
        public string rawData;
		public byte[] response;
		public int nRetries = 0;
		public int nGlobalRetries = 0;
    }
}
