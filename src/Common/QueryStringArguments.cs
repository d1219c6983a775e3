using System.Collections.Generic;
using System.Net;
using System.Text;

namespace GarlaZa.Common
{
    /// <summary>
    /// Allows to create query strings.
    /// </summary>
    internal class QueryStringArgument
    {
        internal string Name
        {
            get;
            set;
        }

        internal string Value
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Allows to create query strings.
    /// </summary>
    internal class QueryStringBuilder
    {
        /// <summary>
        /// Joins pairs in insertion order with '&amp;'. Names and values are URL-encoded, so ("q",
        /// "a b") gives "q=a+b". With no arguments the result is an empty string.
        /// </summary>
        public override string ToString()
        {
            string ampersand="";
            StringBuilder sb = new StringBuilder();
            foreach (QueryStringArgument arg in _arguments)
            {
                sb.Append(ampersand);
                sb.Append(string.Format("{0}={1}", WebUtility.UrlEncode(arg.Name), WebUtility.UrlEncode(arg.Value)));
                ampersand = "&";
            }
            return sb.ToString();
        }

        /// <summary>
        /// Adds one argument to the query string.
        /// </summary>
        /// <param name="name">Argument name.</param>
        /// <param name="value">Argument value.</param>
        internal void AddArgument(string name, string value)
        {
            // Duplicate names are not merged; each becomes its own pair.
            _arguments.Add(new QueryStringArgument() { Name = name, Value = value });
        }

        private List<QueryStringArgument> _arguments = new List<QueryStringArgument>();
    }
}
