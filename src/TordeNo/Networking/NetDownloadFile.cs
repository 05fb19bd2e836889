using System;
using System.IO;
using System.Net;
using Snippets;
namespace TordeNo.Networking
{
    /// <summary>
    /// This class is in charge of downloading a file from the server (if needed) and save it to the correct path in disk 
    /// </summary>
    static class NetDownloadFile
    {
        public static void downloadAndWriteFile(string url)
        {
			// Any error in building the request is swallowed; the download simply does not happen.
			ThreadTools.runInThreadPool(() => {
				try {
					downloadFile(url);
				}
				catch { }
			});
        }

        private static void downloadFile(string url)
        {
            string fullUrl;
            if (url.StartsWith("http://"))
                fullUrl = url;
            else
                fullUrl = "http://online.game-server.example/" + url;
            
			HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(fullUrl);
			request.Method = "GET";
			//THE LAMBDA FUNCTION RUNS IN ANOTHER THREAD
			//WE CAN'T USE GET RESPONSE, THE FILE WOULD NOT BE SAVED BEFORE THE STREAM OF FILE
			request.BeginGetResponse(ar =>
			{
				try
				{
					using (var response = (HttpWebResponse)request.EndGetResponse(ar))
					using (Stream st = response.GetResponseStream())
					{
						MemoryStream ms = new MemoryStream();
						st.CopyTo(ms);
						writeDownloadedFile(ms.ToArray(), url);
					}
				}
				catch (System.Exception) {
				}
		}
			,
			null
			);
        }
		/// <summary>
		/// Wites the down data in a disk using the url to obtain the appended filename 
		/// </summary>
        private static void writeDownloadedFile(byte[] data,string fileName)
        {
			if (data == null)
				return;
            // The saved name is the text after the last '/'; for "files/a.png?u=1" it is "a.png".
            // A bare name without '/' is logged and not saved.
            int index = fileName.LastIndexOf('/');
            if (index != -1)
            {
                string saveName = fileName.Substring(index + 1);
                //if got an url such as "http://someserver/iss.php?user=12312" get the name before "?"
                int iParam = saveName.IndexOf('?');
                if (iParam != -1)
                {
                    saveName = saveName.Substring(0, iParam);
                }
				FileIO.writeLocalFile(saveName,new MemoryStream(data));
            }
            else
            {
                NetSend.debugLog(-1, string.Format("Error 1 downloading file {0}", fileName));
            }
        }
       
    }
}
