using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

using Lordalix.Logging;
using NetApp.Manage;

namespace NetAppOntapAPI
{
    class NetAppServer
    {
        static readonly XNamespace Ns = "http://www.netapp.com/filer/admin";

        private HttpClient client;
        private string url;
        private Logger logger;

        public NetAppServer(string host, int port, string user, string password, bool https, int timeout, ref Logger logger)
        {
            this.logger = logger;
            url = String.Format("{0}://{1}:{2}/servlets/netapp.servlets.admin.XMLrequest_filer", https ? "https" : "http", host, port);
            client = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator });
            client.Timeout = TimeSpan.FromSeconds(timeout);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
        }

        public string Info()
        {
            return url;
        }

        public Dictionary<string, string> getVersion()
        {
            return Invoke("system-get-version").Element(Ns + "version-tuple").Element(Ns + "system-version-tuple").Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
        }

        public Dictionary<string, string> getAPIVersion()
        {
            return Invoke("system-get-ontapi-version").Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
        }

        public Dictionary<string, string> getLifCounter(string uuid)
        {
            XElement results = Invoke("perf-object-get-instances", new XElement(Ns + "objectname", "lif"), new XElement(Ns + "instance-uuids", new XElement(Ns + "instance-uuid", uuid)));
            return results.Descendants(Ns + "counter-data").ToDictionary(c => (string)c.Element(Ns + "name"), c => (string)c.Element(Ns + "value"));
        }

        private XElement Invoke(string api, params object[] arguments)
        {
            logger.Debug(String.Format("Calling API {0}", api));
            XElement request = new XElement(Ns + "netapp", new XAttribute("version", "1.0"), new XElement(Ns + api, arguments));
            XElement results;
            try
            {
                HttpResponseMessage response = client.PostAsync(url, new StringContent(request.ToString(), Encoding.UTF8, "text/xml")).GetAwaiter().GetResult();
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                    throw new NaAuthException(String.Format("{0} refused the login", url));
                response.EnsureSuccessStatusCode();
                results = XElement.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult()).Element(Ns + "results");
            }
            catch (TaskCanceledException e)
            {
                throw new TimeoutException(e.Message, e);
            }
            catch (Exception e) when (e is HttpRequestException || e is XmlException)
            {
                throw new NaProtocolException(String.Format("{0}: {1}", api, e.Message), e);
            }
            if (results == null)
                throw new NaProtocolException(String.Format("{0}: no results in the reply", api));
            if ((string)results.Attribute("status") != "passed")
                throw new NaApiFailedException(String.Format("{0}: {1} (errno {2})", api, (string)results.Attribute("reason"), (string)results.Attribute("errno")));
            return results;
        }
    }
}
