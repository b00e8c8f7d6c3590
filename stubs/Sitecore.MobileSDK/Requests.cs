// Stand-in for the Sitecore Mobile SDK: the request builders the app calls. Only the members the
// app calls; the requests are answered by SitecoreServer in this folder.
using System.Collections.Generic;
using Sitecore.MobileSDK.API.Request;

namespace Sitecore.MobileSDK.API.Request
{
    /// <summary>A read of one item, or of its children, by id.</summary>
    public class ReadItemsRequest
    {
        public string Id { get; internal set; }
        public bool ReadChildren { get; internal set; }
        public string Language { get; internal set; }
        public List<string> Fields { get; } = new List<string>();
    }

    public class ReadItemsRequestBuilder
    {
        private readonly ReadItemsRequest request = new ReadItemsRequest();

        internal ReadItemsRequestBuilder(string id, bool readChildren)
        {
            request.Id = id;
            request.ReadChildren = readChildren;
        }

        public ReadItemsRequestBuilder AddFieldsToRead(params string[] fields)
        {
            request.Fields.AddRange(fields);
            return this;
        }

        public ReadItemsRequestBuilder Language(string language)
        {
            request.Language = language;
            return this;
        }

        public ReadItemsRequest Build()
        {
            return request;
        }
    }

    /// <summary>A call of a custom Web API action.</summary>
    public class ReadEntityRequest
    {
        public string Namespace { get; internal set; }
        public string Controller { get; internal set; }
        public string TaskId { get; internal set; }
        public string Action { get; internal set; }
    }

    public class ReadEntityRequestBuilder
    {
        private readonly ReadEntityRequest request = new ReadEntityRequest();

        public ReadEntityRequestBuilder Namespace(string value) { request.Namespace = value; return this; }
        public ReadEntityRequestBuilder Controller(string value) { request.Controller = value; return this; }
        public ReadEntityRequestBuilder TaskId(string value) { request.TaskId = value; return this; }
        public ReadEntityRequestBuilder Action(string value) { request.Action = value; return this; }

        public ReadEntityRequest Build()
        {
            return request;
        }
    }
}

namespace Sitecore.MobileSDK.API
{
    public static class ItemSSCRequestBuilder
    {
        public static ReadItemsRequestBuilder ReadItemsRequestWithId(string id)
        {
            return new ReadItemsRequestBuilder(id, false);
        }

        public static ReadItemsRequestBuilder ReadChildrenRequestWithId(string id)
        {
            return new ReadItemsRequestBuilder(id, true);
        }
    }

    public static class EntitySSCRequestBuilder
    {
        public static ReadEntityRequestBuilder ReadEntitiesRequestWithPath()
        {
            return new ReadEntityRequestBuilder();
        }
    }
}
