/*
 * Intercepts each non-content request whose raw URL has the form {application
 * path}/{instance}/API/{service}. The instance must be the configured default or, in
 * multi-instance setups, one of the configured instance names. For a match, it asks that
 * instance's activation service over WCF to host the named service and answers 404 if the service
 * is unknown. It then redirects GET requests and relays other methods, such as SOAP posts, by
 * re-sending the body to the service and copying the reply back. Response.End finishes the request
 * in several places, and OnBeginRequest catches the ThreadAbortException it raises, cancels the
 * abort and completes the request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Web;

using RenriZa.ServerConfiguration;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.Portal;

namespace RenriZa.API
{
    public class APIHandlerModule : IHttpModule
    {
        private DecisionsFramework.Log log = new DecisionsFramework.Log("APIHandlerModule");

        public void Init(HttpApplication context)
        {
            // Subscribing to BeginRequest makes the routing run before authentication and before
            // any handler is chosen for the URL.
            context.BeginRequest += new EventHandler(OnBeginRequest);
        }

        private void OnBeginRequest(object sender, EventArgs eventArgs)
        {
			// Content requests leave the module at once, before the server configuration is read.
			if (Helper.IsContentRequest())
            {
                return;
            }

            HttpContext context = HttpContext.Current;
            string rawUrl = context.Request.RawUrl;
            // Without a server configuration the module lets every request pass untouched.
            var server = ServerConfigurationClient.GetServerConfiguration(false, false);
            if (server != null)
            {
                var names = new List<string>();
                // The default instance is always a candidate; the other names are added only when
                // multi-instance mode is on.
                names.Add(server.DefaultInstanceName);
                if (server.IsMultiInstances)
                {
                    names.AddRange(server.InstanceNames);
                }
                string namesWithBars = string.Format("({0})", string.Join("|", names.ToArray()));
                string appPath = HttpContext.Current.Request.ApplicationPath;
                if (appPath != "/")
                    appPath += "/";
                // For names Default and Acme under application path "/" the pattern is
                // ^/(Default|Acme)/API/(.*)$, and under "/app" it is
                // ^/app/(Default|Acme)/API/(.*)$. Group 1 is the instance and group 2 is
                // everything after /API/, query string included.
                string urlRegex = @"^" + appPath + namesWithBars + @"/API/(.*)$";
                var regex = new Regex(urlRegex, RegexOptions.IgnoreCase);
                if (regex.IsMatch(rawUrl))
                {
                    log.Info("Handling Service API Request for {0}", rawUrl);
                    // fetchUrl repeats the URL as the client addressed it; localFetchUrl swaps the
                    // host for the configured locally addressable name, keeping scheme, port and
                    // raw URL.
                    string fetchUrl = string.Format("{0}://{1}:{2}{3}", context.Request.Url.Scheme, context.Request.Url.Host, context.Request.Url.Port, rawUrl);
                    string localFetchUrl= string.Format("{0}://{1}:{2}{3}", context.Request.Url.Scheme, server.LocallyAddressableIISWebsiteIPOrDNSName, context.Request.Url.Port, rawUrl);
                    Match matched = regex.Match(rawUrl);
                    string instanceName = matched.Groups[1].Value;
                    string serviceName = matched.Groups[2].Value;

                    // Trace: "/Default/API/FlowService/Run?x=1" gives group 2
                    // "FlowService/Run?x=1", which is cut at the first '/' to "FlowService";
                    // "FlowService?wsdl" is cut at the '?' to "FlowService".
                    if (serviceName.IndexOf('/') > -1)
                    {
                        serviceName = serviceName.Substring(0, serviceName.IndexOf('/'));
                    }
                    if (serviceName.IndexOf('?') > -1)
                        serviceName = serviceName.Substring(0, serviceName.IndexOf('?'));
                    try
                    {
                        IActivationService service = GetService(instanceName);
                        // Starts the activation channel if needed, then polls every 100 ms until
                        // it reports started; hosting is requested only after that.
                        if (!service.IsStarted())
                            service.Start();
                        while (!service.IsStarted())
                        {
                            System.Threading.Thread.Sleep(100);
                        }
                        HostStatus hostStatus = service.HostService(serviceName);
                        ((IClientChannel)service).Close();
                        if (hostStatus == HostStatus.ServiceNotFound)
                        {
                            // Response.End raises ThreadAbortException, so the 404 does not fall
                            // through to the redirect below; the abort handler further down
                            // completes the request.
                            context.Response.StatusCode = 404;
                            context.Response.End();
                        }
                        if (context.Request.HttpMethod == "GET")
                        {
                            log.Info ("Redirecting Service Call {0}", fetchUrl);
                            // GET requests are sent back to the same URL, rebuilt from the
                            // request's scheme, host and port, now that the service has been
                            // hosted.
                            context.Response.Redirect(fetchUrl);
                        }
                        else
                        {
                            try
                            {
                                log.Info ("Completeing Service Call {0} via Proxy", localFetchUrl);
                                // Other methods are relayed through the local address first; only
                                // a 404 from it (a WebException carrying a NotFound response)
                                // repeats the call against fetchUrl, and any other web error
                                // reaches the outer handler.
                                CompleteSoapServiceCallAsProxy(localFetchUrl);
                            }
                            catch (WebException ex)
                            {
                                HttpWebResponse errorResponse = ex.Response as HttpWebResponse;
                                if (errorResponse != null && errorResponse.StatusCode == HttpStatusCode.NotFound)
                                {
                                    CompleteSoapServiceCallAsProxy(fetchUrl);
                                }
                                else
                                    throw;
                            }
                        }
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                        //swallow: the abort of Response.End is cancelled and the request completed (under Mono a re-raised abort can outlive the request)
                        System.Threading.Thread.ResetAbort();
                        context.ApplicationInstance.CompleteRequest();
                    }
                    catch (Exception ex)
                    {
                        // Any other failure is logged and answered with 404.
                        log.Exception(ex);
                        context.Response.StatusCode = 404;
                        context.Response.End();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a WCF channel to one instance's activation service; the caller owns the returned
        /// proxy, and closing it also closes the factory.
        /// </summary>
        public static IActivationService GetService(string instanceName)
        {
            // Binding and base address come from the "ActivationService" client endpoint of Web.config.
            ChannelFactory<IActivationService> factory = new ChannelFactory<IActivationService>("ActivationService");
            factory.Endpoint.Address = new EndpointAddress(new Uri(factory.Endpoint.Address.Uri, instanceName + "/activationservice"));

            IActivationService proxy = factory.CreateChannel();
            // Closing the channel closes its factory (which closes the channel again under Mono, hence the state check).
            ((IClientChannel)proxy).Closed += delegate { if (factory.State == CommunicationState.Opened) factory.Close(); };
            return proxy;
        }

        /// <summary>
        /// Sends the current request on to serviceUrl, writes the service's reply as the current
        /// response and ends it. A failing outgoing call surfaces as WebException, which
        /// OnBeginRequest inspects for 404.
        /// </summary>
        private static void CompleteSoapServiceCallAsProxy(string serviceUrl)
        {
            HttpContext context = HttpContext.Current;
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.CreateHttp(serviceUrl);
            httpWebRequest.ServerCertificateValidationCallback += delegate (object sender, X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors errors)
            {
                return errors == SslPolicyErrors.None || errors == SslPolicyErrors.RemoteCertificateNameMismatch;
            };
            // Only the content type, method, length, Accept-Encoding and SOAPAction are copied; no
            // other incoming header, cookies included, is forwarded.
            httpWebRequest.ContentType = context.Request.ContentType;
            httpWebRequest.Method = context.Request.HttpMethod;
            httpWebRequest.ContentLength = context.Request.ContentLength;
            httpWebRequest.Headers["Accept-Encoding"] = context.Request.Headers["Accept-Encoding"];
            httpWebRequest.Headers["SOAPAction"] = context.Request.Headers["SOAPAction"];
            // The buffered body, read from its start: the 404 retry sends it again.
            context.Request.InputStream.Position = 0;
            // The whole body is held in memory before being copied to the outgoing request.
            System.IO.Stream inputStream = new System.IO.MemoryStream(context.Request.BinaryRead(context.Request.TotalBytes));
            System.IO.Stream serviceCallInputStream = httpWebRequest.GetRequestStream();
            CopyStream(inputStream, serviceCallInputStream);
            inputStream.Close();
            serviceCallInputStream.Close();

            // GetResponse throws WebException for error status codes, which is how a 404 reaches
            // the retry in OnBeginRequest.
            WebResponse serviceResponse = httpWebRequest.GetResponse();
            System.IO.Stream outputStream = serviceResponse.GetResponseStream();
            System.IO.StreamReader reader = new System.IO.StreamReader(outputStream);
            // The reply is read as text with the StreamReader's default decoding and written back
            // as text; only its content type and the Date and Server headers are carried over.
            string output = reader.ReadToEnd();
            context.Response.ContentType = serviceResponse.ContentType;
            context.Response.Headers["Date"] = serviceResponse.Headers["Date"];
            context.Response.Headers["Server"] = serviceResponse.Headers["Server"];
            context.Response.Write(output);
            reader.Close();
            outputStream.Close();
            serviceResponse.Close();
            context.Response.End();
        }

        /// <summary>
        /// Copies in 32 KB chunks until Read returns 0; neither stream is closed or rewound here.
        /// </summary>
        private static void CopyStream(System.IO.Stream input, System.IO.Stream output)
        {
            byte[] buffer = new byte[32768];
            int read;

            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// The module holds no resources of its own.
        /// </summary>
        public void Dispose() { }
    }
}
