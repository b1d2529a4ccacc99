/*
 * Sends JSON to a web service, or reads from it, using a base address from configuration with the
 * given path appended to it. SendToWeb posts a body and GetFromWeb issues a GET. Each returns the
 * response text, or an empty string after logging the exception through writetxt, so callers
 * cannot tell a failure from an empty reply. writetxt appends timestamped lines to a log file
 * beside the executable and swallows any error of its own.
 */
using System;
using System.Linq;
using System.Net;
using System.Drawing.Printing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using rewrini;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using TalteZa.Common;
using System.IO;
using ZXing;
using ZXing.QrCode;
using ZXing.QrCode.Internal;
using System.Drawing.Imaging;
using GenCode128;

namespace SolneNex
{
    class WebTask
    {
        public string SendToWeb(string webfile,string postvalues)
        {
            try
            {
                string urldata = "";
              
                // The base URL is read from the WEBURL key of the INI file on every call and
                // joined by plain concatenation, so webfile must supply any separator the stored
                // value lacks.
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(WebPrinter.Program.INI.Read("WEBURL", "value") + webfile);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                httpWebRequest.Proxy = null;
      
              
                // The writer is closed before GetResponse, which completes the request body before
                // the request is sent.
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(postvalues);
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    urldata = streamReader.ReadToEnd();
                }



                return urldata;
                
            }
            catch (Exception ex)
            {
                writetxt(ex.ToString());
                return "";
            }
          
        }

        public string GetFromWeb(string webfile)
        {
            try
            {
                // SecurityProtocol is process-wide, so this also applies TLS 1.2 to every later
                // request in the application, SendToWeb's included.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
              
                string urldata = "";
                  
                    // Unlike SendToWeb, the base address here comes from Program.weburl rather
                    // than from a fresh INI read.
                    var httpWebRequest = (HttpWebRequest)WebRequest.Create(WebPrinter.Program.weburl + webfile);
                    
                    httpWebRequest.ContentType = "application/json";
                    httpWebRequest.Method = "GET";
                    httpWebRequest.Proxy = null;
                    httpWebRequest.KeepAlive = false;
                    httpWebRequest.Credentials = CredentialCache.DefaultCredentials;

                    
                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        urldata = streamReader.ReadToEnd();

                    }
             

                return urldata;
                
            }
            catch (Exception ex)
            {
                writetxt(ex.ToString());
                return "";
            }
           


        }


      public void writetxt(string txt)
        {
           
                try
                {
                    // Each call opens data\smslog.txt in append mode under the application folder.
                    // The empty catch keeps a logging failure from throwing out of the callers'
                    // own catch blocks.
                    using (FileStream logFileStream = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "data\\smslog.txt", FileMode.Append, FileAccess.Write))
                    using (StreamWriter logWriter = new StreamWriter(logFileStream))
                        logWriter.WriteLine("[" + DateTime.Now + "] " + txt);

                }

                catch
                {
                }
            

        }
    }
}
