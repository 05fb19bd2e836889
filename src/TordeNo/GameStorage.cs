/*
 * Persists the saved state and queued network messages between sessions. saveData writes g.cfg,
 * g.stats and g.progress as named nodes into an encrypted roaming file, and loadData reads them
 * back into the same globals. The network pair stores NetThread's important messages in a separate
 * unencrypted local file and logs any exception instead of letting it escape.
 */
using TordeNo.Networking;
using Snippets;
using System;
using System.IO;

namespace TordeNo
{
    class GameStorage
    {
        public static void saveData()
        {
            if (g.loadPassed == false)      // para evitar salvar lixo por cima do arquivo do utilizador se der algum erro na leitura
                return;
            MemoryStream ms = new MemoryStream();
            KMLWriter writer = new KMLWriter(ms);

            writer.writeSerializedProperty("cfg", g.cfg);
            writer.writeSerializedProperty("stats", g.stats);
            writer.writeSerializedProperty("progress", g.progress);

            // The same file name is passed when encrypting here and when decrypting in loadData.
            FileIO.writeRoamingFile("commonData.kml", MemoryStreamEncryption.getEncryptedMemoryStream(ms,"commonData.kml"));
        }

        public static void loadData()
        {
            MemoryStream ms = FileIO.readRoamingFile("commonData.kml");
            if (ms != null)
                ms = MemoryStreamEncryption.getDecryptedMemoryStream(ms, "commonData.kml");

            // If reading or decrypting yields null, only progress is reset; cfg and stats keep
            // whatever they already hold.
            if (ms == null)
            {                   
                g.progress = new GameProgress();
                return;
            }            

            KMLReader reader = new KMLReader(ms);
            // Reads nodes until readHeader reports anything other than OK; node order does not
            // matter, and a node that is absent leaves its global untouched.
            while (true)
            {
                string nodeName;
                int nodeSize;
                KMLReaderStatus status = reader.readHeader(out nodeName, out nodeSize);
                if (status == KMLReaderStatus.EOF || status != KMLReaderStatus.OK)
                    break;

                switch (nodeName)
                {
                    case "cfg":
                        {
                            // A failed read or a result of the wrong type becomes null through as,
                            // and a fresh default object replaces it.
                            g.cfg = reader.readSerializedProperty(typeof(GameConfig)) as GameConfig;
                            if (g.cfg == null)
                                g.cfg = new GameConfig();
                        }
                        break;
                    case "stats":
                        {
                            g.stats = reader.readSerializedProperty(typeof(Stats)) as Stats;
                            if (g.stats == null)
                                g.stats = new Stats();
                        }
                        break;
                    case "progress":
                        {
                            g.progress = reader.readSerializedProperty(typeof(GameProgress)) as GameProgress;
                            if (g.progress == null)
                                g.progress = new GameProgress();
                        }
                        break;
                }
            }
        }

        // salva as mensagens de rede importantes
        public static void saveNetworkThreadData()
        {
            KMLWriter writer = new KMLWriter();
            try
            {
                MemoryStream ms = new MemoryStream();
                writer.setOutputStream(ms);
                // Anything thrown while writing the messages is logged at level 9, and the file is
                // not written.
                NetThread.saveImportantMessages(writer);
                FileIO.writeLocalFile("netData.kml", ms);
            }
            catch (Exception e)
            {
                NetSend.debugLog(9, e.ToString(), "DEBUG_LOG");
            }
        }

        public static void loadNetworkThreadData()
        {
            KMLReader reader = new KMLReader();
            try
            {
                MemoryStream ms = FileIO.readLocalFile("netData.kml");
                // No file means nothing was saved, so there is nothing to restore.
                if (ms == null) return;

                reader.setInputStream(ms);
                NetThread.loadImportantMessages(reader);
            }
            catch (Exception e)
            {
                NetSend.debugLog(9, e.ToString(), "DEBUG_LOG");
            }
        }
    }
}
