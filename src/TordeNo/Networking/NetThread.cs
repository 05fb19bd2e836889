using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Net;
using System.IO;
using System.Text;
using Snippets;

namespace TordeNo.Networking
{
	/// <summary>
	/// Single background worker that drains the request queue; the request and response lists are
	/// guarded by locking the list itself.
	/// </summary>
	internal static class NetThread
	{
		static public void initialize()
		{
			webServiceAddress = string.Format("http://online.example/stickBomb/{0}/v{1}/", pcfg.webServicePlatform, 1);
			threadIsRunning = false;
		}

		public static void restartIfNotRunning()
		{
			if (threadIsRunning)
				return;

			// A message with 5 or more retries is never sent again, so a queue holding only such
			// messages does not start a worker.
			if (peekMessageFromRequestQueue(5) == null)
				return;

			// The flag is set before the pool thread starts so a second caller sees it and does
			// not start another worker.
			threadIsRunning = true;
			ThreadTools.runInThreadPool(safeRunThread);
		}

		static void safeRunThread()
		{
			// Any exception ends the loop silently, but the flag is still cleared so a later
			// enqueue can restart the worker.
			try { runThread(); }
			catch { }
			threadIsRunning = false;
			// A message queued after the worker found nothing to send saw the flag still set.
			if (!g.exitMode)
				restartIfNotRunning();
		}

		static void runThread()
		{
			int failedCount = 0;
			while (true)
			{
				if (g.exitMode)
					break;

				NetMessage nm = peekMessageFromRequestQueue(5);
				if (nm == null)
					break;

				// Only a byte array counts as success; a string result means no login or an
				// exception, and null means exit or timeout.
				byte[] result = sendMessage(nm) as byte[];
				if (result != null)
				{
					addMessageToResponseQueue(nm, result);
					removeMessageFromRequestQueue(nm);
				}
				else
				{
					//no puc comunicar amb el server
					removeMessageFromRequestQueue(nm);
					nm.nRetries++;
					nm.nGlobalRetries++;
					addMessageToRequestQueue(nm);
					failedCount++;
					// After more than 10 failures in this run, each further failure waits 40 x 250
					// ms = 10 s, still stopping early on exit.
					if (failedCount > 10)
					{
						for (int i = 0; i < 40; i++)
						{
							if (g.exitMode)
								break;
							cpp.sleep(250);
						}
					}
				}
			}

			// Runs once the queue has nothing sendable or the game is exiting, so unsent messages
			// can be stored.
			GameStorage.saveNetworkThreadData();
		}

		static object sendMessage(NetMessage nm)
		{
			string sentData;

			//use LIVE anonymous ID to show that this guy can send messages
			if (g.anonymousUserId == null)
				return "LIVE login needed";

			using (MemoryStream ms = new MemoryStream())
			{
				// The message's own KML is copied first; the action, rand and ID properties are
				// written after it into the same buffer.
				byte[] kmlRawData = (nm.kmlData.getStream() as MemoryStream).ToArray();
				ms.Write(kmlRawData, 0, kmlRawData.Length);
				KMLWriter kmlWriter = new Snippets.KMLWriter();
				kmlWriter.setOutputStream(ms);


				kmlWriter.writeProperty("action", nm.dataType);
				// A random value is added to every request, so the same payload gives a different
				// encrypted string each time.
				kmlWriter.writeProperty("rand", cpp.randBetween(0, 999999));
				
				if ((nm.flags & NetFlags.MinimizeDataSent) == 0)
					kmlWriter.writeProperty("ANID", g.anonymousUserId);

				//send our userID if it's not an hello message
				if (nm.dataType != "HELLO" && g.cfg.onlineID != -1)
					kmlWriter.writeProperty("id", g.cfg.onlineID);

				sentData = encrypt.encryptToBase64(ms.ToArray(), password);
			}

			// Raw messages still build the KML above, but only the base64 raw data is sent.
			if ((nm.flags & NetFlags.RawDataSend) != 0)
			{
				sentData = nm.rawData;
			}

			// Base64 characters that carry meaning in a query string are percent-encoded by hand.
			sentData = sentData.Replace("+", "%2b").Replace("=", "%3d").Replace("/", "%2f");
			string url = webServiceAddress + nm.phpFile + string.Format("?data={0}", sentData);
			// A full http: address in phpFile replaces the base service address.
			if (nm.phpFile.StartsWith("http:"))
				url = nm.phpFile + string.Format("?data={0}", sentData);

			HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
			req.Method = "GET";
			try
			{
				IAsyncResult asyncResult = req.BeginGetResponse((ar) => { return; }, null);
				int startTime = g.tordeNoTime.totalMilis;
				while (!asyncResult.IsCompleted)
				{
					if (g.exitMode)
						return null;

					cpp.sleep(100);
					// After 30 s the request is aborted and counts as a failure.
					if (g.tordeNoTime.totalMilis - startTime > 30000)
					{
						//we have checked more than 30 seconds. Not possible to wait much
						req.Abort();
						return null;
					}
				}

				using (WebResponse response = req.EndGetResponse(asyncResult))
				using (Stream receiveStream = response.GetResponseStream())
				{
					MemoryStream ms = new MemoryStream();
					receiveStream.CopyTo(ms);
					return ms.ToArray();
				}
			}
			catch (Exception e)
			{
				return e.ToString();
			}
		}

		/// <summary>
		/// Returns the first message, in queue order, that has fewer than maxRetries retries, or
		/// null.
		/// </summary>
		static NetMessage peekMessageFromRequestQueue(int maxRetries)
		{
			lock (requestList)
			{
				for (int i = 0; i < requestList.Count(); i++)
				{
					if (requestList[i].nRetries < maxRetries)
						return requestList[i];
				}
			}
			return null;
		}

		static void removeMessageFromRequestQueue(NetMessage nm)
		{
			lock (requestList)
			{
				requestList.Remove(nm);
			}
		}

		/// <summary>
		/// adds a message to the request queue, to be later processed the the Networking thread
		/// </summary> 
		static public NetMessage addMessageToRequestQueue(string phpFile, string actionType, KMLWriter kml, NetFlags flags = NetFlags.NONE)
		{
			NetMessage nm = new NetMessage();
			nm.dataType = actionType;
			nm.kmlData = kml;
			nm.phpFile = phpFile;
			nm.flags = flags;
			nm.rawData = null;

			lock (requestList)
			{
				/* a lower priority may happen with SET_NAME if first a network connection was opened by another thread */
				if ((flags & NetFlags.FirstInLine) != NetFlags.NONE)
					requestList.Insert(0, nm);
				else
					requestList.Add(nm);
			}

			restartIfNotRunning();
			return nm;
		}

		static public NetMessage addRawDataMessage(string phpFile, byte[] rawData, NetFlags flags = NetFlags.NONE)
		{
			NetMessage nm = new NetMessage();
			nm.dataType = "";
			nm.kmlData = new KMLWriter(new MemoryStream());
			nm.phpFile = phpFile;
			nm.flags = flags;
			nm.rawData = Convert.ToBase64String(rawData);

			lock (requestList)
			{
				/* a lower priority may happen with SET_NAME if first a network connection was opened by another thread */
				if ((flags & NetFlags.FirstInLine) != NetFlags.NONE)
					requestList.Insert(0, nm);
				else
					requestList.Add(nm);
			}

			restartIfNotRunning();
			return nm;
		}



		/// <summary>
		/// Re-queues an existing message at the end with its retry counts kept.
		/// </summary>
		static internal void addMessageToRequestQueue(NetMessage nm)
		{
			lock (requestList)
			{
				requestList.Add(nm);
			}
			restartIfNotRunning();
		}



		static public NetMessage getMessageFromResponseQueue(string[] dataType)
		{
			NetMessage nm = null;
			// Count is read outside the lock only as a quick exit; the real search is locked.
			if (responseList.Count() == 0)
				return null;

			lock (responseList)
			{
				// Searches from the newest response, so the latest reply of a matching type is
				// returned first.
				for (int i = responseList.Count() - 1; i >= 0; i--)
				{
					if (dataType.Contains(responseList[i].dataType))
					{
						nm = responseList[i];
						responseList.RemoveAt(i);
						return nm;
					}
				}
			}
			return nm;
		}

		static void addMessageToResponseQueue(NetMessage nm, byte[] result)
		{
			nm.response = result;
			lock (responseList)
			{
				responseList.Add(nm);
			}
		}


		static public bool isIdle()
		{
			return !threadIsRunning;
		}

		static public bool isRunning()
		{
			return threadIsRunning;
		}

		static public void saveImportantMessages(KMLWriter kml)
		{
			lock (requestList)
			{
				foreach (NetMessage nm in requestList)
				{
					// A null entry stops the save, and any messages after it are not written.
					if (nm == null)
						return;

					if ((nm.flags & NetFlags.IsImportant) != NetFlags.IsImportant)
						continue;

					//if there's no possibility to send the message we don't want to save it as important any more
					if (nm.nGlobalRetries > 15)
						continue;


					kml.writeProperty("message");
					kml.incTabLevel();
					byte[] kmlRawData = (nm.kmlData.getStream() as MemoryStream).ToArray();
					// Only the message's own KML is stored; action, rand and IDs are added again
					// at send time.
					string sentData = encrypt.encryptToBase64(kmlRawData, password);
					kml.writeProperty("dataType", nm.dataType);
					kml.writeProperty("sentData", sentData);
					kml.writeProperty("phpFile", nm.phpFile);
					kml.writeProperty("ngRet", nm.nGlobalRetries);

					kml.decTabLevel();
					kml.writeProperty("/message");
				}
			}
		}

		/// <summary>
		/// Pq les peticions no es perdin per culpa d'un close inesperat (pe crash) tenim aquesta funcio per guardar
		/// Les request que no s'han enviat als servers. Al carregar el joc es recuperen les request i es reenvien se 
		/// nuevamente
		/// </summary>
		/// 
		static public void loadImportantMessages(KMLReader kml)
		{
			string token = "";
			string tokenDataType = "";
			string sentData = "";
			string phpFile;
			int nRetries = 0;

			
			KMLReaderStatus result;
			int position;

			phpFile = "";
			while (true)
			{
				result = kml.readHeader(out token, out position);

				if (result != KMLReaderStatus.OK)
					break;
				switch (token)
				{
					case "message":
						kml.skip();
						// Each message starts out pointing at game.php in case no phpFile property
						// follows.
						phpFile = "game.php";
						break;
					case "dataType":
						tokenDataType = kml.readString();
						break;
					case "sentData":
						sentData = kml.readString();
						break;
					case "phpFile":
						phpFile = kml.readString();
						break;
					case "ngRet":
						nRetries = kml.readInteger();
						break;
					case "/message":
						kml.skip();
						bool f;
						byte[] decryptedData = encrypt.decryptToArray(sentData, password, out f);
						string kmlRawData = Encoding.UTF8.GetString(decryptedData, 0, decryptedData.Length);
						// When decryption reports failure the message is skipped and not queued.
						if (!f)
							break;

						MemoryStream ms = new MemoryStream();
						ms.Write(decryptedData, 0, decryptedData.Count());
						KMLWriter wr = new KMLWriter(ms);
						NetMessage nm = addMessageToRequestQueue(phpFile, tokenDataType, wr, NetFlags.IsImportant);
						// The saved global retry count is kept so the 15-failure limit still
						// applies across restarts; per-run retries start at zero.
						nm.nGlobalRetries = nRetries;
						break;

					default:
						kml.skip();
						break;
				}
			}
		}

		static bool threadIsRunning = false;
		static List<NetMessage> requestList = new List<NetMessage>();
		static List<NetMessage> responseList = new List<NetMessage>();
		static string webServiceAddress;
		static Encryption encrypt = new Encryption();
		static string password = "ENCRYPTION_PASSWORD_PLACEHOLDER";
	}
}
