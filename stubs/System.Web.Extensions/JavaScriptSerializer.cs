/*
 * Stand-in for the .NET Framework JavaScriptSerializer (System.Web.Extensions), which .NET 10 does not
 * have: only Deserialize<T>, handed on to System.Text.Json with the Framework serializer's leniency
 * (names matched ignoring case, fields and properties) and its ArgumentException on bad JSON.
 */
using System;
using System.Text.Json;

namespace System.Web.Script.Serialization
{
    public class JavaScriptSerializer
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            IncludeFields = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString,
        };

        public T Deserialize<T>(string input)
        {
            try
            {
                return JsonSerializer.Deserialize<T>(input, Options);
            }
            catch (JsonException err)
            {
                throw new ArgumentException("Invalid JSON primitive: " + err.Message, err);
            }
        }
    }
}
