// The compiled page class beside this file calls SetAttribute on a control's AttributeCollection,
// where the ASP.NET compiler calls IAttributeAccessor.SetAttribute on the control; this sets the
// same attribute.
namespace ASP
{
    internal static class AttributeCollectionSetAttribute
    {
        internal static void SetAttribute(this System.Web.UI.AttributeCollection attributes, string key, string value)
        {
            attributes[key] = value;
        }
    }
}
