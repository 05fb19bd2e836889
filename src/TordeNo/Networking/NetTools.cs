/*
 * Handles server replies to in-menu requests. processInmenuMessages takes one queued response of
 * type SET_NAME or HELLO from NetThread, returning false when there is none. A SET_NAME reply
 * becomes a message box; a HELLO body goes to processHello, which reads KML tokens into g.cfg and
 * other globals until a header read fails. Calling it repeatedly drains one reply per call.
 */
using System;
using System.IO;
using System.Text;

using Snippets;

namespace TordeNo.Networking
{
	class NetTools
	{
		static void processHello(byte[] byteArray)
		{
			KMLReader kml = new KMLReader();
			string token = "";
			string s;
			int position = 0;

			// The raw response bytes are read directly as a KML token stream.
			MemoryStream ms = new MemoryStream(byteArray);
			kml.setInputStream(ms);

			while (true)
			{
				if (kml.readHeader(out token, out position) != KMLReaderStatus.OK)
					break;

				switch (token)
				{
					case "id":
						int id = kml.readInteger();
						g.cfg.onlineID = id;
						break;
					case "ip":
						g.cfg.lastIP = kml.readString();
						break;
					case "adList":
						s = kml.readString();
						// Each ad string reaches its manager only when the config accepts it and
						// the manager exists.
						if (!g.cfg.adCfg.setAdvertString(s))
							break;
						if (g.dorrarenAdvertManager == null)
							break;
						g.dorrarenAdvertManager.setAdvertConfiguration(s, SetAdConf.Delayed);
						break;
					case "intList":
						s = kml.readString();
						if (!g.cfg.intAdCfg.setAdvertString(s))
							break;
						if (g.intAdManager == null)
							break;
						g.intAdManager.setAdvertConfiguration(s);
						break;
					case "msg":
						s = kml.readString();
						Tools.asyncMessageBox("A Gamer Bear tells you...", s);
						break;
					case "country":
						g.cfg.country = kml.readString();
						break;
					case "selCountry":
						s = kml.readString();
						// The server's country suggestion fills the selection only when the player
						// has not chosen one.
						if (!string.IsNullOrEmpty(g.cfg.selectedCountry))
							break;
						g.cfg.selectedCountry = s;
						break;
					case "logLevel":
						g.cfg.logLevel = kml.readInteger();
						break;
					case "name":
						string nn = kml.readString();
						// A server-supplied name replaces the local one only when
						// GTools.isUnsetPlayerName reports it as unset.
						if (!GTools.isUnsetPlayerName(g.cfg.playerName))
							break;
						g.cfg.playerName = nn;
						break;
					case "oai":
						string oai = kml.readString();
						g.ownAds.setConfigurationString(oai);
						// Reloading uses g.cfg.country, so it sees a new country only if the
						// "country" token came earlier in the same reply.
						g.ownAds.reloadOwnAdInformation(g.gameID, g.cfg.country);
						break;
					case "time":
						ServerTime.setServerTime(kml.readString());
						break;
					case "acpb":
						g.allowCrossPlayBonus = kml.readBool();
						break;
					case "sobo":
						g.sobRateUs = kml.readBool();
						break;
					default:
						// Unknown tokens are skipped, so newer server fields do not stop parsing.
						kml.skip();
						break;
				}
			}
		}


		/// <summary>
		/// Only these types are pulled from the response queue; NetThread scans from the end, so
		/// the newest match is taken first.
		/// </summary>
		static string[] possibleMessageList = {
			"SET_NAME",
			"HELLO",
		};

		public static bool processInmenuMessages()
		{
			NetMessage nm = NetThread.getMessageFromResponseQueue(possibleMessageList);
			if (nm == null)
				return false;

			switch (nm.dataType)
			{
				case "SET_NAME":
					// A null response is treated as a failed name change.
					if (nm.response == null)
					{
						Tools.asyncMessageBox("Online server", "There was an error setting your player name. Please retry.");
						return true;
					}

					string result = Encoding.UTF8.GetString(nm.response, 0, nm.response.Length);
					// The reply is read as space-separated fields, with a code in the third one:
					// on failure "2" and "3" give specific messages and anything else the retry
					// text; on success "1" reports that a previous name was replaced.
					if (!result.StartsWith("OK "))
					{
						string[] response = result.Split(' ');
						if (response[2] == "2")
							Tools.asyncMessageBox("Online server", "You're no longer allowed to change your name.");
						else if (response[2] == "3")
							Tools.asyncMessageBox("Online server", "I'm a database newbie but I think your previous name was not really a name. I'm sure you know a lot more than me and will eventually find a bug, but you'll have to find another WP7 to continue testing SQL injection ;) ");
						else
							Tools.asyncMessageBox("Online server", "There was an error setting your player name. Please retry.");
					}
					else
					{
						string[] response = result.Split(' ');
						if (response[2] == "1")
							Tools.asyncMessageBox("Online server", "A previous name was found inapropiated and was changed. Please do not submit inapropiated names again.");
						else
							Tools.asyncMessageBox("Online server", "Name changed");
					}
					return true;

				case "HELLO":
					processHello(nm.response);
					return true;
			}
			return false;
		}

	}
}
