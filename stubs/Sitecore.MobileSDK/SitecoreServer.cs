// Stand-in for the Sitecore server and the Mobile SDK session: an in-process content store read
// from one JSON file (sitecore-content.json beside this assembly, or the file that the
// RALROREX_SITECORE_CONTENT environment variable names). Only the members the app calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Sitecore.MobileSDK.API.Items;
using Sitecore.MobileSDK.API.Request;

namespace Sitecore.MobileSDK.API
{
    public interface ISitecoreSSCSession
    {
        Task<bool> AuthenticateAsync();
        Task<ScItemsResponse> ReadItemAsync(ReadItemsRequest request);
        Task<ScItemsResponse> ReadChildrenAsync(ReadItemsRequest request);
        Task<ScItemsResponse> ReadEntityAsync(ReadEntityRequest request);
    }

    public class SitecoreSSCSessionBuilder
    {
        private string host, domain, userName, password;

        public static SitecoreSSCSessionBuilder AuthenticatedSessionWithHost(string host)
        {
            return new SitecoreSSCSessionBuilder { host = host };
        }

        public SitecoreSSCSessionBuilder Credentials(string domain, string userName, string password)
        {
            this.domain = domain;
            this.userName = userName;
            this.password = password;
            return this;
        }

        public ISitecoreSSCSession BuildSession()
        {
            return new SitecoreServer.Session(host, domain, userName, password);
        }
    }

    /// <summary>
    /// The content: items (id, parent, display name, template, field values per language, and
    /// optionally the user domains that may read them) and users (domain\name, password, contact).
    /// </summary>
    public static class SitecoreServer
    {
        public const string DefaultLanguage = "en";
        private const string WebApiNamespace = "Weltanix-Sitecore-WebApi";
        private const string WebApiController = "Mobile";

        private static Content content;

        /// <summary>Login events that RegisterEvent recorded, as "domain\name".</summary>
        public static List<string> RegisteredEvents { get; } = new List<string>();

        public class Content
        {
            public List<UserRecord> Users { get; set; } = new List<UserRecord>();
            public List<ItemRecord> Items { get; set; } = new List<ItemRecord>();
        }

        public class UserRecord
        {
            public string Name { get; set; }
            public string Password { get; set; }
            public Dictionary<string, string> Contact { get; set; }
        }

        public class ItemRecord
        {
            public string Id { get; set; }
            public string Parent { get; set; }
            public string Name { get; set; }
            public string Template { get; set; }
            public List<string> Domains { get; set; }
            public Dictionary<string, Dictionary<string, string>> Fields { get; set; } = new Dictionary<string, Dictionary<string, string>>();
        }

        private static Content Data
        {
            get
            {
                if (content == null)
                {
                    var path = Environment.GetEnvironmentVariable("RALROREX_SITECORE_CONTENT");
                    if (string.IsNullOrEmpty(path))
                    {
                        path = Path.Combine(Path.GetDirectoryName(typeof(SitecoreServer).Assembly.Location), "sitecore-content.json");
                    }
                    // The content is read once per process and then cached, so changes to the file
                    // after the first read are not seen until the process restarts.
                    content = JsonConvert.DeserializeObject<Content>(File.ReadAllText(path));
                }
                return content;
            }
        }

        private static string NormalizeId(string id)
        {
            return (id ?? "").Trim().Trim('{', '}').ToUpperInvariant();
        }

        internal class Session : ISitecoreSSCSession
        {
            private readonly string domain, userName, password;

            internal Session(string host, string domain, string userName, string password)
            {
                Host = host;
                this.domain = domain;
                this.userName = userName;
                this.password = password;
            }

            /// <summary>
            /// The host is stored but never read. Every call is answered from the local content
            /// file, whereas the real SDK session sends its requests over HTTP to this host.
            /// </summary>
            public string Host { get; }

            private UserRecord User
            {
                get { return Data.Users.FirstOrDefault(u => u.Name == domain + "\\" + userName && u.Password == password); }
            }

            /// <summary>
            /// No request is sent, unlike the real SDK, which authenticates against the server.
            /// Here it succeeds only when a user in the content file has exactly this domain\name
            /// and password.
            /// </summary>
            public async Task<bool> AuthenticateAsync()
            {
                await Task.Yield();
                return User != null;
            }

            public async Task<ScItemsResponse> ReadItemAsync(ReadItemsRequest request)
            {
                await Task.Yield();
                var id = NormalizeId(request.Id);
                return Answer(request, Data.Items.Where(i => NormalizeId(i.Id) == id));
            }

            public async Task<ScItemsResponse> ReadChildrenAsync(ReadItemsRequest request)
            {
                await Task.Yield();
                var id = NormalizeId(request.Id);
                return Answer(request, Data.Items.Where(i => NormalizeId(i.Parent) == id));
            }

            public async Task<ScItemsResponse> ReadEntityAsync(ReadEntityRequest request)
            {
                await Task.Yield();
                var items = new List<ISitecoreItem>();
                var user = User;
                if (user != null && request.Namespace == WebApiNamespace && request.Controller == WebApiController)
                {
                    if (request.Action == "ContactData" && user.Contact != null)
                    {
                        items.Add(new ScItem(request.TaskId, user.Name, new Dictionary<string, string>(user.Contact)));
                    }
                    else if (request.Action == "RegisterEvent")
                    {
                        RegisteredEvents.Add(user.Name);
                    }
                }
                return new ScItemsResponse(items);
            }

            /// <summary>
            /// Nothing for a session whose credentials fail; items the session's domain may not read
            /// are left out.
            /// </summary>
            private ScItemsResponse Answer(ReadItemsRequest request, IEnumerable<ItemRecord> records)
            {
                var items = new List<ISitecoreItem>();
                if (User != null)
                {
                    foreach (var record in records.Where(r => r.Domains == null || r.Domains.Contains(domain)))
                    {
                        items.Add(ToItem(record, request.Language ?? DefaultLanguage, request.Fields));
                    }
                }
                return new ScItemsResponse(items);
            }

            /// <summary>
            /// A language with no version gives empty values; with fields named, only those are read.
            /// </summary>
            private static ScItem ToItem(ItemRecord record, string language, List<string> fieldsToRead)
            {
                var values = new Dictionary<string, string>
                {
                    { "ItemID", NormalizeId(record.Id) },
                    { "TemplateID", "{" + NormalizeId(record.Template) + "}" }
                };
                record.Fields.TryGetValue(language, out var version);
                foreach (var name in record.Fields.Values.SelectMany(f => f.Keys).Distinct())
                {
                    values[name] = version != null && version.TryGetValue(name, out var value) ? value : "";
                }
                if (fieldsToRead.Any())
                {
                    values = fieldsToRead.Distinct().ToDictionary(f => f, f => values.TryGetValue(f, out var value) ? value : "");
                }
                return new ScItem(NormalizeId(record.Id), record.Name, values);
            }
        }
    }
}
