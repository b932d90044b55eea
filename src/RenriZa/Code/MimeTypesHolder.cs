/*
 * Maps file extensions to content types through one shared dictionary. Lookups ignore case, so
 * "PNG" and "png" find the same entry. A key is given without its leading dot.
 */
using System;
using System.Collections.Generic;

namespace RenriZa.Code
{
    /// <summary>
    /// Content types by file extension, keyed without the dot ("css", "png").
    /// </summary>
    public static class MimeTypesHolder
    {
        /// <summary>
        /// readonly fixes only the reference, so entries can still be added or changed at run time.
        /// Reading an extension that is not listed through the indexer throws KeyNotFoundException,
        /// while TryGetValue answers false.
        /// </summary>
        public static readonly IDictionary<string, string> MimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "htm", "text/html" }, { "html", "text/html" }, { "css", "text/css" }, { "js", "application/javascript" },
            { "txt", "text/plain" }, { "csv", "text/csv" }, { "xml", "text/xml" }, { "json", "application/json" },
            { "png", "image/png" }, { "jpg", "image/jpeg" }, { "jpeg", "image/jpeg" }, { "gif", "image/gif" },
            { "bmp", "image/bmp" }, { "ico", "image/x-icon" }, { "svg", "image/svg+xml" }, { "pdf", "application/pdf" },
            { "zip", "application/zip" }, { "doc", "application/msword" }, { "xls", "application/vnd.ms-excel" },
            { "docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
            { "xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
            { "mp3", "audio/mpeg" }, { "mp4", "video/mp4" }, { "swf", "application/x-shockwave-flash" },
            { "xap", "application/x-silverlight-app" }, { "woff", "font/woff" }, { "ttf", "font/ttf" }
        };
    }
}
