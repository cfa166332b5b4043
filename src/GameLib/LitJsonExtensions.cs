using LitJson;

namespace GameLib
{
    /// <summary>
    /// JsonData.ToObject&lt;T&gt;(), which LitJson 0.19.0 lacks: maps the node through the package's own JsonMapper.
    /// </summary>
    public static class LitJsonExtensions
    {
        public static T ToObject<T>(this JsonData data)
        {
            return JsonMapper.ToObject<T>(data.ToJson());
        }
    }
}
