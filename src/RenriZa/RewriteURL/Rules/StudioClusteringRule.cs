/*
 * In clustering mode, redirects requests for locations under ~/Studio to the configured studio
 * base address, keeping the part after /Studio. Requests whose absolute URI already starts with
 * that address are left alone, so a request served from the studio address is not sent back to
 * itself.
 */
using RenriZa.ServerConfiguration;
using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI.WebControls;

namespace RenriZa.RewriteURL.Rules
{
    public class StudioClusteringRule : IRewriteRule
    {
        public string Name
        {
            get { return "Studio Clustering Rule"; }
        }

        public int Order
        {
            get { return 12; }
        }
        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Stop;
        }

        public bool IsMatch(RewriteContext context)
        {
            //Go get the ServerConfiguration
            string studioBaseAddress = ServerConfigurationClient.GetServerConfiguration().StudioBaseUrl;
            if (ServerConfigurationClient.GetServerConfiguration().IsClusteringModeOn 
                && !string.IsNullOrEmpty(studioBaseAddress) 
                && !HttpContext.Current.Request.Url.AbsoluteUri.StartsWith(studioBaseAddress))
            {
                //Standardize a bit to study required '/studio'
                string r_pattren = context.ResolveLocation("^~/Studio(.*)$");
                // Case-insensitive and anchored at both ends, so group 1 captures everything after
                // /Studio, including an empty tail.
                Regex regex = new Regex(r_pattren, RegexOptions.IgnoreCase);
                if (regex.IsMatch(context.Location))
                {
                    Match match = regex.Match(context.Location);
                    string detail = match.Groups[1].Value;
                    // A leading slash is removed because the format string already inserts one.
                    // Example: detail /Designer becomes {base}/Studio/Designer; a bare ~/Studio
                    // gives {base}/Studio/.
                    if (detail.StartsWith("/"))
                        detail = detail.TrimStart(new char[] { '/' });
                    //Build the redirect url
                    context.Location = string.Format("{1}/Studio/{0}", detail, studioBaseAddress);
                    //Set the flag to use redirect
                    context.UseRedirect = true;
                    return true;
                }
            }

            return false;
        }
    }
}
