namespace SELVOTEC.Helpers
{
    using Microsoft.AspNetCore.Routing;

    public class LowercaseRouteTokenTransformer : IOutboundParameterTransformer
    {
        public string TransformOutbound(object value)
        {
            // Convert the value to a lowercase string if it's not null
            if (value is not string stringValue)
            {
                // Non-string values keep their ToString casing; null stays null.
                return value?.ToString();
            }

            // Invariant casing gives the same route under every culture.
            return stringValue.ToLowerInvariant();
        }
    }
}
