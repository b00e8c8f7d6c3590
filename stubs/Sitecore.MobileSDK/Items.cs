// Stand-in for the Sitecore Mobile SDK: the responses, items and fields the app reads.
using System.Collections;
using System.Collections.Generic;

namespace Sitecore.MobileSDK.API.Items
{
    public interface IField
    {
        string RawValue { get; }
    }

    public interface ISitecoreItem
    {
        string Id { get; }
        string DisplayName { get; }
        /// <summary>The field, or null when it was not read.</summary>
        IField this[string fieldName] { get; }
    }

    public class ScField : IField
    {
        public ScField(string rawValue)
        {
            RawValue = rawValue;
        }

        public string RawValue { get; }
    }

    public class ScItem : ISitecoreItem
    {
        private readonly Dictionary<string, string> fields;

        public ScItem(string id, string displayName, Dictionary<string, string> fields)
        {
            Id = id;
            DisplayName = displayName;
            this.fields = fields;
        }

        public string Id { get; }
        public string DisplayName { get; }

        public IField this[string fieldName]
        {
            get { return fields.TryGetValue(fieldName, out var value) ? new ScField(value) : null; }
        }
    }

    /// <summary>The items a read returned, in order.</summary>
    public class ScItemsResponse : IEnumerable<ISitecoreItem>
    {
        private readonly List<ISitecoreItem> items;

        public ScItemsResponse(List<ISitecoreItem> items)
        {
            this.items = items;
        }

        public int ResultCount => items.Count;

        public ISitecoreItem this[int index] => items[index];

        public IEnumerator<ISitecoreItem> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}
