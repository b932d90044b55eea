using System.IO;
using System.Web;

using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.FileReference;

using System;
using RenriZa.Code;
using System.Text;

namespace RenriZa
{
    /// <summary>
    /// Summary description for LargeFileHandler
    /// </summary>
    public class LargeFileHandler : IHttpHandler
    {
        /// <summary>
        /// Streams a stored file in chunks, honouring the start of a Range header.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            var request = context.Request;
            var response = context.Response;
            // Becomes true once the first chunk is written. From then on, headers and part of the
            // body have already gone to the client.
            bool sending = false;

            try
            {
                string id = context.Request.QueryString["fileReferenceId"];
                // A missing id gets a plain-text reply with the default status, not an error code.
                if (string.IsNullOrEmpty(id))
                {
                    context.Response.Write("FileRefrenceId is missing");
                    return;
                }
                AbstractUserContext userContext = new LocalMachineUserContext();
                FileReferenceServiceClient fileClient = new FileReferenceServiceClient();
                FileReference file = fileClient.GetFile(userContext, id);

                if (file != null)
                {
                    // The tag joins the URL-encoded file name with the file time in "r" format. A
                    // rename or a new timestamp therefore changes the tag.
                    var eTag = file.FileDateTime.ToString("r");

                    string encodedFileName = HttpUtility.UrlEncode(file.FileName, Encoding.UTF8);
                    string mergedEtag = encodedFileName + eTag;
                    int bufferSize = 50000;
                    int offset = 0;

                    response.Clear();
                    if (request.Headers["Range"] != null)
                    {
                        response.StatusCode = 206;
                        // "bytes=500-" splits into "bytes", "500" and "". Only the start is used,
                        // and the response always runs to the end of the file.
                        string[] range = request.Headers["Range"].Split('=', '-');
                        offset = Convert.ToInt32(range[1]);
                    }

                    // Unbuffered output lets each chunk go out as it is written instead of being
                    // held in memory.
                    response.Buffer = false;
                    
                    // Headers
                    response.AddHeader("Accept-Ranges", "bytes");
                    response.AppendHeader("ETag", $"\"{mergedEtag}\"");
                    response.Cache.SetCacheability(HttpCacheability.Public);
                    response.Cache.SetETag(mergedEtag);
                    //This will pop up a download dialog instead of rendering
                    //it in the browser window, but it does keep the original file name
                    response.AddHeader("Content-Disposition", $"attachment; filename=\"{file.FileName}\"");
                    // For example, an offset of 500 on a 2000-byte file gives a length of 1500.
                    response.AppendHeader("Content-Length", (file.Size - offset).ToString());
                    //Browsers also support keep-alive meaning it doesnt have to query the server each time to ask if the 
                    //client can access this file.
                    //usually its 15 seconds but Im changing it here so that we can save alot of time
                    response.AddHeader("Connection", "Keep-Alive");
                    response.ContentEncoding = Encoding.UTF8;

                    // Content-Range is added only for a nonzero offset. In the example above it
                    // reads "bytes 500-1999/2000".
                    if (offset != 0)
                    {
                        response.AddHeader("Content-Range", $"bytes {offset}-{file.Size - 1}/{file.Size}");
                    }

                    //Check if the file is a know file.
                    //if it is return the file content type so that browsers can display or download accordingly.
                    string extension = System.IO.Path.GetExtension(file.FileName);
                    if (!string.IsNullOrEmpty(extension))
                    {
                        // GetExtension returns the leading dot, so ".pdf" becomes "pdf" for the
                        // lookup. Unknown extensions keep the default content type.
                        var ext = extension.Substring(1);
                        if (MimeTypesHolder.MimeTypes.ContainsKey(ext))
                        {
                            response.ContentType = MimeTypesHolder.MimeTypes[ext];
                        }
                    }

                    int remaining = file.Size - offset;
                    // A file smaller than the buffer is fetched in a single call.
                    if (bufferSize > file.Size)
                        bufferSize = file.Size;

                    int end = file.Size;

                    // For a 120,000-byte file from offset 0, reads start at 0, 50,000 and 100,000,
                    // and the last one is shrunk to 20,000 bytes.
                    for (int i = offset; i < end; i += bufferSize)
                    {
                        //get only what is left
                        if (remaining < bufferSize)
                            bufferSize = remaining;

                        //get the stream
                        DecisionsFramework.Data.DataTypes.FileData fileData = fileClient.GetData(userContext, file, i, bufferSize);

                        // while you are pulling out the data from webservice
                        // if the user closed the tab (preview in new tab); close/clear the response 
                        // that way we stop pulling out unwanted data chunks. 
                        if (response.IsClientConnected)
                        {
                            //write it
                            sending = true;
                            response.OutputStream.Write(fileData.Contents, 0, fileData.Contents.Length);
                            response.Flush();

                            // Only chunks actually written reduce the remaining count.
                            remaining -= bufferSize;
                        }
                        else
                        {
                            // Once the client disconnects, no further chunks are fetched from the
                            // service.
                            return;
                        }

                    }

                }
            }
            catch (Exception)
            {
                // The client learns only that the file could not be served, and only before the file
                // has begun; after that the download just ends short of its length.
                if (!sending)
                {
                    // Headers are cleared so the error replaces the partial file headers. This is
                    // possible only while nothing has been sent.
                    response.ClearHeaders();
                    response.StatusCode = 500;
                    response.Write("The file could not be served.");
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// The handler keeps no instance fields, so one instance may serve several requests.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return true;
            }
        }
    }
}
